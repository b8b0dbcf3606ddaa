/*
 * Shows the details of one in-app purchase offer: its name, price, a downloaded image, an optional
 * video button and a list of included items built from its bundle packs. Setup fills the labels,
 * starts the image load, then clears and rebuilds the item rows. It waits one frame before
 * repositioning the table and sizing the background to it. Buying first opens a parent challenge
 * with this window passed in; ParentChallengeSuccess_Purchase then subscribes to "OnIAP" and
 * starts the purchase. OnPurchaseResponse unsubscribes, and on success it closes related windows
 * and raises the user's limits by the bundle contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_IAP_Details : UIWindow
{
	public GameObject groupLoadingPurchase;

	public UITexture texture;

	public GameObject groupLoadingTexture;

	public UITable gridBundleDetails;

	public UI_Btn_IAP_Included_Item templateIncludedItem;

	public UILabel labelPrice;

	public UILabel labelName;

	public UITexture textureIncludedItemsBG;

	private IAPDef _iapDef;

	private PurchasableItem _purchasableItem;

	public GameObject groupHasVideo;

	private string _movieURL;

	/// <summary>
	/// Set on every Setup call; when true, closing this window also closes "UI_Window_IAP".
	/// </summary>
	private bool _closeIAPWindowOnClose;

	protected override void OnOpen()
	{
		base.OnOpen();
		// Hides any purchase spinner left showing from an earlier purchase that did not finish.
		this.LoadingPurchase(false);
	}

	protected override void OnClose()
	{
		base.OnClose();
		this.LoadingPurchase(false);
		if (this._closeIAPWindowOnClose)
		{
			WindowManager.CloseWindow("UI_Window_IAP", true);
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		// Clearing both textures drops this window's references to the downloaded images.
		this.texture.mainTexture = null;
		this.textureIncludedItemsBG.mainTexture = null;
	}

	public void BtnClicked_BuyBundle()
	{
		string localizedParentGateString = LocalizationChartData.GetString("28276");
		// Passing this window lets the challenge report back to it.
		UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.ACCESS, this, localizedParentGateString);
	}

	public void ParentChallengeSuccess_Purchase()
	{
		this.LoadingPurchase(true);
		// The listener is added before Purchase so a response raised during the call is still
		// received; OnPurchaseResponse removes it on the first response.
		MessageDispatcher.AddListener("OnIAP", new MessageHandler(this.OnPurchaseResponse));
		IAPManager.instance.Purchase(this._purchasableItem);
	}

	/// <summary>
	/// Yields, so it must be started as a coroutine. If the offer has no purchasable item, the
	/// name, price and _purchasableItem keep whatever an earlier Setup left in them.
	/// </summary>
	public IEnumerator Setup(IAPDef inIAPDef, bool CloseIAPWindowOnClose = false)
	{
		PurchasableItem purchasable = inIAPDef.purchaseableItem;
		this._closeIAPWindowOnClose = CloseIAPWindowOnClose;
		if (purchasable != null)
		{
			this._purchasableItem = purchasable;
			this.labelName.text = LocalizationChartData.GetString(inIAPDef.localizedNameID);
			string buy = LocalizationChartData.GetString("2562");
			this.labelPrice.text = buy + " " + purchasable.localizedPriceString;
		}
		else
		{
			Dbg.LogError("Itunes Purchaseable is null!");
		}
		this._iapDef = inIAPDef;
		// The texture spinner stays visible until OnTextureDownloaded runs.
		this.Loading(true);
		SharedUtils.SetIconUsingImageDefID(inIAPDef.detailsImageRef, this.texture, SharedUtils.EImageQuality.HQ, new System.Action(this.OnTextureDownloaded), true);
		// Clears the rows from an earlier Setup so they do not pile up.
		this.ClearIncludedList();
		// Reset so the video group stays hidden when the offer has no movie or the movie lookup
		// fails.
		this._movieURL = string.Empty;
		if (!string.IsNullOrEmpty(this._iapDef.movieRef))
		{
			MovieDef movieDef = ChartDataObject<MovieDef, MovieChartData>.GetDefWithDefID(this._iapDef.movieRef, true);
			if (movieDef != null)
			{
				this._movieURL = movieDef.url;
			}
		}
		SharedUtils.SetActiveUI(this.groupHasVideo, !string.IsNullOrEmpty(this._movieURL));
		for (int b = 0; b < inIAPDef.bundlePackRefArray.Count; b++)
		{
			BundlePackDef bundlePackDef = ChartDataObject<BundlePackDef, BundlePackChartData>.GetDefWithDefID(inIAPDef.bundlePackRefArray[b], true);
			if (bundlePackDef != null)
			{
				bool hasAvatar = bundlePackDef.avatars.Count > 0;
				bool hasDen = bundlePackDef.dens.Count > 0;
				bool hasAvatarAccessory = bundlePackDef.avatarAccessories.Count > 0;
				bool hasDenAccessory = bundlePackDef.denAccessories.Count > 0;
				bool hasGems = bundlePackDef.gems > 0;
				for (int i = 0; i < bundlePackDef.avatars.Count; i++)
				{
					AvatarDef avDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(bundlePackDef.avatars[i], true);
					this.AddIncludedItem(LocalizationChartData.GetString(avDef.localizedNameID), avDef.iconDefID, false, null);
				}
				for (int i = 0; i < bundlePackDef.dens.Count; i++)
				{
					DenDef denDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(bundlePackDef.dens[i], true);
					this.AddIncludedItem(LocalizationChartData.GetString(denDef.localizedNameID), "21572", false, null);
				}
				// Accessories are grouped into one row per distinct set, each listing the names of
				// its accessories. For example, A1 and A2 in set S plus B1 in set T give two rows:
				// S [A1, A2] and T [B1]. Accessories whose set is null are grouped under null, and
				// that group is skipped below.
				if (bundlePackDef.avatarAccessories.Count > 0)
				{
					List<AvatarAccessorySetDef> setDefList = new List<AvatarAccessorySetDef>();
					List<AvatarAccessoryDef> detailedAccessoryList = new List<AvatarAccessoryDef>();
					for (int i = 0; i < bundlePackDef.avatarAccessories.Count; i++)
					{
						AvatarAccessoryDef avAccDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(bundlePackDef.avatarAccessories[i], true);
						AvatarAccessorySetDef setDef = avAccDef.BelongsToSetDef;
						AvatarAccessoryDef includedAccessory = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(bundlePackDef.avatarAccessories[i], true);
						detailedAccessoryList.Add(includedAccessory);
						if (!setDefList.Contains(setDef))
						{
							setDefList.Add(setDef);
						}
					}
					List<string> setAccessoryList = new List<string>();
					for (int setIndex = 0; setIndex < setDefList.Count; setIndex++)
					{
						setAccessoryList.Clear();
						for (int accIndex = 0; accIndex < detailedAccessoryList.Count; accIndex++)
						{
							if (detailedAccessoryList[accIndex].BelongsToSetDef == setDefList[setIndex])
							{
								setAccessoryList.Add(LocalizationChartData.GetString(detailedAccessoryList[accIndex].localizedNameID));
							}
						}
						if (setDefList[setIndex] != null)
						{
							this.AddIncludedItem(LocalizationChartData.GetString(setDefList[setIndex].localizedNameID), setDefList[setIndex].iconDefID, false, setAccessoryList);
						}
					}
				}
				if (bundlePackDef.denAccessories.Count > 0)
				{
					// A single den accessory gets its own row with its own name. Two or more are
					// shown as one row with a shared title and their names listed.
					if (bundlePackDef.denAccessories.Count == 1)
					{
						for (int i = 0; i < bundlePackDef.denAccessories.Count; i++)
						{
							DenAccessoryDef denAccDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(bundlePackDef.denAccessories[i], true);
							this.AddIncludedItem(LocalizationChartData.GetString(denAccDef.localizedNameID), "21574", false, null);
						}
					}
					else
					{
						List<string> detailedDenItemList = new List<string>();
						for (int i = 0; i < bundlePackDef.denAccessories.Count; i++)
						{
							DenAccessoryDef includedDenAccessory = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(bundlePackDef.denAccessories[i], true);
							detailedDenItemList.Add(LocalizationChartData.GetString(includedDenAccessory.localizedNameID));
						}
						this.AddIncludedItem(LocalizationChartData.GetString("21860"), "21574", false, detailedDenItemList);
					}
				}
				for (int i = 0; i < bundlePackDef.eBooks.Count; i++)
				{
					EBookDef bookDef = ChartDataObject<EBookDef, EBookChartData>.GetDefWithDefID(bundlePackDef.eBooks[i], true);
					this.AddIncludedItem(LocalizationChartData.GetString(bookDef.localizedNameID), "18174", false, null);
				}
				if (bundlePackDef.gems > 0)
				{
					// eBooks do not count toward the bonus. For example, 500 gems with one den is
					// labelled as a bonus, while 500 gems alone uses the plain gem label.
					bool isGemBonus = hasAvatar || hasAvatarAccessory || hasDen || hasDenAccessory;
					string inLocalizedName = null;
					string formattedNumber = SharedUtils.FormatNumber(bundlePackDef.gems);
					if (isGemBonus)
					{
						inLocalizedName = formattedNumber + " " + LocalizationChartData.GetString("22009");
					}
					else
					{
						inLocalizedName = formattedNumber + " " + LocalizationChartData.GetString("20462");
					}
					this.AddIncludedItem(inLocalizedName, "21573", isGemBonus, null);
				}
			}
		}
		// Waiting to the end of the frame lets the old rows' deferred Destroy take effect and the
		// new rows settle before the table lays them out and is measured.
		yield return new WaitForEndOfFrame();
		this.gridBundleDetails.Reposition();
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.gridBundleDetails.transform);
		// The background is the table height plus 80 of padding. For example, bounds of 420.3 give
		// a height of 500.
		this.textureIncludedItemsBG.height = Mathf.RoundToInt(bounds.size.y + 80f);
		yield break;
	}

	private void OnTextureDownloaded()
	{
		this.Loading(false);
	}

	private void AddIncludedItem(string inLocalizedName, string imageDefId, bool isGemBonus = false, List<string> inItemList = null)
	{
		// Each row is cloned from the template and placed under the table. Scale 1 and position 0
		// give Reposition a clean start.
		UI_Btn_IAP_Included_Item includedItem = SharedUtils.Instance(this.templateIncludedItem) as UI_Btn_IAP_Included_Item;
		includedItem.transform.parent = this.gridBundleDetails.transform;
		includedItem.transform.localScale = SharedUtils.One;
		includedItem.transform.localPosition = SharedUtils.Zero;
		includedItem.Setup(inLocalizedName, imageDefId, isGemBonus, inItemList);
	}

	private void ClearIncludedList()
	{
		// Destroy is deferred, so childCount does not shrink during the loop and every child is
		// visited.
		for (int i = 0; i < this.gridBundleDetails.transform.childCount; i++)
		{
			Transform child = this.gridBundleDetails.transform.GetChild(i);
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(this.groupLoadingTexture, inValue);
	}

	private void LoadingPurchase(bool inValue)
	{
		SharedUtils.SetActiveUI(this.groupLoadingPurchase, inValue);
	}

	private void OnPurchaseResponse(IMessage inMsg)
	{
		Dbg.Log("IAP details purchase response");
		// Unsubscribing at once means only one response is handled per purchase.
		MessageDispatcher.RemoveListener("OnIAP", new MessageHandler(this.OnPurchaseResponse));
		DictionaryMessage dictionaryMessage = (DictionaryMessage)inMsg;
		bool success = (bool)dictionaryMessage["success"];
		// The reason is read and cast from int even when the purchase succeeded.
		IAPFailureReason failureReason = (IAPFailureReason)((int)dictionaryMessage["reason"]);
		if (success)
		{
			Dbg.Log("IAP details purchase success");
			WindowManager.CloseWindow("UI_Window_AvatarSwitch", true);
			WindowManager.CloseWindow("UI_Window_AvatarCreate", true);
			WindowManager.CloseWindow("UI_Popup_Currency", true);
			WindowManager.CloseWindow("UI_Window_CreateAName", true);
			WindowManager.CloseWindow("UI_Window_IAP", true);
			this.OnPurchaseSuccessful();
		}
		else
		{
			Dbg.Log("IAP details purchase failed");
			// Only server verification failures show a popup; any other failure just hides the
			// spinner.
			if (failureReason == IAPFailureReason.SERVER_VERIFICATION)
			{
				WindowManager.QueuePopupOK(LocalizationChartData.GetString("21826"), string.Empty, null, null);
			}
		}
		this.LoadingPurchase(false);
	}

	/// <summary>
	/// Raises each limit by the counts in every bundle pack of the offer from the latest Setup. For
	/// example, a pack with 2 avatars and 3 den accessories adds 2 to MaxAvatars and 3 to
	/// MaxDenItems.
	/// </summary>
	private void OnPurchaseSuccessful()
	{
		for (int i = 0; i < this._iapDef.bundlePackRefArray.Count; i++)
		{
			BundlePackDef bundlePackDef = ChartDataObject<BundlePackDef, BundlePackChartData>.GetDefWithDefID(this._iapDef.bundlePackRefArray[i], true);
			if (bundlePackDef != null)
			{
				UserInfo.Me.MaxAvatars += bundlePackDef.avatars.Count;
				UserInfo.Me.MaxDenRooms += bundlePackDef.dens.Count;
				UserInfo.Me.MaxClothingItems += bundlePackDef.avatarAccessories.Count;
				UserInfo.Me.MaxDenItems += bundlePackDef.denAccessories.Count;
			}
		}
	}

	public void BtnClicked_WatchVideo()
	{
		// Does nothing when Setup resolved no movie URL.
		if (!string.IsNullOrEmpty(this._movieURL))
		{
			base.StartCoroutine(MoviePlayer.PlayMovie(this._movieURL, true));
		}
	}
}
