/*
 * Notification entries: localized message and button refs, importance, a calendar ref, hour of day
 * and a sound name.
 */
using System;

[Serializable]
public class NotificationDef : BaseDef {
	public string localizedMessageRefID;
	public string localizedButtonRefID;
	public int importance; 
	public string calendarRefID;
	/// <summary>
	/// Loaded as a raw int, with no range check here.
	/// </summary>
	public int hourOfDay;	
	public string soundName;
	
	public override void LoadEntry () {
		base.LoadEntry ();
		localizedMessageRefID = LoadString ("LocalizedMessageRef");
		localizedButtonRefID = LoadString ("LocalizedButtonRef");
		importance = LoadInt ("Importance");
		calendarRefID = LoadString ("CalendarRef");
		hourOfDay = LoadInt ("HourOfDay");
		soundName = LoadString ("SoundName");
	}
}

public class NotificationChartData : ChartDataObject<NotificationDef, NotificationChartData>
{
}
