/*
 * Chart data type that ties AchievementsCategoryDef entries to the shared ChartDataObject base,
 * adding no members of its own.
 */
using UnityEngine;


public class AchievementsCategoryChartData : ChartDataObject<AchievementsCategoryDef, AchievementsCategoryChartData>
{
}
