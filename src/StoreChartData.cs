/*
 * Store entries with a localized name ID and a list of StoreAccessories refs, loaded into a plain
 * chart.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StoreDef : BaseDef
{
	public string localizedNameID;
	public List<string> storeAccessoryRef = new List<string>();
	
	public override void LoadEntry () 
	{
		base.LoadEntry();
		storeAccessoryRef = LoadStringList("StoreAccessoryRef");
		localizedNameID = LoadString("LocalizedName");
	}
}

public class StoreChartData : ChartDataObject<StoreDef, StoreChartData>
{
}
