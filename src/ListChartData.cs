using System;
using System.Collections.Generic;

/// <summary>
/// A named list of def IDs of any chart.
/// </summary>
[Serializable]
public class ListDef : BaseDef
{
	public List<string> refs = new List<string>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		refs = LoadStringList("Refs");
	}
}

/// <summary>
/// The lists; the helpers read a list's refs, or the defs they name in another chart.
/// </summary>
public class ListChartData : ChartDataObject<ListDef, ListChartData>
{
	/// <summary>
	/// The refs of the list; a missing list gives an empty one.
	/// </summary>
	public static List<string> GetListWithDefID(string inDefID)
	{
		ListDef def = GetDefWithDefID(inDefID);
		if (def == null)
		{
			return new List<string>();
		}
		return def.refs;
	}

	/// <summary>
	/// The defs of inDefIDDict that the list's refs name, in the list's order; refs not in the
	/// dictionary are left out, and a missing list gives an empty one.
	/// </summary>
	public static List<T> GetGenericListWithDefID<T>(Dictionary<string, T> inDefIDDict, string inDefID) where T : BaseDef
	{
		List<T> defs = new List<T>();
		foreach (string defRef in GetListWithDefID(inDefID))
		{
			T def;
			if (inDefIDDict.TryGetValue(defRef, out def))
			{
				defs.Add(def);
			}
		}
		return defs;
	}
}
