using System;
using System.Collections.Generic;
using UnityEngine;

public enum LanguageId
{
	English,
	Spanish,
	Portuguese,
	French,
	German
}

/// <summary>
/// One localized string: a column of text for each language.
/// </summary>
[Serializable]
public class LocalizationDef : BaseDef
{
	public Dictionary<LanguageId, string> texts = new Dictionary<LanguageId, string>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		foreach (LanguageId language in Enum.GetValues(typeof(LanguageId)))
		{
			texts[language] = LoadString(language.ToString());
		}
	}
}

/// <summary>
/// The game's strings in each language; a string missing in the current language falls back to
/// English.
/// </summary>
public class LocalizationChartData : ChartDataObject<LocalizationDef, LocalizationChartData>
{
	public static readonly Dictionary<SystemLanguage, LanguageId> systemLanguageMap = new Dictionary<SystemLanguage, LanguageId>
	{
		{ SystemLanguage.English, LanguageId.English },
		{ SystemLanguage.Spanish, LanguageId.Spanish },
		{ SystemLanguage.Portuguese, LanguageId.Portuguese },
		{ SystemLanguage.French, LanguageId.French },
		{ SystemLanguage.German, LanguageId.German }
	};

	private static readonly Dictionary<LanguageId, string> _abbreviations = new Dictionary<LanguageId, string>
	{
		{ LanguageId.English, "en" },
		{ LanguageId.Spanish, "es" },
		{ LanguageId.Portuguese, "pt" },
		{ LanguageId.French, "fr" },
		{ LanguageId.German, "de" }
	};

	public static LanguageId SystemLanguageToLanguageId(SystemLanguage inLanguage)
	{
		LanguageId id;
		return systemLanguageMap.TryGetValue(inLanguage, out id) ? id : LanguageId.English;
	}

	public static SystemLanguage LanguageIdToSystemLanguage(LanguageId inLanguageId)
	{
		foreach (KeyValuePair<SystemLanguage, LanguageId> pair in systemLanguageMap)
		{
			if (pair.Value == inLanguageId)
			{
				return pair.Key;
			}
		}
		return SystemLanguage.English;
	}

	private static LanguageId CurrentLanguageId
	{
		get { return SystemLanguageToLanguageId(SingletonManagerBase<GlobalSettingsManager>.instance.language); }
	}

	public static string GetCurrentLanguageAbbreviation()
	{
		return _abbreviations[CurrentLanguageId];
	}

	/// <summary>
	/// The name of a language, as the string chart's column names it.
	/// </summary>
	public static string GetLanguageString(LanguageId inLanguageId)
	{
		return inLanguageId.ToString();
	}

	/// <summary>
	/// The string with inDefID in the current language; empty when the chart has no such string.
	/// </summary>
	public static string GetString(string inDefID)
	{
		LocalizationDef def = GetDefWithDefID(inDefID);
		if (def == null)
		{
			return string.Empty;
		}
		string text;
		if (def.texts.TryGetValue(CurrentLanguageId, out text) && !string.IsNullOrEmpty(text))
		{
			return text;
		}
		return def.texts[LanguageId.English];
	}

	/// <summary>
	/// The string with inDefID, with inArgs put in its {0}, {1}... places.
	/// </summary>
	public static string Format(string inDefID, params object[] inArgs)
	{
		return string.Format(GetString(inDefID), inArgs);
	}
}
