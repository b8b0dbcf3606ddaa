using System;

/// <summary>
/// Marks a field that holds a def ID of the named chart, for the inspector to pick from.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class RootSelectorAttribute : Attribute
{
	public readonly string label;
	public readonly string chartName;
	public readonly bool allowNone;
	public readonly bool isList;

	public RootSelectorAttribute(string inLabel, string inChartName, bool inAllowNone = false, bool inIsList = false)
	{
		label = inLabel;
		chartName = inChartName;
		allowNone = inAllowNone;
		isList = inIsList;
	}
}
