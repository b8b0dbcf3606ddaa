using FENSANOR.NGUI;

/// <summary>
/// The daily gift window that the login queue opens while the holiday calendar runs: shows today's
/// gift of the daily gift list (ListChart 27651) and closes, which lets the queue go on.
/// </summary>
public class UI_Window_DailyGifts : UIWindow
{
	public UILabel labelGift;

	protected override void OnOpen()
	{
		base.OnOpen();
		labelGift.text = string.Empty;
		ListDef days = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("27651", true);
		for (int i = 0; i < days.refs.Count; i++)
		{
			DailyGiftDef day = ChartDataObject<DailyGiftDef, DailyGiftChartData>.GetDefWithDefID(days.refs[i], true);
			if (day.IsToday)
			{
				labelGift.text = day.defName;
			}
		}
	}

	public void BtnClicked_Close()
	{
		Close();
	}
}
