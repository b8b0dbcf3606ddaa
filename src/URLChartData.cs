/*
 * Holds one URL per server tier for each def ID, and returns the URL that matches the current
 * tier.
 */
using System;

[Serializable]
public class URLDef : BaseDef
{
	public string dev;
	public string stage;
	public string prod;

	public override void LoadEntry()
	{
		base.LoadEntry();
		dev = LoadString("Dev");
		stage = LoadString("Stage");
		prod = LoadString("Prod");
	}
}

public class URLChartData : ChartDataObject<URLDef, URLChartData>
{
    /// <summary>
    /// PROD picks prod, STAGE picks stage, and any other tier falls back to dev. An unknown def ID
    /// returns an empty string, not null.
    /// </summary>
    public static string GetUrlForCurrTierWithDefID(string inDefID)
    {		
		string url = string.Empty;
		URLDef def = GetDefWithDefID(inDefID);

		if (def != null)
		{
			switch(SingletonManagerBase<GlobalSettingsManager>.instance.serverTier)
			{
				case ServerTier.PROD:
					url = def.prod;
					break;
				case ServerTier.STAGE:
					url = def.stage;
					break;
				default:
					url = def.dev;
					break;
			}
		}

		return url;
	}
}
