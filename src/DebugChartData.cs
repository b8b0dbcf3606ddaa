using System;

/// <summary>
/// A named debug switch.
/// </summary>
[Serializable]
public class DebugDef : BaseDef
{
	public bool boolValue;

	public override void LoadEntry()
	{
		base.LoadEntry();
		boolValue = LoadBool("BoolValue", false);
	}
}

/// <summary>
/// The debug switches.
/// </summary>
public class DebugChartData : ChartDataObject<DebugDef, DebugChartData>
{
	/// <summary>
	/// A missing row returns the caller's default.
	/// </summary>
	public static bool GetBoolWithDefID(string inDefID, bool inDefaultValueIfDefNotFound = false)
	{
		DebugDef def = GetDefWithDefID(inDefID, false);
		if (def == null)
		{
			return inDefaultValueIfDefNotFound;
		}
		return def.boolValue;
	}
}
