using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// The in-app purchase window: shows the offers one at a time (the given ones, or every offer of
/// the chart), with their name and store price; the details button opens the offer's details
/// window, where it is bought.
/// </summary>
public partial class UI_Window_IAP : UIWindow
{
	public static UI_Window_IAP instance { get; private set; }

	public UILabel labelName;
	public UILabel labelPrice;

	/// <summary>
	/// The details window of the offer being looked at, once it has been opened.
	/// </summary>
	[System.NonSerialized]
	public UI_Window_IAP_Details windowIAPDetails;

	private List<IAPDef> _offers = new List<IAPDef>();
	private int _offerIndex;

	/// <summary>
	/// Opens the window on the offers inIAPDefIDs; with inDef, its details open at once, and
	/// closing them closes this window too.
	/// </summary>
	public static void Open(List<string> inIAPDefIDs, IAPDef inDef)
	{
		UI_Window_IAP window = WindowManager.OpenWindow("UI_Window_IAP") as UI_Window_IAP;
		if (window == null)
		{
			return;
		}
		window.SetOffers(ChartDataObject<IAPDef, IAPChartData>.GetDefsWithDefIDs(inIAPDefIDs));
		if (inDef != null)
		{
			window.ShowDetails(inDef, true);
		}
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;
		SetOffers(ChartDataObject<IAPDef, IAPChartData>.instance.defList);
		UI_HUD.instance.Loading(false);
	}

	protected override void OnClose()
	{
		base.OnClose();
		if (instance == this)
		{
			instance = null;
		}
	}

	private void SetOffers(List<IAPDef> inOffers)
	{
		_offers = new List<IAPDef>(inOffers);
		_offerIndex = 0;
		Refresh();
	}

	private void Refresh()
	{
		IAPDef offer = _offers.Count > 0 ? _offers[_offerIndex] : null;
		labelName.text = offer == null ? string.Empty : LocalizationChartData.GetString(offer.localizedNameID);
		labelPrice.text = offer == null || offer.purchaseableItem == null ? string.Empty : offer.purchaseableItem.localizedPriceString;
	}

	public void BtnClicked_NextOffer()
	{
		if (_offers.Count > 0)
		{
			_offerIndex = (_offerIndex + 1) % _offers.Count;
			Refresh();
		}
	}

	public void BtnClicked_PrevOffer()
	{
		if (_offers.Count > 0)
		{
			_offerIndex = (_offerIndex + _offers.Count - 1) % _offers.Count;
			Refresh();
		}
	}

	public void BtnClicked_Details()
	{
		if (_offers.Count > 0)
		{
			ShowDetails(_offers[_offerIndex], false);
		}
	}

	public void BtnClicked_Close()
	{
		Close();
	}

	private void ShowDetails(IAPDef inDef, bool inCloseIAPWindowOnClose)
	{
		GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_IAP_Details", window =>
		{
			windowIAPDetails = window as UI_Window_IAP_Details;
			if (windowIAPDetails != null)
			{
				GCR.instance.StartCoroutine(windowIAPDetails.Setup(inDef, inCloseIAPWindowOnClose));
			}
		}));
	}
}
