/*
 * Treasure hunt map entries: map bundle, localized name, prize wheel ref, allowed avatars and the
 * hunts on the map. Several of these are read from "Journey..." columns.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TreasureHuntMapDef : BaseDef
{
	public string mapBundleID;
	public string localizedNameID;
	public string prizeWheelRef;
	public List<string> avatarsAllowed = new List<string>();
	public List<string> treasureHuntRefs = new List<string>();
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		localizedNameID = LoadString("LocalizedName");
		avatarsAllowed = LoadStringList("AvatarsAllowed");
		mapBundleID = LoadString("JourneyMapBundleID");
		// Read from the "JourneyRefs" column; the IDs are treasure hunt refs.
		treasureHuntRefs = LoadStringList("JourneyRefs");
		prizeWheelRef = LoadString("PrizeWheelRef");
	}
}

public class TreasureHuntMapChartData : ChartDataObject<TreasureHuntMapDef, TreasureHuntMapChartData> {
}
