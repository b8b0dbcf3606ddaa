using System;
using System.Collections.Generic;

/// <summary>
/// The parties on offer today: every party whose calendar holds today, each with the start of its
/// current or next round. Parties run every hour; with n parties on offer, the i-th starts i*60/n
/// minutes past each hour, and a round stays open for PartyOpenMinutes after it starts. A party
/// marked always active is open whenever it is asked for.
/// </summary>
public partial class PartyManager : SingletonManagerBase<PartyManager>
{
	/// <summary>
	/// One party on the list and when its round starts.
	/// </summary>
	public class PartyInfo
	{
		public PartyDef partyDef;
		public DateTime startTime;
	}

	/// <summary>
	/// How long a round stays open after it starts; the party button drops the party after this.
	/// </summary>
	public const int PartyOpenMinutes = 25;

	public List<PartyInfo> parties = new List<PartyInfo>();

	/// <summary>
	/// Rebuilds the list from the party chart, soonest first, and asks the server for its list
	/// ("sl").
	/// </summary>
	public void UpdateParties()
	{
		parties.Clear();
		List<PartyDef> available = new List<PartyDef>();
		foreach (PartyDef def in ChartDataObject<PartyDef, PartyChartData>.instance.defList)
		{
			if (def.alwaysActive || def.IsAvailable(true))
			{
				available.Add(def);
			}
		}

		DateTime now = SharedUtils.GetDate();
		DateTime hour = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, now.Kind);
		for (int i = 0; i < available.Count; i++)
		{
			PartyInfo info = new PartyInfo();
			info.partyDef = available[i];
			if (available[i].alwaysActive)
			{
				info.startTime = now;
			}
			else
			{
				// This hour's round, or the one before it while that is still open, or else the
				// next hour's.
				DateTime start = hour.AddMinutes(i * 60 / available.Count);
				if ((now - start).TotalMinutes > PartyOpenMinutes)
				{
					start = start.AddHours(1);
				}
				else if ((now - start.AddHours(-1)).TotalMinutes <= PartyOpenMinutes)
				{
					start = start.AddHours(-1);
				}
				info.startTime = start;
			}
			parties.Add(info);
		}
		parties.Sort((a, b) => a.startTime.CompareTo(b.startTime));

		PartyHandler.RequestList();
	}
}
