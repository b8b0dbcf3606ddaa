using System.Collections.Generic;

/// <summary>
/// Helpers for the avatar and pet name wheels. A name is built from one part per wheel
/// ("barrel"); the parts of barrel n are the strings whose DefName starts with "NameBarrel{n}_".
/// </summary>
public static partial class AvatarNameUtils
{
	/// <summary>
	/// The string ids of the name parts on barrel inBarrelIndex (1-3), in chart order.
	/// </summary>
	public static List<string> GetNameDefListForBarrel(int inBarrelIndex)
	{
		string prefix = "NameBarrel" + inBarrelIndex + "_";
		List<string> ids = new List<string>();
		List<LocalizationDef> defs = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.defList;
		for (int i = 0; i < defs.Count; i++)
		{
			if (defs[i].defName != null && defs[i].defName.StartsWith(prefix))
			{
				ids.Add(defs[i].defID);
			}
		}
		return ids;
	}

	/// <summary>
	/// Whether the current language puts the noun before the describing word, so the second and
	/// third name parts trade places.
	/// </summary>
	public static bool IsCurrentLanguageReversed()
	{
		LanguageId language = LocalizationChartData.SystemLanguageToLanguageId(SingletonManagerBase<GlobalSettingsManager>.instance.language);
		return language == LanguageId.Spanish || language == LanguageId.Portuguese || language == LanguageId.French;
	}
}

/// <summary>
/// The gender of a name part: a part whose DefName ends in "_F" is female, and a part that changes
/// with the gender holds both spellings as "male|female".
/// </summary>
public static class LocalizationDefNameGender
{
	extension(LocalizationDef inDef)
	{
		public bool IsFemale
		{
			get { return inDef.defName != null && inDef.defName.EndsWith("_F"); }
		}

		/// <summary>
		/// The part's text in the current language, in the spelling for the gender.
		/// </summary>
		public string GetAsMaleOrFemale(bool inFemale)
		{
			string text = LocalizationChartData.GetString(inDef.defID);
			int split = text.IndexOf('|');
			if (split < 0)
			{
				return text;
			}
			return inFemale ? text.Substring(split + 1) : text.Substring(0, split);
		}
	}
}
