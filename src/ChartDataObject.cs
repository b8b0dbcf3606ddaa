using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chart: a table of TDef rows keyed by defID and by defName, loaded from the chart's text (a
/// header row of column names, then a row a def, tab-separated). The file of chart class
/// "XChartData" is "XChart".
/// </summary>
public class ChartDataObject<TDef, TChart>
	where TDef : BaseDef, new()
	where TChart : ChartDataObject<TDef, TChart>, new()
{
	private static TChart _instance;

	public static TChart instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TChart();
			}
			return _instance;
		}
	}

	public List<TDef> defList = new List<TDef>();

	[NonSerialized] public Dictionary<string, TDef> defIDDict;
	[NonSerialized] private Dictionary<string, TDef> _defsByName;
	[NonSerialized] private string _downloadedText;

	/// <summary>
	/// The folder under which this chart's defs keep their bundles.
	/// </summary>
	public virtual string BundleRoot
	{
		get
		{
			object[] attributes = GetType().GetCustomAttributes(typeof(BundleRootPathAttribute), true);
			return attributes.Length > 0 ? ((BundleRootPathAttribute)attributes[0]).pathName : string.Empty;
		}
	}

	public static string FileName
	{
		get { return typeof(TChart).Name.Substring(0, typeof(TChart).Name.Length - "Data".Length); }
	}

	public string chartFileName
	{
		get { return FileName; }
	}

	/// <summary>
	/// Replaces the defs with the rows of inText.
	/// </summary>
	public void Load(string inText)
	{
		defList = new List<TDef>();
		string[] lines = inText.Replace("\r", string.Empty).Split('\n');
		string[] columns = lines[0].Split('\t');
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Trim().Length == 0)
			{
				continue;
			}
			string[] cells = lines[i].Split('\t');
			Dictionary<string, string> row = new Dictionary<string, string>();
			for (int c = 0; c < columns.Length && c < cells.Length; c++)
			{
				row[columns[c].Trim()] = cells[c];
			}
			TDef def = new TDef();
			def.SetRow(row);
			BundledDef bundled = def as BundledDef;
			if (bundled != null)
			{
				bundled.bundleRoot = BundleRoot;
			}
			def.LoadEntry();
			def.SetRow(null);
			defList.Add(def);
			BaseDef.Register(def);
		}
		ReinitDefIDDict(true);
		ReinitDefNameDict(true);
	}

	public IEnumerator Init()
	{
		yield break;
	}

	/// <summary>
	/// Downloads this chart anew, past the cache; ReloadCSVChart then loads what came.
	/// </summary>
	public IEnumerator DownloadCSVChartRunTime()
	{
		WWW www = new WWW(GlobalSettingsManager.GetNetworkChartURL() + FileName + ".txt");
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			_downloadedText = www.text;
		}
		else
		{
			Dbg.LogError("Chart download failed: " + FileName + " " + www.error);
		}
	}

	public void ReloadCSVChart()
	{
		if (_downloadedText != null)
		{
			Load(_downloadedText);
		}
	}

	public void ReinitDefIDDict(bool inForce)
	{
		if (defIDDict != null && !inForce)
		{
			return;
		}
		defIDDict = new Dictionary<string, TDef>();
		foreach (TDef def in defList)
		{
			defIDDict[def.defID] = def;
		}
	}

	public void ReinitDefNameDict(bool inForce)
	{
		if (_defsByName != null && !inForce)
		{
			return;
		}
		_defsByName = new Dictionary<string, TDef>();
		foreach (TDef def in defList)
		{
			if (def.lowerDefName != null)
			{
				_defsByName[def.lowerDefName] = def;
			}
		}
	}

	public void AddDef(TDef inDef)
	{
		defList.Add(inDef);
		BaseDef.Register(inDef);
		inDef.lowerDefName = inDef.defName == null ? null : inDef.defName.ToLower();
		ReinitDefIDDict(true);
		ReinitDefNameDict(true);
	}

	/// <summary>
	/// The def with inDefID, or null; a missing def is logged when inShowErrors.
	/// </summary>
	public static TDef GetDefWithDefID(string inDefID, bool inShowErrors = true)
	{
		TDef def;
		instance.ReinitDefIDDict(false);
		if (inDefID != null && instance.defIDDict.TryGetValue(inDefID, out def))
		{
			return def;
		}
		if (inShowErrors)
		{
			Dbg.LogError(typeof(TChart).Name + ": no def with defID " + inDefID);
		}
		return null;
	}

	/// <summary>
	/// The def with inDefName, in any case, or null.
	/// </summary>
	public static TDef GetDefWithDefName(string inDefName)
	{
		TDef def;
		instance.ReinitDefNameDict(false);
		if (inDefName != null && instance._defsByName.TryGetValue(inDefName.ToLower(), out def))
		{
			return def;
		}
		return null;
	}

	public static TDef GetDefWithIndex(int inIndex)
	{
		return inIndex >= 0 && inIndex < instance.defList.Count ? instance.defList[inIndex] : null;
	}

	public static TDef GetRandomDef()
	{
		return instance.defList.Count == 0 ? null : instance.defList[UnityEngine.Random.Range(0, instance.defList.Count)];
	}

	public static List<string> GetDefIDs()
	{
		return instance.defList.ConvertAll(def => def.defID);
	}

	public static List<string> GetDefNames()
	{
		return instance.defList.ConvertAll(def => def.defName);
	}

	/// <summary>
	/// The defs of the given IDs that exist, in the given order.
	/// </summary>
	public static List<TDef> GetDefsWithDefIDs(List<string> inDefIDs, bool inShowErrors = true)
	{
		List<TDef> defs = new List<TDef>();
		foreach (string defID in inDefIDs)
		{
			TDef def = GetDefWithDefID(defID, inShowErrors);
			if (def != null)
			{
				defs.Add(def);
			}
		}
		return defs;
	}
}
