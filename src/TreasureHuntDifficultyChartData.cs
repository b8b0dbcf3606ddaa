/*
 * Difficulty settings for a treasure hunt: a prize ref, phantom count, treasure chance, and grid
 * rows and columns, all read as raw values.
 */
using System;

[Serializable]
public class TreasureHuntDifficultyDef : BaseDef 
{
	public string prizeRef;
	public int phantomCount;
	public int treasureChance;
	public int gridSizeRow;
	public int gridSizeColumn;
		
	public override void LoadEntry () 
	{
		base.LoadEntry ();
		prizeRef = LoadString("PrizeRef");
		phantomCount = LoadInt("PhantomCount");
		treasureChance = LoadInt("TreasureChance");
		gridSizeRow = LoadInt("GridSizeRow");
		gridSizeColumn = LoadInt("GridSizeColumn");
	}
}

public class TreasureHuntDifficultyChartData : ChartDataObject<TreasureHuntDifficultyDef, TreasureHuntDifficultyChartData>
{
}
