/*
 * Prize entries: a list of prize chest refs and a percentage value kept as an unparsed string.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PrizeDef : BaseDef 
{
	public string prizeChestPercentage;

	public List<string> prizeChestRefArray = new List<string>();
		
	public override void LoadEntry () 
	{
		base.LoadEntry ();
		prizeChestRefArray = LoadStringList("PrizeChestRefArray");
		prizeChestPercentage = LoadString("PrizeChestPercentage");
	}
}

public class PrizeChartData : ChartDataObject<PrizeDef, PrizeChartData>
{
}
