using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One row of a chart. LoadEntry reads the row's columns by name; a missing column gives the
/// reader's default. Lists are '&'-separated, and "-1" or an empty cell means none.
/// </summary>
[Serializable]
public class BaseDef
{
	public string defID;
	public string defName;
	public string lowerDefName;

	[NonSerialized] private Dictionary<string, string> _row;

	private static readonly Dictionary<string, BaseDef> _defsByID = new Dictionary<string, BaseDef>();

	/// <summary>
	/// The loaded def with inDefID, from whichever chart holds it (def IDs are unique across the
	/// charts), typed as the def it is; null when none is loaded, logged when inShowErrors.
	/// </summary>
	public static dynamic GetDefWithDefID(string inDefID, bool inShowErrors = true)
	{
		BaseDef def;
		if (inDefID != null && _defsByID.TryGetValue(inDefID, out def))
		{
			return def;
		}
		if (inShowErrors)
		{
			Dbg.LogError("No def with defID " + inDefID);
		}
		return null;
	}

	/// <summary>
	/// Makes the def findable by its ID through GetDefWithDefID.
	/// </summary>
	public static void Register(BaseDef inDef)
	{
		if (inDef.defID != null)
		{
			_defsByID[inDef.defID] = inDef;
		}
	}

	/// <summary>
	/// Hands the def the row that LoadEntry reads: column name to cell text.
	/// </summary>
	public void SetRow(Dictionary<string, string> inRow)
	{
		_row = inRow;
	}

	public virtual void LoadEntry()
	{
		defID = LoadString("DefID");
		defName = LoadString("DefName");
		lowerDefName = defName.ToLower();
	}

	public string LoadString(string inColumn)
	{
		string value;
		if (_row != null && _row.TryGetValue(inColumn, out value))
		{
			return value;
		}
		return string.Empty;
	}

	public int LoadInt(string inColumn)
	{
		int value;
		return int.TryParse(LoadString(inColumn), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	public float LoadFloat(string inColumn)
	{
		float value;
		return float.TryParse(LoadString(inColumn), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	/// <summary>
	/// "1" or "true" (any case) is true; an empty or missing cell gives inDefault.
	/// </summary>
	public bool LoadBool(string inColumn, bool inDefault = false)
	{
		string value = LoadString(inColumn).Trim();
		if (value.Length == 0)
		{
			return inDefault;
		}
		return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// A colour written as hex, "RRGGBB" or "RRGGBBAA", with or without a leading '#'; white when empty.
	/// </summary>
	public Color LoadColor(string inColumn)
	{
		string hex = LoadString(inColumn).Trim().TrimStart('#');
		if (hex.Length < 6)
		{
			return Color.white;
		}
		float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
		float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
		float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
		float a = hex.Length >= 8 ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
		return new Color(r, g, b, a);
	}

	/// <summary>
	/// A vector written "x&y&z"; zero when empty.
	/// </summary>
	public Vector3 LoadVector3(string inColumn)
	{
		List<string> parts = LoadStringList(inColumn, true);
		Vector3 value = Vector3.zero;
		for (int i = 0; i < parts.Count && i < 3; i++)
		{
			float f;
			float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f);
			value[i] = f;
		}
		return value;
	}

	/// <summary>
	/// The '&'-separated entries of a cell; "-1" or an empty cell gives an empty list. Empty entries
	/// are dropped unless inKeepEmpty.
	/// </summary>
	public List<string> LoadStringList(string inColumn, bool inKeepEmpty = false)
	{
		List<string> list = new List<string>();
		string value = LoadString(inColumn).Trim();
		if (value.Length == 0 || value == "-1")
		{
			return list;
		}
		foreach (string entry in value.Split('&'))
		{
			if (inKeepEmpty || entry.Trim().Length > 0)
			{
				list.Add(entry.Trim());
			}
		}
		return list;
	}

	/// <summary>
	/// Groups of colour IDs: groups separated by '|', the IDs of a group by '&'.
	/// </summary>
	public List<List<string>> LoadColorRefList(string inColumn)
	{
		List<List<string>> groups = new List<List<string>>();
		string value = LoadString(inColumn).Trim();
		if (value.Length == 0 || value == "-1")
		{
			return groups;
		}
		foreach (string group in value.Split('|'))
		{
			groups.Add(new List<string>(group.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)));
		}
		return groups;
	}
}

/// <summary>
/// A def whose art lives in an asset bundle: fullBundleID is the chart's bundle root followed by
/// the def's bundle ID.
/// </summary>
[Serializable]
public class BundledDef : BaseDef
{
	public string bundleID;
	[NonSerialized] public string bundleRoot = string.Empty;

	public string fullBundleID
	{
		get { return bundleRoot + bundleID; }
	}

	public override void LoadEntry()
	{
		base.LoadEntry();
		bundleID = LoadString("BundleID");
	}
}
