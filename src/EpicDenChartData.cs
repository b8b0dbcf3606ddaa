using System;
using System.Collections.Generic;

/// <summary>
/// A set of epic den owners' names per language, shown while its calendar is available.
/// </summary>
[Serializable]
public class EpicDenDef : BaseDef
{
	public string calendarRef;
	public List<string> playerNamesEN = new List<string>();
	public List<string> playerNamesFR = new List<string>();
	public List<string> playerNamesDE = new List<string>();
	public List<string> playerNamesES = new List<string>();
	public List<string> playerNamesPT = new List<string>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		calendarRef = LoadString("CalendarRef");
		playerNamesEN = LoadStringList("PlayerNamesEN");
		playerNamesFR = LoadStringList("PlayerNamesFR");
		playerNamesDE = LoadStringList("PlayerNamesDE");
		playerNamesES = LoadStringList("PlayerNamesES");
		playerNamesPT = LoadStringList("PlayerNamesPT");
	}
}

/// <summary>
/// The epic den name sets.
/// </summary>
public class EpicDenChartData : ChartDataObject<EpicDenDef, EpicDenChartData>
{
}
