using System.Collections.Generic;

/// <summary>
/// Stand-in for the analytics service the game reports to: there is no such service here, so
/// each event is only written to the log. Callers check that an instance exists.
/// </summary>
public class AnalyticsManager : SingletonManagerBase<AnalyticsManager>
{
	public void AJEvent(AnalyticsDef inDef, string inParam = "", string inParam2 = "", int inValue = 0)
	{
		Log("Event " + inDef.AnalyticsURI + " " + inParam + " " + inParam2 + " " + inValue);
	}

	public void AJEventTimedEnd(AnalyticsDef inDef, string inParam = "")
	{
		Log("Timed event end " + inDef.AnalyticsURI + " " + inParam);
	}
}
