/*
 * Balance values stored per def ID as a paired int and float. The static getters return one of
 * them, or a caller-supplied default when the ID is not in the chart.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MiniGameBalanceDef : BaseDef
{
    public int Int;
    public float Float;

    public override void LoadEntry()
    {
        base.LoadEntry();
        Float = LoadFloat("Float");
        Int = LoadInt("Int");
    }
}

public class MiniGameBalanceChartData : ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>
{
    /// <summary>
    /// The default applies only when no def is found; a def that exists with Int 0 still returns 0.
    /// </summary>
    public static int GetIntWithDefID(string defID, int defaultValueIfDefNotFound = 0)
    {
        MiniGameBalanceDef def = GetDefWithDefID(defID);
        if (def == null)
        {
            return defaultValueIfDefNotFound;
        }
        return def.Int;
    }

    public static float GetFloatWithDefID(string defID, float defaultValueIfDefNotFound = 0)
    {
        MiniGameBalanceDef def = GetDefWithDefID(defID);
        if (def == null)
        {
            return defaultValueIfDefNotFound;
        }
        return def.Float;
    }
}
