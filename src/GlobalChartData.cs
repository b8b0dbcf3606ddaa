using System;

/// <summary>
/// A global setting: one value, read as an int, a float, a string and a bool.
/// </summary>
[Serializable]
public class GlobalDef : BaseDef
{
	public int intValue;
	public float floatValue;
	public string stringValue;
	public bool boolValue;

	public override void LoadEntry()
	{
		base.LoadEntry();
		intValue = LoadInt("Value");
		floatValue = LoadFloat("Value");
		stringValue = LoadString("Value");
		boolValue = LoadBool("Value", false);
	}
}

/// <summary>
/// The game's global settings; a missing row returns the caller's default, as
/// MiniGameBalanceChartData does.
/// </summary>
public class GlobalChartData : ChartDataObject<GlobalDef, GlobalChartData>
{
	public static int GetIntWithDefID(string inDefID, int inDefault = 0)
	{
		GlobalDef def = GetDefWithDefID(inDefID, false);
		return def == null ? inDefault : def.intValue;
	}

	public static float GetFloatWithDefID(string inDefID, float inDefault = 0f)
	{
		GlobalDef def = GetDefWithDefID(inDefID, false);
		return def == null ? inDefault : def.floatValue;
	}

	public static string GetStringWithDefID(string inDefID, string inDefault = "")
	{
		GlobalDef def = GetDefWithDefID(inDefID, false);
		return def == null ? inDefault : def.stringValue;
	}

	public static bool GetBoolWithDefID(string inDefID, bool inDefault = false)
	{
		GlobalDef def = GetDefWithDefID(inDefID, false);
		return def == null ? inDefault : def.boolValue;
	}
}
