/*
 * Movie entries with a URL, a localized name ID and an icon bundle ID, loaded into a chart with no
 * extra logic.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MovieDef : BaseDef {
	public string url;
	public string localizedNameID; 
	public string iconBundleID;
	
	public override void LoadEntry () {
		base.LoadEntry ();
		url = LoadString("URL");
		localizedNameID = LoadString("LocalizedName");
		iconBundleID = LoadString("IconBundleID");
	}
}

public class MovieChartData : ChartDataObject<MovieDef, MovieChartData>
{
}
