/*
 * Shows gifts one at a time from a static queue shared by every instance. Open, Enqueue and
 * GiveGems add to the queue, and the Open overloads and GiveGems also ask the window manager to
 * queue this popup. OnOpen dequeues the first gift into Setup, which clears earlier models, sets
 * the theme and buttons, and starts SpawnItem to show an avatar, e-book, currency model or item
 * model. The OK, redeem and cancel paths call NextGiftOrClose, which loads the next gift or
 * closes. If an item does not fit, a yes/no prompt can open the recycle window, which hides this
 * popup until it closes and then retries the redeem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Popup_Gift: UIWindow
{
	/// <summary>
	/// Raised from OnClose when the queue is empty.
	/// </summary>
	public static System.Action AllPopupGiftsClosed;
	
	public GameObject	groupWindowVisible;
	
	public UILabel 	fromLabel;

	[Header("Theme Grouping")]
	public GameObject themeGroupNormal;
	public GameObject themeGroupMemberDailyReward;

	[Header("Item Info")]
	public Transform 	itemParent;
	public Transform 	itemParentAvatar;
	public Transform 	itemParentEBook;
	
	public UILabel 		labelItemName;
	
	public UITexture 	textureItem;
	/// <summary>
	/// Captured in MAwake and restored in Setup, so rotation left over from one gift does not carry
	/// over to the next.
	/// </summary>
	private Quaternion 	_initialRotation;
	public 	UI_SpinWithMouse				spin;
	
	public GameObject 	groupYesNo;
	public GameObject 	groupOK;
	public GameObject 	groupIs3D;
	public GameObject 	groupIs2D;
	
	public GameObject 	groupLoading;
	
	private GiftInfo 	_gift;
	
	private PurchasableDef		_giftDef;

    /// <summary>
    /// Static, so gifts queued before the window exists are kept and shared by all instances.
    /// </summary>
    private static Queue<GiftInfo>		_giftQueue = new Queue<GiftInfo>();
	public  static bool IsGiftQueued { get { return _giftQueue.Count > 0; } }
	
	public override void MAwake()
	{
		base.MAwake();
		_initialRotation = itemParent.localRotation;
	}
	
	/// <summary>
	/// Set from outside this class; once the queue is empty, OnClose requests a switch to this
	/// avatar and then clears it.
	/// </summary>
	public static AvatarInfo avInfo { get; set; }

	private void Setup(GiftInfo inGift)
	{
		// Destroy is deferred to the end of the frame, so childCount stays the same during these
		// loops and each old child is visited.
		for (int i = 0; i < itemParent.childCount; ++i)
		{
			GameObject.Destroy(itemParent.GetChild(i).gameObject);
		}
		
		for (int i = 0; i < itemParentAvatar.childCount; ++i)
		{
			GameObject.Destroy(itemParentAvatar.GetChild(i).gameObject);
		}
		
		for (int i = 0; i < itemParentEBook.childCount; ++i)
		{
			GameObject.Destroy(itemParentEBook.GetChild(i).gameObject);
		}
		
		textureItem.mainTexture = null;

		SetThemeFromGift(inGift);
		
		itemParent.localRotation = _initialRotation;
		
		spin.enabled = true;
		
		_gift = inGift;
		// Null when the item def is not a PurchasableDef; currency gifts can still be shown in
		// that case.
		_giftDef = _gift.itemDef as PurchasableDef;
		
		if (fromLabel)
		{
			fromLabel.text = LocalizationChartData.GetString("20361");
		}
		
		// Example: an unredeemed gift whose def allows recycling shows Yes/No, while a redeemed or
		// non-recyclable gift shows only OK.
		bool isGiftRecyclable = !_gift.isRedeemed && _giftDef != null && _giftDef.canRecycle;
		
		SharedUtils.SetActiveUI(groupYesNo, isGiftRecyclable);
		SharedUtils.SetActiveUI(groupOK, !isGiftRecyclable);
		
		// A gift with neither a def nor a currency type is skipped straight to the next one
		// without being redeemed.
		if (_giftDef != null || _gift.itemInvType == InventoryType.Currency)
		{
			StartCoroutine(SpawnItem());
		}
		else
		{
			NextGiftOrClose();
		}
	}

	private void SetThemeFromGift(GiftInfo inGift)
	{
		GameObject groupToActivate = themeGroupNormal;

		// Both member daily gems and initial sapphires use the daily reward theme; every other
		// source keeps the normal theme.
		switch (inGift.fromType)
		{
			case GiftFromType.MemberDailyGems:
				groupToActivate = themeGroupMemberDailyReward;
				break;
			case GiftFromType.InitSapphires:
				groupToActivate = themeGroupMemberDailyReward;
				break;
			default:
				break;
		}

		SharedUtils.SetActiveUI(themeGroupNormal,
			groupToActivate == themeGroupNormal);
		SharedUtils.SetActiveUI(themeGroupMemberDailyReward,
			groupToActivate == themeGroupMemberDailyReward);
	}

	protected override void OnClose()
	{
		base.OnClose();
		
		// Both end-of-queue actions run only when no gift is waiting, because NextGiftOrClose
		// closes only on an empty queue.
		if (_giftQueue.Count == 0 && avInfo != null)
		{
			AvatarXtHandler.RequestSwitchAvatar(avInfo.invId);
			avInfo = null;
		}
		
		if (_giftQueue.Count == 0 && AllPopupGiftsClosed != null)
		{
			AllPopupGiftsClosed();
		}
	}
	
	public override void MUpdate() 
	{
		base.MUpdate();
		
		// work whether the texture is loaded later, or this is a 3D dtx
		SharedUtils.SetActiveUI(groupIs2D, textureItem.mainTexture != null);
		SharedUtils.SetActiveUI(groupIs3D, textureItem.mainTexture == null);
	}

	private void NextGiftOrClose()
	{
		if (_giftQueue.Count == 0)
		{
			Close();
		}
		else
		{
			Setup(_giftQueue.Dequeue());
		}
	}
	
	private void ToggleVisible(bool inIsVisible)
	{
		SharedUtils.SetActiveUI(groupWindowVisible, inIsVisible);
	}
	
	
	public void OnRedeemButton()
	{
		// Redeems only if the inventory has room. Otherwise it asks about recycling, and
		// OnRecycleWindowClosed calls this method again, repeating until the item fits or the
		// prompt is declined.
		if (UserInfo.Me.CanFitInInventory(_giftDef))
		{
		    GiftHandler.RedeemGift(_gift.id, true);
			NextGiftOrClose();
		}
		else
		{
			string itemName = LocalizationChartData.GetString(_giftDef.localizedNameID);
			string questionText = LocalizationChartData.GetString("18774");
			string desc = LocalizationChartData.GetString("18773");
			desc = string.Format(desc, itemName);
			string yesText = LocalizationChartData.GetString("17539");
			string noText = LocalizationChartData.GetString("2561");
			
			WindowManager.ShowPopupNowYesNo(desc, questionText, OnRecyclePromptClosed, yesText, noText);
		}
	}

    public void OnCancelButton()
    {
        // Passes false to RedeemGift; this same path runs when the player confirms
        // BtnClicked_Recycle.
        GiftHandler.RedeemGift(_gift.id, false);
        NextGiftOrClose();
    }
	
	private void OnRecyclePromptClosed(string button)
	{
		Dbg.LogWarning("UI_Popup_Gift.OnRecyclePromptClosed: " + button);
		// Only the button named btn_yes opens the recycle window; any other answer leaves the
		// current gift on screen.
		if (button == "btn_yes")
		{
			GCR.instance.StartCoroutine(OpenRecycleWindow());
		}
	}
	
	private void OnRecycleWindowClosed(UIWindow window)
	{
		ToggleVisible(true);
		// Unsubscribes before retrying, so later closes of the shared recycle window do not retry
		// this gift.
		window.OnCloseEvent.RemoveListener(OnRecycleWindowClosed);
		
		OnRedeemButton();
	}
	
	protected override void OnOpen()
	{
		base.OnOpen();
		
		// The loading group stays visible until SpawnItem finishes.
		SharedUtils.SetActiveUI(groupLoading, true);
		
		if (_giftQueue.Count > 0)
		{
			Setup(_giftQueue.Dequeue());
		}
		else
		{
			// When opened with an empty queue, the popup closes at once.
			Close();
		}
	}
	
	public static void Open(int inGiftId)
	{
		GiftInfo giftInfo;
		// Ids that are not among the player's gifts are ignored, and no popup is queued.
		if (UserInfo.Me.gifts.TryGetValue(inGiftId, out giftInfo))
		{
			Open(giftInfo);
		}
	}
		
	
	public static void Enqueue(GiftInfo inGift)
	{
		_giftQueue.Enqueue(inGift);
	}
	
	public static void Open(GiftInfo inGift)
	{
		Enqueue(inGift);		
		WindowManager.QueuePopup("UI_Popup_Gift");
	}
	
	/// <summary>
	/// Builds a local currency gift, with Minigame as the default source, and queues the popup like
	/// Open does.
	/// </summary>
	public static void GiveGems(int inAmount, GiftFromType inFrom = GiftFromType.Minigame)
	{
		CurrencyGiftInfo gift = CurrencyGiftInfo.CreateLocal(inAmount, inFrom);
		_giftQueue.Enqueue(gift);
		WindowManager.QueuePopup("UI_Popup_Gift");
	}
	
	
	private IEnumerator OpenRecycleWindow()
	{
		UI_Window_RecycleItem window = WindowManager.GetWindow("UI_Window_RecycleItem") as UI_Window_RecycleItem;
		if (window == null)
		{
			// A window not yet loaded comes from a bundle through the callback; if window is still
			// null afterwards, the block below is skipped and this popup stays visible.
			yield return GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_RecycleItem", (loadedWindow) => { window = loadedWindow as UI_Window_RecycleItem; } ));
		}
		else if (!window.IsOpen)
		{
			window.Open(false);
		}
		
		if (window)
		{
			ToggleVisible(false);
			
			// Inventory types other than the four listed pass NONE.
			UI_Window_RecycleItem.ERecycleType recycleType = UI_Window_RecycleItem.ERecycleType.NONE;
			if (_gift.itemInvType == InventoryType.AvatarAccessory)
			{
				recycleType = UI_Window_RecycleItem.ERecycleType.AVATAR_ACC;
			}
			else if (_gift.itemInvType == InventoryType.DenAccessory)
			{
				recycleType = UI_Window_RecycleItem.ERecycleType.DEN_ACC;
			}
			else if (_gift.itemInvType == InventoryType.DenRoom)
			{
				recycleType = UI_Window_RecycleItem.ERecycleType.DEN;
			}
			else if (_gift.itemInvType == InventoryType.Avatar)
			{
				recycleType = UI_Window_RecycleItem.ERecycleType.AVATAR;
			}
			
			window.Setup(recycleType);
            window.OnCloseEvent.AddListener(OnRecycleWindowClosed);
		}
	}
	
	
	
	
	
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		
		textureItem.mainTexture = null;
	}
	
	
	
	private IEnumerator SpawnItem()
	{
		Dbg.Log("popup item won type: " + _gift.itemInvType);
		if (_giftDef != null)
		{
			Dbg.Log(" - item: " + _giftDef.defName);
			
			labelItemName.text = LocalizationChartData.GetString(_giftDef.localizedNameID);
		}
		
		// A default avatar for the gift's def is spawned under the avatar parent and becomes the
		// spin target.
		if (_gift.itemInvType == InventoryType.Avatar)
		{
			AvatarInfo avInfo = AvatarInfo.CreateDefault(_gift.itemDefId);
			ActorBase spawnedAvatar = null;
			yield return GCR.instance.StartCoroutine(SharedUtils.SpawnAvatar(avInfo, itemParentAvatar, true, true, (avatarBase) => { spawnedAvatar = avatarBase; } ));
			
			if (spin != null)
			{
				spin.target = spawnedAvatar.transform;
			}
		}
		else if (_gift.itemInvType == InventoryType.EBook)
		{
			var path = _giftDef.bundleID;
			GameObject asset = null;
			yield return StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>(path, (loadedAsset) => { asset = loadedAsset; }));
			GameObject ebookClone = (GameObject)SharedUtils.Instance(asset);
			ebookClone.transform.parent = itemParentEBook;
			ebookClone.transform.localPosition = SharedUtils.Zero;
			ebookClone.transform.localRotation = SharedUtils.Identity;
			ebookClone.transform.localScale = SharedUtils.One;
			SharedUtils.SetLayerRecursively(ebookClone, gameObject.layer);
		}
		else if (_gift.itemInvType == InventoryType.Currency)
		{
			CurrencyGiftInfo currencyGift = _gift as CurrencyGiftInfo;
			
			// Example: an amount of 1 uses the singular string, and any other amount uses the
			// plural.
			labelItemName.text = SharedUtils.FormatNumber(currencyGift.amount) + " " + (currencyGift.amount == 1 ? LocalizationChartData.GetString("20464") : LocalizationChartData.GetString("20462"));
			
			CurrencyDef currencyDef = null;
			// Three global values act as rising upper bounds that pick the currency model.
			// Example: if the bounds were 10, 50 and 100, an amount of 30 takes the second def,
			// and 150, 0 or any negative amount takes the last one.
			if (currencyGift.amount > 0 && currencyGift.amount <= GlobalChartData.GetIntWithDefID("19009"))
			{
				currencyDef = CurrencyChartData.GetDefWithDefID("19608");
			}
			else if (currencyGift.amount > GlobalChartData.GetIntWithDefID("19009") && currencyGift.amount <= GlobalChartData.GetIntWithDefID("19011"))
			{
				currencyDef = CurrencyChartData.GetDefWithDefID("19605");
			}
			else if (currencyGift.amount > GlobalChartData.GetIntWithDefID("19011") && currencyGift.amount <= GlobalChartData.GetIntWithDefID("19010"))
			{
				currencyDef = CurrencyChartData.GetDefWithDefID("19609");
			}
			else
			{
				currencyDef = CurrencyChartData.GetDefWithDefID("19607");
			}
			
			// Spin is turned off for currency; Setup turns it back on for the next gift.
			spin.enabled = false;
			yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(itemParent.gameObject, textureItem, currencyDef, "-1", "-1", "-1", "-1", true, true));
		}
		else if (_giftDef != null)
		{
			string color1DefID, color2DefID, color3DefID, color4DefID;
			// The colors stay "-1" unless the gift is an avatar or den accessory whose def has the
			// matching type.
			color4DefID = color3DefID = color2DefID = color1DefID = "-1";
			
			if (_gift.itemInvType == InventoryType.AvatarAccessory)
			{
				AvatarAccessoryDef avAccDef = _giftDef as AvatarAccessoryDef;
				if (avAccDef != null)
				{
					color1DefID = _gift.color1DefId;
					color2DefID = _gift.color2DefId;
					color3DefID = _gift.color3DefId;
					color4DefID = _gift.color4DefId;
				}
			}
			else if (_gift.itemInvType == InventoryType.DenAccessory)
			{
				DenAccessoryDef denAccDef = _giftDef as DenAccessoryDef;
				if (denAccDef != null)
				{
					color1DefID = _gift.color1DefId;
					color2DefID = _gift.color2DefId;
					color3DefID = _gift.color3DefId;
					color4DefID = _gift.color4DefId;
				}
			}
			
			yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(itemParent.gameObject, textureItem, _giftDef, color1DefID, color2DefID, color3DefID, color4DefID, true, false, true));
			
			GameObject go = null;
			// With more than one child under itemParent, the first child is spun; otherwise the
			// parent itself is the target.
			if (itemParent.childCount > 1)
			{
				go = itemParent.GetChild(0).gameObject;
			}
			else
			{
				go = itemParent.gameObject;
			}
			
			if (go)
			{
				go.layer = itemParent.transform.gameObject.layer;
				if (spin != null)
				{
					spin.target = go.transform;
				}
			}
			else
			{
				Dbg.LogError("prefab IS NULL, COULD NOT SPAWN");
			}
		}
		
		SharedUtils.SetActiveUI(groupLoading, false);
	}
	
	public void BtnClicked_OK()
	{
		// A gift with a negative id is not passed to RedeemGift but still advances to the next
		// gift.
		if (_gift == null)
		{
			Dbg.LogError("_gift is NULL!");
		}
        else if (_gift.id >= 0) 
        {
            GiftHandler.RedeemGift(_gift.id, true);
        }

        NextGiftOrClose();
	}
	
	
	public void BtnClicked_Recycle()
	{
		// Reads _giftDef without a null check, so this button needs a purchasable def.
		int recycleValue = _giftDef.storeRecycleValue;
		
		string itemName = LocalizationChartData.GetString(_giftDef.localizedNameID);
		string recycleValueString = SharedUtils.FormatNumber(recycleValue);
		// Only values above 1 take the plural, so 0 and 1 both use the singular.
		string currencyText = recycleValue > 1 ? LocalizationChartData.GetString("20462") /* gems */ : LocalizationChartData.GetString("20464"); // gem
		string dialogText = LocalizationChartData.Format("2695", itemName, recycleValueString, currencyText);
		
		string yesText = LocalizationChartData.GetString("17539"); // yes
		WindowManager.ShowPopupNowYesNo(dialogText, yesText, (button) => 
		{
			if (button == "btn_yes")
			{
				OnCancelButton();
			}
		}, null, null);
	}
}
