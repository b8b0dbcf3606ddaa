using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// Shows one fact; the open one is exposed statically.
/// </summary>
public class UI_Window_Facts : UIWindow
{
	public static UI_Window_Facts instance { get; private set; }

	public UILabel labelFact;

	private Transform _source;

	protected override void OnOpen()
	{
		instance = this;
	}

	protected override void OnCloseComplete()
	{
		instance = null;
	}

	/// <summary>
	/// Shows the fact with inDefID; inSource is the button it was opened from.
	/// </summary>
	public void Setup(string inDefID, Transform inSource)
	{
		_source = inSource;
		FactsDef def = ChartDataObject<FactsDef, FactsChartData>.GetDefWithDefID(inDefID);
		labelFact.text = def == null ? string.Empty : LocalizationChartData.GetString(def.localizedNameID);
	}

	public void BtnClicked_Close()
	{
		Close();
	}
}
