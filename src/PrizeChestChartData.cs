/*
 * Prize chest contents: a bundle ID, gem and sapphire amounts, a chest type, and lists of avatar
 * and den accessory refs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PrizeChestDef : BaseDef 
{
	public string bundleID;
	public int gems;
	public int sapphires;
	public EChestType chestType;

	public List<string> avatarAccessoryRefArray = new List<string>();
	public List<string> denAccessoryRefArray = new List<string>();
		
	public override void LoadEntry () 
	{
		base.LoadEntry ();
		
		avatarAccessoryRefArray = LoadStringList("AvatarAccessoryRefArray");
		denAccessoryRefArray = LoadStringList("DenAccessoryRefArray");	
		bundleID = LoadString("BundleID");
		gems = LoadInt("Gems");
		sapphires = LoadInt("Sapphires");
		// Cast from the stored int without validation, so an unknown number becomes an unnamed
		// EChestType value.
		chestType = (EChestType) LoadInt("ChestType");
	}
}

public class PrizeChestChartData : ChartDataObject<PrizeChestDef, PrizeChestChartData>
{
}
