/*
 * Chart definition for an achievements category that reads its list of achievement references
 * after the base entry has loaded.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AchievementsCategoryDef : BaseDef
{
	public List<string> achievementsRefArray = new List<string>();
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		achievementsRefArray = LoadStringList("AchievementsCategoryRefArray", false);
	}
}
