/*
 * Schedule entries that pair a date ref with a list of treasure hunt refs, read from the
 * "JourneyRefArray" column.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TreasureHuntScheduleDef : BaseDef 
{
	public string dateRef;
	public List<string> treasureHuntRefArray = new List<string>();
	
	public override void LoadEntry () 
	{
		base.LoadEntry ();
		treasureHuntRefArray = LoadStringList("JourneyRefArray");
		dateRef = LoadString("DateRef");
	}
}

public class TreasureHuntScheduleChartData : ChartDataObject<TreasureHuntScheduleDef, TreasureHuntScheduleChartData>
{
}
