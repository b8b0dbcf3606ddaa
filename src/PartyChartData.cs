/*
 * Party entries tied to a level, an image, a localized name and an optional calendar. The def can
 * check avatar rules through its level and check whether the party is available today or tomorrow.
 */
using System;
using UnityEngine;

[Serializable]
public class PartyDef : BaseDef {
	public string levelRef;

	public string imageRef;

	public string localizedName;

	public string calendarRef;

	public bool alwaysActive;

    public Color fontColorTimer;
	
	public override void LoadEntry () {
		base.LoadEntry ();	
		levelRef = LoadString ("LevelRef");
		imageRef = LoadString ("ImageRef");
		localizedName = LoadString ("LocalizedName");
		calendarRef = LoadString ("CalendarRef");
		alwaysActive = LoadBool ("AlwaysActive");
		fontColorTimer = LoadColor("FontColorTimer");
	}

	/// <summary>
	/// Precondition: levelRef must resolve in LevelChartData, because the result is dereferenced
	/// without a null check.
	/// </summary>
	public bool
	IsAvatarAllowed (string inAvatarDefId) {
		LevelDef levelDef = LevelChartData.GetDefWithDefID(levelRef);
		return levelDef.IsAvatarAllowed(inAvatarDefId);
	}

	/// <summary>
	/// Checks run in this order: an empty or "-1" calendarRef, or an unknown calendar, means
	/// available. A calendar that is not a RANGE means unavailable. Otherwise the date must fall in
	/// the calendar's range.
	/// </summary>
	public bool IsAvailable(bool isForToday)
	{
		if (string.IsNullOrEmpty(calendarRef) || calendarRef == "-1" )
		{
			return true;
		}

		CalendarDef calendarDef = CalendarChartData.GetDefWithDefID(calendarRef);

		if (calendarDef == null)
		{
			return true;
		}

		if (calendarDef.date != CalendarDef.EDate.RANGE)
		{
			return false;
		}

		DateTime currentDate = SharedUtils.GetDate();

		if (!isForToday)
		{
			// When asked about tomorrow, the range check uses today plus one day.
			currentDate = currentDate.AddDays(1);
		}

		return SharedUtils.Date_IsInRange(currentDate, calendarDef.rangeStart, calendarDef.rangeEnd);
	}
}

public class PartyChartData : ChartDataObject<PartyDef, PartyChartData>
{
}
