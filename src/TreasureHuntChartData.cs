/*
 * Treasure hunt entries: name, description, prize, map position, animation path bundles, allowed
 * avatars and a difficulty ref.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TreasureHuntDef : BaseDef 
{
	public float treasureHuntTimeHours;
	public string localizedNameID;
	public string prizeRef;
	public string localizedDescription;
	public Vector3 mapPosition;
	public List<string> animationPathBundleIDs = new List<string>();
	public List<string> allowedAvatars = new List<string>();
	public int cost;
	public string treasureHuntDifficultyRef;
		
	public override void LoadEntry () 
	{
		base.LoadEntry ();
		localizedNameID = LoadString("LocalizedName");
		prizeRef = LoadString("PrizeRef");
		mapPosition = LoadVector3("MapPosition");
		// Read from the "AnimationPathBundlesIDs" column, spelled with the plural "Bundles".
		animationPathBundleIDs = LoadStringList("AnimationPathBundlesIDs");
		allowedAvatars = LoadStringList("AllowedAvatars");
		localizedDescription = LoadString("LocalizedDescription");
		// Set to 0 here instead of being read from the chart.
		treasureHuntTimeHours = 0f;
		// The column is named "JourneyDifficultyRef" and points to a TreasureHuntDifficulty entry.
		treasureHuntDifficultyRef = LoadString("JourneyDifficultyRef");
	}
}

public class TreasureHuntChartData : ChartDataObject<TreasureHuntDef, TreasureHuntChartData>
{
}
