/*
 * A party schedule entry that points to a list of parties.
 */
using System;

[Serializable]
public class PartyScheduleDef : BaseDef 
{
	/// <summary>
	/// The "-1" default is overwritten by whatever LoadEntry reads from the ListRef column.
	/// </summary>
	public string partyListRef = "-1";
	
	public override void LoadEntry () 
	{
		base.LoadEntry ();
		partyListRef = LoadString ("ListRef");
	}
}

public class PartyScheduleChartData : ChartDataObject<PartyScheduleDef, PartyScheduleChartData>
{
}
