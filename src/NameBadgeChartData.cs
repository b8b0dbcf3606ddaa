using System;
using UnityEngine;

/// <summary>
/// Name badge entries (bar or badge style, asset name and two colors), built on BundledDef rather
/// than BaseDef.
/// </summary>
[Serializable]
public class NameBadgeDef : BundledDef {
	
	public enum EBadgeType {
		BAR,
		BADGE
	}
	
	public EBadgeType badgeType;
	public string assetName;
	public Color defaultColor;
	public Color labelColor;
	
	public override void LoadEntry () {
		base.LoadEntry ();
		// A plain int cast: 0 maps to BAR and 1 to BADGE, and any other number becomes an unnamed
		// enum value without an error.
		badgeType = (EBadgeType)LoadInt ("BadgeType");
		assetName = LoadString ("AssetName");
		defaultColor = LoadColor ("DefaultColor");
		labelColor = LoadColor ("LabelColor");
	}
}
		
public class NameBadgeChartData : ChartDataObject<NameBadgeDef, NameBadgeChartData>
{	
}
