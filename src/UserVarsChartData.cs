/*
 * User variable definitions whose only loaded field is how the variable is treated.
 */
using System;

[Serializable]
public class UserVarDef : BaseDef
{
	public enum EVarType
	{
		ANY_VALUE,
		COUNTER,
		BIT_FIELD,
		HIGHEST_SCORE
	}
	
	public EVarType type;
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		// A plain int cast: 0 to 3 map to ANY_VALUE through HIGHEST_SCORE, and other numbers pass
		// through unnamed.
		type = (EVarType)LoadInt("Type");
	}
}

public class UserVarsChartData : ChartDataObject<UserVarDef, UserVarsChartData> {}
