/*
 * Store accessory groups: a list of accessory IDs and an optional calendar ref, loaded into a
 * plain chart.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StoreAccessoriesDef : BaseDef
{
	public string calendarRef;
	public List<string> accessories = new List<string>();
	
	public override void LoadEntry() 
	{
		base.LoadEntry();
		accessories = LoadStringList("Accessories");
		calendarRef = LoadString("CalendarRef");
	}
}

public class StoreAccessoriesChartData : ChartDataObject<StoreAccessoriesDef, StoreAccessoriesChartData>
{
}
