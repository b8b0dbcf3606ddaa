using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Where the charts come from: downloaded from the content server, or from the cache when the
/// manifest's timestamp matches.
/// </summary>
public enum ChartManagerMode
{
	DownloadChart
}

/// <summary>
/// Loads the charts: the manifest first, then every chart it names, each from the cache when its
/// timestamp matches or else from the content server (written to the cache), into the chart class
/// named after the file ("GlobalChart" into GlobalChartData). The splash's progress follows.
/// </summary>
public class ChartDataManager : SingletonManagerBase<ChartDataManager>
{
	public GlobalChartData globalChartData;

	public override IEnumerator Init()
	{
		WWW manifest = new WWW(GlobalSettingsManager.GetNetworkChartURL() + ChartDataObject<ManifestDef, ManifestChartData>.FileName + ".txt");
		yield return manifest;
		if (!string.IsNullOrEmpty(manifest.error))
		{
			LogError("Manifest download failed: " + manifest.error);
			UI_Splash.instance.ShowErrorPopup(SplashError.NO_CHARTS);
			yield break;
		}
		ManifestChartData.instance.Load(manifest.text);
		yield return StartCoroutine(ManifestChartData.instance.Init());

		var charts = ManifestChartData.instance.defList.FindAll(def => def.isChart);
		for (int i = 0; i < charts.Count; i++)
		{
			ManifestDef def = charts[i];
			string text = null;
			if (SingletonManagerBase<GlobalSettingsManager>.instance.chartUseCaching && def.IsCached)
			{
				text = File.ReadAllText(def.ChartCacheFilePath);
			}
			else
			{
				WWW www = new WWW(GlobalSettingsManager.GetNetworkChartURL() + def.fileName + ".txt");
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
					LogError("Chart download failed: " + def.fileName + " " + www.error);
					UI_Splash.instance.ShowErrorPopup(SplashError.CHART_ERROR);
					yield break;
				}
				text = www.text;
				if (SingletonManagerBase<GlobalSettingsManager>.instance.chartUseCaching)
				{
					def.WriteToCache(www.bytes);
				}
			}
			yield return StartCoroutine(LoadChart(def.fileName, text));
			SingletonManagerBase<SplashManager>.instance.SetProgress((i + 1) / (float)charts.Count);
		}
		globalChartData = GlobalChartData.instance;
		SingletonManagerBase<SplashManager>.instance.OnChartsLoaded();
	}

	/// <summary>
	/// Loads inText into the chart class of inFileName and runs that chart's own Init, if it has one.
	/// </summary>
	private IEnumerator LoadChart(string inFileName, string inText)
	{
		Type chartType = Type.GetType(inFileName + "Data");
		if (chartType == null)
		{
			LogError("No chart class for " + inFileName);
			yield break;
		}
		object chart = chartType.GetProperty("instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
		chartType.GetMethod("Load").Invoke(chart, new object[] { inText });
		MethodInfo init = chartType.GetMethod("Init", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
		yield return StartCoroutine((IEnumerator)init.Invoke(chart, null));
		Log("Loaded " + inFileName + ": " + ((IList)chartType.GetField("defList").GetValue(chart)).Count + " defs");
	}
}
