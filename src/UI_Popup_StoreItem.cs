/*
 * Shows one store item in a popup with its spinning 3D model, price tag, owned count, set and
 * interactive markers, and runs the purchase from the buy click to the closing effects.
 * SetStoreItemInfo or UpdateWindowPropertiesFromShop stores the store ID and PurchasedItemInfo in
 * _info. SpawnAccessory then loads the model and calls SetData to fill the labels. A buy goes
 * through StoreManager.PurchaseItem, while OnBuy, subscribed only while the popup is enabled,
 * handles the result message. It adds the item to inventory, equips avatar accessories, and starts
 * the tween chain that ends in Close. _colorIndex is shared by the color buttons, the purchase
 * call and the inventory entry, so the color on screen is the color bought.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

[ManagedBehaviourManagerAttribute("WindowManager")]
/// <summary>
/// Manager to control buying, spawning, and clicks on the Store Item popup
/// </summary>
public class UI_Popup_StoreItem : ManagedBehaviour
{
    /// <summary>
    /// Assigned in MAwake and cleared in MOnDestroy, so other code sees null once the popup object
    /// is destroyed.
    /// </summary>
    private static UI_Popup_StoreItem _instance = null;
    public static UI_Popup_StoreItem instance { get { return _instance; } }
    public FENSANOR.NGUI.UIWindow storeItemPopup;

    public UILabel labelItemName;
    public UILabel labelItemPrice;
    public UITexture iconItem;
    public UIWidget clipBackground;
    /// <summary>
    /// Found once in MAwake among the children; SpawnAccessory disables it for den rooms.
    /// </summary>
    UI_SpinWithMouse _spinScript;

    public GameObject groupPriceTag;
    public UISprite spritePriceTag;
    public UILabel labelPriceTag;
    /// <summary>
    /// Passed to StoreManager.SetStoreStatus at the end of SetData.
    /// </summary>
    public UI_Btn_Master.ObjectStoreStatus status;

    public GameObject groupTryOnButton;
    public GameObject groupChangeColor;
    public GameObject groupProcessing;
    public GameObject groupPurchased;

    public UIButton buttonBuy;
    public UIButton buttonTryOn;
    public UIButton buttonSwapColor;
    public GameObject inputBlocker;
    
    /// <summary>
    /// Reset to 0 on every spawn and updated through the out parameter of SharedUtils.ChangeColor
    /// by the color buttons; OnBuy and BtnClicked_Buy read it.
    /// </summary>
    private int _colorIndex;
    private string _storeDefID;
    public PurchasedItemInfo _info;
    
    /// <summary>
    /// First child of spawnedItemParent after GetModel; the color buttons recolor it and Processing
    /// hides and shows it.
    /// </summary>
    private GameObject _spawnedItem;
    public GameObject spawnedItemParent;
    private Vector3 _rotationPoint;
    public UITweener tweenOpenClose;

    [System.Serializable]
    public struct PurchaseObjects
    {
        public TweenTransform tweenPurchaseTransform;
        public float tweenPurchaseDuration;
        public Transform transformBottomLeft;
        public Transform transformBottonRight;
        public Transform transformCenter;
        public Transform bgScale;
        public UISprite spriteScrim;
        public GameObject groupTrailFX;
    }

    /// <summary>
    /// Copied to groupOnOff every frame in MUpdate.
    /// </summary>
    public bool isVisible = true;

    [NonSerialized]
    private Vector2 _mouseCurrent;
    private Vector2 _mousePrior;

    public GameObject groupOnOff;
    public GameObject groupGemSkin;
    public GameObject groupSapphireSkin;
    public UISprite iconCurrency;
    public GameObject groupIsInteractive;
    public GameObject groupIsSet;
    public UITexture textureSet;

    public PurchaseObjects purchase;
    /// <summary>
    /// Set by SetStoreItemInfo and SpawnAccessory, and applied to groupChangeColor every frame in
    /// MUpdate.
    /// </summary>
    private bool _allowChangeColor;
    /// <summary>
    /// Makes MUpdate open the currency popup only once per enable; MOnDisable clears it.
    /// PlayPurchaseFX closes that popup but leaves the flag set, so it stays closed after a buy.
    /// </summary>
    private bool _currencyWindowOpened;
    /// <summary>
    /// Turned off by DisableButtons when the purchase effect starts and back on by EnableButtons
    /// before the popup closes.
    /// </summary>
    public BoxCollider[] disableCollidersAfterPurchase;

    #region Monobehaviour
    public override void MAwake()
    {
        base.MAwake();

        _instance = this;
        _spinScript = gameObject.GetComponentInChildren<UI_SpinWithMouse>();
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        _instance = null;
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        // Resets any processing overlay left over from an earlier purchase and restores the tween
        // targets that PlayPurchaseFX moved.
        Processing(false);
        ResetPurchaseTweens();
        UI_HUD.instance.TweenOut();
        UI_HUD.instance.Loading(false);

        // The three listeners are removed in MOnDisable, so each enable adds exactly one
        // subscription per message and OnBuy does not fire twice.
        MessageDispatcher.AddListener("Network.drb", OnBuy);
        MessageDispatcher.AddListener("Network.ib", OnBuy);
        MessageDispatcher.AddListener("Network.dib", OnBuy);

        SharedUtils.SetActiveUI(groupTryOnButton, false);
        // Buttons stay disabled until SpawnAccessory finishes and calls Loading(false).
        Loading(true);
    }

    [HeaderAttribute("Already Owned")]
	public GameObject groupOwned;
	public UILabel labelQuantityOwned;
	/// <summary>
	/// Filled by SetupIsOwned and shown by BtnClicked_OwnedItem.
	/// </summary>
	private int _numOwned;

	/// <summary>
	/// Counts inventory entries whose defID matches the current item across avatar and den
	/// accessories, and shows the quantity badge only when the count is above zero. For example,
	/// two avatar accessories with the same defID give 2, and none hides groupOwned.
	/// </summary>
	private void SetupIsOwned(){
		List<AvatarAccessoryInfo> avatarAccessories = UserInfo.Me.User.avatarAccessories;
		List<DenAccessoryInfo> denAccessories = UserInfo.Me.User.denAccessories;
		List<string> accessoriesOwnedIDs = new List<string>();
		
		// Null entries are skipped so a missing inventory slot does not throw.
		for (int i = 0; i < avatarAccessories.Count; i++) {
			if(avatarAccessories[i] != null)
				accessoriesOwnedIDs.Add(avatarAccessories[i].def.defID);
		}
		for (int i = 0; i < denAccessories.Count; i++) {
			if(denAccessories[i] != null)
				accessoriesOwnedIDs.Add(denAccessories[i].def.defID);
		}

		_numOwned = 0;
		if (_info.def != null && accessoriesOwnedIDs != null) {
			for (int i = 0; i < accessoriesOwnedIDs.Count; i++) {
				if (accessoriesOwnedIDs[i] == _info.def.defID) {
					_numOwned++;
				}
			}
		}

		if (_numOwned == 0) {
			SharedUtils.SetActiveUI (groupOwned, false);
		} else {
			SharedUtils.SetActiveUI (groupOwned, true);
            labelQuantityOwned.text = _numOwned.ToString ();
		}
	}

    public override void MOnDisable()
    {
        base.MOnDisable();
        // Drops the set icon texture so the next item does not briefly show the previous set.
        textureSet.mainTexture = null;

        UI_HUD.instance.TweenIn();
        SharedUtils.SetActiveUI(groupPurchased, false);
        DestroySpawnedItem();

        labelItemPrice.text = string.Empty;
        labelItemName.text = string.Empty;

        MessageDispatcher.RemoveListener("Network.drb", OnBuy);
        MessageDispatcher.RemoveListener("Network.ib", OnBuy);
        MessageDispatcher.RemoveListener("Network.dib", OnBuy);

        // Paired with the open in MUpdate; clearing the flag makes the next enable reopen the
        // currency popup.
        WindowManager.CloseWindow("UI_Popup_Currency", true);
        _currencyWindowOpened = false;
    }

    public override void MUpdate()
    {
        base.MUpdate();
        if (_currencyWindowOpened == false) 
        {
            // Deferred to the first update rather than MOnEnable.
            WindowManager.OpenWindow ("UI_Popup_Currency", null);
            _currencyWindowOpened = true;
        }
        SharedUtils.SetActiveUI(groupOnOff, isVisible);
        SharedUtils.SetActiveUI(groupChangeColor, _allowChangeColor);
    }


    #endregion
    #region Setup Methods

    /// <summary>
    /// Set the info for this Window, and whether the item's color can be changed
    /// </summary>
    /// <param name="inStoreID">In store ID.</param>
    /// <param name="inInfo">In info.</param>
    public void SetStoreItemInfo(string inStoreID, PurchasedItemInfo inInfo)
    {
        // Stores the info first because every later step reads _info.
        _storeDefID = inStoreID;
        _info = inInfo;
        var def = _info.def as PurchasableDef;
        SharedUtils.SetCurrencyIcon(_info, iconCurrency);

        SetData();

        DenAccessoryDef denAccDef = _info.def as DenAccessoryDef;
        AvatarAccessoryDef avatarAccDef = _info.def as AvatarAccessoryDef;
        DenDef denDef = _info.def as DenDef;
        AvatarDef avatarDef = _info.def as AvatarDef;

        // Color swapping needs more than one color: one entry in colorDefIDs gives false and three
        // give true. Den rooms and avatars never swap colors, and any other def type keeps the
        // previous value.
        if(denAccDef != null) 
        {
            _allowChangeColor = denAccDef.colorDefIDs.Count > 1;
        }       
        else if(avatarAccDef != null)
        {
            _allowChangeColor = avatarAccDef.colorDefIDs.Count > 1;
        }
        else if(denDef != null)
        {
            _allowChangeColor = false;
        }
        else if(avatarDef != null)
        {
            _allowChangeColor = false;
        }

        if (AnalyticsManager.instance != null)
        {
            // Only sent when an analytics manager exists; it logs the item name with the current
            // level name.
            var analyticsDef = AnalyticsDef.GetDefWithDefID("17467", true);
            var levelName = LevelManager.instance.currentLevelDef.defName;
            AnalyticsManager.instance.AJEvent(analyticsDef, def.defName, levelName);
        }
	}

    /// <summary>
    /// Used as a close callback of the recycle window. It reopens this popup for the item it was
    /// showing, spawns the model again, and unsubscribes itself so later closes of the recycle
    /// window do not reopen the popup.
    /// </summary>
    public void RecycleHandler(FENSANOR.NGUI.UIWindow w)
    {
        // Open the StoreItemPopup
        WindowManager.OpenWindow("UI_Popup_StoreItem", null);

        // Set and Spawn the accessory
        SetStoreItemInfo(_storeDefID, _info);
        SpawnUIItem();

        // Remove the listener, so we aren't sent this back from recycle accidentally
        UI_Window_RecycleItem.instance.OnCloseEvent.RemoveListener(RecycleHandler);
    }

    #endregion
    #region Buttons Clicks (from the UI prefab)
    /// <summary>
    /// Buy button purchases one of the item
    /// </summary>
    public void BtnClicked_Buy()
    {
        // Hides the model and shows the processing group until OnPurchasedHandled or an IAP branch
        // clears it.
        Processing(true);
        
        PurchasableDef def = _info.def as PurchasableDef;

        DenDef dendef = def as DenDef;
        AvatarDef avatardef = def as AvatarDef;
        // A locked IAP avatar or den room opens the IAP window instead of a currency purchase, so
        // the processing overlay is cleared right away. Unlocked ones fall through to the normal
        // purchase.
        if (avatardef != null && avatardef.isIAP && !UserInfo.Me.UnlockedAvatarDefIds.Contains(def.defID))
        {
            UI_Window_IAP.Open(def.iapRefArray, null);
            Processing(false);
        }
        else if (dendef != null && dendef.isIAP && !UserInfo.Me.UnlockedDenRoomDefIds.Contains(def.defID))
        {
            UI_Window_IAP.Open(def.iapRefArray, null);
            Processing(false);
        }
        else
        {
            // The chosen color index travels with the purchase; OnPurchasedHandled removes the
            // processing overlay once the store call reports back.
            StoreManager.PurchaseItem(def, _storeDefID, _colorIndex, OnPurchasedHandled);
        }
    }

    /// <summary>
    /// We have finished trying to purchase. Let the processign scrim disappear.
    /// </summary>
    void OnPurchasedHandled()
    {
        Processing(false);
    }

    /// <summary>
    /// This method will open the UI_Window_FittingRoom and set it ONLY for this UI_Popup_StoreItem's info object
    /// </summary>
    public void BtnClicked_TryOn()
    {
        // The fitting room window is loaded from a bundle, so setup waits for
        // OnFittingRoomDownloaded.
        GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_FittingRoom", OnFittingRoomDownloaded));
    }

    void OnFittingRoomDownloaded(FENSANOR.NGUI.UIWindow inWindow) 
    {
        // Limits the fitting room to this item, then shows the user's current avatar in the
        // dressing room theme at high quality.
        UI_Window_FittingRoom.instance.SetupFittingRoomInfo(_info);

        UI_AvatarViewer.instance.theme = UI_AvatarViewer.ThemeSelection.dressingRoom;
        UI_AvatarViewer.instance.Refresh(UserInfo.Me.User.CurrentAvInfo, false, QualityLevel.High, QualityLevel.High);
        UI_AvatarViewer.instance.SetOn();
    }

    public void BtnClicked_SwapColor()
    {
        Dbg.Log("Swap Color!");
        PurchasableDef def = _info.def as PurchasableDef;
        // ChangeColor writes the new index back into _colorIndex through the out parameter, so the
        // next purchase uses the color now shown.
        SharedUtils.ChangeColor(_spawnedItem, def, _colorIndex, out _colorIndex, true);
    }

    #endregion
    #region Spawning
    /// <summary>
    /// Destroys the spawned item.
    /// </summary>
    void DestroySpawnedItem()
    {
        // got to spawnedItemParent and destroy whatever its got
        if (spawnedItemParent.transform.childCount > 0)
        {
            // Removes every child of the parent, not only _spawnedItem, so models added by
            // GetModel do not pile up between spawns.
            for (int i = 0; i < spawnedItemParent.transform.childCount; i++)
            {
                Transform t = spawnedItemParent.transform.GetChild(i);
                UnityEngine.Object.Destroy(t.gameObject);
            }
        }

        if (_spawnedItem != null)
        {
            UnityEngine.Object.Destroy(_spawnedItem.gameObject);
        }

        _spawnedItem = null;
        // Clears the 2D icon as well, for items shown as a texture instead of a model.
        iconItem.mainTexture = null;
    }

    public void BtnClicked_NextItem() {}

    public void BtnClicked_PrevItem() {}

    public void UpdateWindowPropertiesFromShop(string inStoreDefID, PurchasedItemInfo inInfo, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID)
    {
        _info = inInfo;
        _storeDefID = inStoreDefID;

        SharedUtils.SetCurrencyIcon(inInfo, iconCurrency);
        // Runs on GCR.instance, so the spawn continues even if this component is disabled.
        // SpawnAccessory also calls SetData, which fills the labels.
        GCR.instance.StartCoroutine(SpawnAccessory());

        SetData();

        // Always shows the gem skin group for items opened from the shop.
        SharedUtils.SetActiveUI(groupGemSkin, true);
    }

    /// <summary>
    /// Spawns the model for this Def, in the UI, with the Color and Set if any.
    /// </summary>
    public void SpawnUIItem()
    {
        // Unlike UpdateWindowPropertiesFromShop, this coroutine runs on this component, so
        // disabling the popup stops the spawn.
        StartCoroutine(SpawnAccessory());
    }

    private IEnumerator SpawnAccessory()
    {
        // Buttons stay off during the load; Loading(false) at the end turns them back on.
        Loading(true);

        DestroySpawnedItem();
        // Object.Destroy takes effect at the end of the frame, so waiting keeps the old children
        // from being taken as the new model by GetChild(0).
        yield return new WaitForEndOfFrame();

        // This value is set to interactive if there's any socialInfo on the dataObject
        bool interactive = false;

        // Get the Item associated with the Store
        DenAccessoryDef denAccDef = _info.def as DenAccessoryDef;
        AvatarAccessoryDef avatarAccDef = _info.def as AvatarAccessoryDef;
        DenDef denDef = _info.def as DenDef;

        if (denAccDef != null)
        {
            DenAccessoryDataObject data = null;
            // A den accessory is interactive when the Data asset in its bundle lists at least one
            // socialInfo entry.
            string dataPath = denAccDef.fullBundleID + "/Data";
            yield return StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<DenAccessoryDataObject>(dataPath, (loadedAsset) =>
            {
                data = loadedAsset;
            }, null, QualityLevel.Default, false, false, false));

            if (data != null && data.socialInfo.Count > 0)
            {
                interactive = true;
            }

            _allowChangeColor = denAccDef.colorDefIDs.Count > 1;
        }
        else if (avatarAccDef != null)
        {
            _allowChangeColor = avatarAccDef.colorDefIDs.Count > 1;
        }
        else if (denDef != null)
        {
            // Den rooms are not spun with the mouse.
            if (_spinScript)
            {
                _spinScript.enabled = false;
            }

            _allowChangeColor = false;
        }

        // Each spawn starts from the first color, matching the model GetModel creates.
        _colorIndex = 0;

        // Spawn whatever accessory that def is (avatar or den)
        spawnedItemParent.transform.localRotation = SharedUtils.Identity;
        yield return StartCoroutine(SharedUtils.GetModel(spawnedItemParent, iconItem, _info, true, false, true, null));

        if (spawnedItemParent.transform.childCount > 0)
        {
            // Used for swapping the item color
            Transform t = spawnedItemParent.transform.GetChild(0);
            // Only the first child is kept for recoloring and hiding.
            _spawnedItem = t.gameObject;
        }

        // Destroy all Mesh Colliders on the model
        List<MeshCollider> colliders = spawnedItemParent.transform.GetAllChildMeshColliders();
        
        for (int ii = 0; ii < colliders.Count; ii++)
        {
            if (colliders[ii] != null)
            {
                Dbg.Log("Destroy MeshCollider on " + colliders[ii].gameObject.name);
                Destroy(colliders[ii]);
            }
        }

        // SetData runs after the model is in place, and the interactive marker is set only after
        // the bundle check above.
        yield return StartCoroutine(SetData());
        SharedUtils.SetActiveUI(groupIsInteractive, interactive);

        Loading(false);
    }

    private IEnumerator SetData()
    {
        var def = _info.def as PurchasableDef;
        // Fills name and price, hides the price tag for IAP items not yet unlocked, loads the set
        // icon when the accessory belongs to a set, then updates the status and owned count.
        labelItemName.text = LocalizationChartData.GetString(def.localizedNameID);
        labelItemPrice.text = SharedUtils.FormatNumber(def.storeCost);

        // Configure Cost String and ColorGlow
        bool isIAP = def.isIAP;
        if (isIAP == true)
        {
            // An IAP den room or avatar already unlocked is treated as a normal item, so its price
            // tag shows.
            if ((def is DenDef && UserInfo.Me.UnlockedDenRoomDefIds.Contains(def.defID)) ||
                (def is AvatarDef && UserInfo.Me.UnlockedAvatarDefIds.Contains(def.defID)))
            {
                isIAP = false;
            }
        }

        SharedUtils.SetActiveUI(groupPriceTag, !isIAP);
        StoreManager.UpdatePriceTagColor(def, spritePriceTag, labelItemPrice, gameObject);

        // if Avatar Def is part of a Set, spawn the Set Icon
        AvatarAccessoryDef avatarAccDef = _info.def as AvatarAccessoryDef;
        if (avatarAccDef != null && avatarAccDef.BelongsToSetDef != null)
        {
            ImageDef setImageDef = ImageDef.GetDefWithDefID(avatarAccDef.BelongsToSetDef.iconDefID, true);

            Texture2D myTex = null;
            // Waits for the set icon to load before assigning it; MakePixelPerfect sizes the
            // widget to the texture.
            yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<Texture2D>(setImageDef.bundleID,
                                                                                                              (loadedTex) =>
            {
                myTex = loadedTex;
            }, null, QualityLevel.Default, false, false, false));

            textureSet.mainTexture = myTex;
            textureSet.MakePixelPerfect();

            SharedUtils.SetActiveUI(groupIsSet, true);
        }
        else
        {
            SharedUtils.SetActiveUI(groupIsSet, false);
        }

        StoreManager.SetStoreStatus(def, status);
        SetupIsOwned();
    }
    #endregion 

    /// <summary>
    /// After a successful buy, play the purchase effects and log the purchase
    /// </summary>
    public void PurchaseSuccess()
    {
        // Plays the flying effect first, then logs the purchase and, when analytics exist, sends
        // an event with the item and level names.
        SharedUtils.PlaySound("1865");
        PlayPurchaseFX();

        // Analytics event to let us know when someone purchased an item
        PurchasableDef def = _info.def as PurchasableDef;
        Dbg.LogWarning("Purchased: " + def.defName);

        if (AnalyticsManager.instance != null)
        {
            var analyticsDef = AnalyticsDef.GetDefWithDefID("17466", true);
            AnalyticsManager.instance.AJEvent(analyticsDef, def.defName, LevelManager.instance.currentLevelDef.defName);
        }
    }

    /// <summary>
    /// While loading, buy, color swap and try-on are disabled together; the same flag turns them
    /// back on.
    /// </summary>
    void Loading(bool inLoading)
    {
        buttonBuy.isEnabled         = !inLoading;
        buttonSwapColor.isEnabled   = !inLoading;
        buttonTryOn.isEnabled       = !inLoading;
    }

    public void BtnClicked_isSocial()
    {
        // Shows a localized OK popup.
        WindowManager.QueuePopupOK(LocalizationChartData.GetString("17635"), LocalizationChartData.GetString("17636"), null, null);
    }

    public void BtnClicked_NextColor()
    {
        PurchasableDef def = _info.def as PurchasableDef;
        // Next color steps forward and previous color steps back through the same ChangeColor
        // call, with the direction given by the last argument.
        SharedUtils.ChangeColor(_spawnedItem, def, _colorIndex, out _colorIndex, true);
    }

    public void BtnClicked_PrevColor()
    {
        PurchasableDef def = _info.def as PurchasableDef;
        SharedUtils.ChangeColor(_spawnedItem, def, _colorIndex, out _colorIndex, false);
    }

    #region Buy Util

    /// <summary>
    /// Either the Den or the Avatar will receive this successful callback
    /// </summary>
    /// <param name="inMsg"></param>
    private void OnBuy(IMessage inMsg)
    {
        // The message must be a DictionaryMessage with a bool "success" and, on success, an int
        // "invId"; any other shape throws on the casts.
        DictionaryMessage _message = (DictionaryMessage)inMsg;
        bool success = (bool)_message["success"];

        if (success)
        {
            PurchasableDef def = _info.def as PurchasableDef;
            int InvId = (int)_message["invId"];
        
            // Add to inventory, save to user file
            var item = UserInfo.Me.AddItemToInventory(def, _colorIndex, InvId);

            // if its an accessory, let's wear it now...
            if (def is AvatarAccessoryDef && Avatar_Local.instance)
            {
                AvatarAccessoryInfo accessoryInfo = item as AvatarAccessoryInfo;
                AvatarAccessoryDef accessoryDef = accessoryInfo.def as AvatarAccessoryDef;

                // remove this accessory off the player
                int prevInvId = -1;
                // Only one accessory fits an attach point, so the one already there is sent for
                // removal. A prevInvId of -1 means the slot was empty and nothing is removed.
                var attachedAccessory = Avatar_Local.instance.Mesh.GetAttachedAccessoryOnAttachPoint(accessoryDef.attachPoint);
                if (attachedAccessory != null)
                {
                    prevInvId = attachedAccessory.info.invId;
                }

                List<int> addIds = new List<int> { accessoryInfo.invId };
                List<int> removeIds = new List<int>();
                if (prevInvId != -1)
                {
                    removeIds.Add(prevInvId);
                }

                // Puts the new accessory on the local avatar in the same request that takes the
                // old one off.
                ClothingXtHandler.RequestUseItems(addIds, removeIds);
            }

            PurchaseSuccess();
        }
        else
        {
            // Did not buy item, alert the player that they might have already purchased this.
            string title = LocalizationChartData.GetString("17396");
            string text = LocalizationChartData.GetString("2572");
            WindowManager.QueuePopupOK(title, text, null, null);
        }           
    }

    /// <summary>
    /// Toggles whether the processing screen appears or not
    /// </summary>
    /// <param name="inProcessing">If set to <c>true</c> in processing.</param>
    private void Processing(bool inProcessing)
    {
        // The model and the processing group are always in opposite states.
        SharedUtils.SetActive(_spawnedItem, !inProcessing);
        SharedUtils.SetActiveUI(groupProcessing, inProcessing);
    }

    #endregion

    #region After Purchase; TweenIn HUD Stuff; Close

    void DisableButtons()
    {
        buttonBuy.isEnabled = false;
        ToggleBoxColliders(false);
    }

    void EnableButtons()
    {
        buttonBuy.isEnabled = true;
        ToggleBoxColliders(true);
    }

    /// <summary>
    /// Re-enables the buy button if we buy an item multiple times, and then closes this window.
    /// </summary>
    public void EnableBuyButtonAndClose()
    {
        // Outside the shop, the HUD plays the inventory animation that fits the item type; inside
        // the shop no animation plays.
        if (UI_Shop.instance == null)
        {
            if (_info.def is AvatarAccessoryDef)
            {
                UI_HUD.instance.PlayInventoryAddedClothing();
            }
            else if (_info.def is DenAccessoryDef || _info.def is DenDef)
            {
                UI_HUD.instance.PlayInventoryAddedDenItem();
            }
        }

        EnableButtons();
        // Invoke looks up methods by name, so renaming Close breaks this delayed close.
        Invoke("Close", 0.6f);
    }

    void Close()
    {
        // Hides the trail effect turned on by TweenInHUDAfterPurchaseSpin before the window
        // closes.
        SharedUtils.SetActiveUI(purchase.groupTrailFX, false);
        WindowManager.CloseWindow("UI_Popup_StoreItem", true);
    }

    void ToggleBoxColliders(bool inValue)
    {
        // Null array slots are skipped.
        if (disableCollidersAfterPurchase != null)
        {
            for (int i = 0; i < disableCollidersAfterPurchase.Length; i++)
            {
                if (disableCollidersAfterPurchase[i] != null)
                {
                    disableCollidersAfterPurchase[i].enabled = inValue;
                }
            }
        }
    }

    #endregion

    #region Purchase UI FX

    /// <summary>
    /// Sends the purchased item towards its HUD inventory button (or the center inside the shop) and blocks further buys
    /// </summary>
    void PlayPurchaseFX()
    {
        // Outside the shop the item flies to the bottom left for avatar accessories and to the
        // bottom right for den items, using tweenPurchaseDuration. Other types keep the previous
        // target. Inside the shop it tweens to the center in 0.3 seconds.
        if (UI_Shop.instance == null)
        {
            if (_info.def is AvatarAccessoryDef)
            {
                purchase.tweenPurchaseTransform.to = purchase.transformBottomLeft;
            }
            else if (_info.def is DenAccessoryDef || _info.def is DenDef)
            {
                purchase.tweenPurchaseTransform.to = purchase.transformBottonRight;
            }

            purchase.tweenPurchaseTransform.duration = purchase.tweenPurchaseDuration;
        }
        else
        {
            purchase.tweenPurchaseTransform.to = purchase.transformCenter;
            purchase.tweenPurchaseTransform.duration = 0.3f;
        }

        // Hides the input blocker that ResetPurchaseTweens turned on.
        SharedUtils.SetActiveUI(inputBlocker, false);
        UIUtils.PlayTweenGroup(gameObject, 22, true, true, -1f, false, -1f, -1f);

        // Turned off before on so the purchased group is activated again even if it was already
        // showing.
        SharedUtils.SetActiveUI(groupPurchased, false);
        SharedUtils.SetActiveUI(groupPurchased, true);

        // Closes the currency popup; _currencyWindowOpened stays true, so MUpdate does not reopen
        // it.
        WindowManager.CloseWindow("UI_Popup_Currency", true);
        DisableButtons();
    }

    void ResetPurchaseTweens()
    {
        // Restores the values PlayPurchaseFX and the tweens change, so each opening starts from
        // the same state.
        purchase.tweenPurchaseDuration = 0.3f;
        purchase.bgScale.localScale = SharedUtils.One;
        purchase.tweenPurchaseTransform.transform.localPosition = SharedUtils.Zero;
        purchase.tweenPurchaseTransform.transform.localScale = SharedUtils.One;
        purchase.spriteScrim.color = SharedUtils.SetColor(0, 0, 0, 136);
        // Rewinds the tween and disables it so it does not play until PlayPurchaseFX starts the
        // tween group.
        purchase.tweenPurchaseTransform.ResetToBeginning();
        purchase.tweenPurchaseTransform.enabled = false;

        SharedUtils.SetActiveUI(inputBlocker, true);
    } 

    /// <summary>
    /// Closes or tweens in the HUD depending on the window that called this
    /// </summary>
    public void TweenInHUDAfterPurchaseSpin()
    {
        // In the shop the popup just closes 0.6 seconds later.
        if (UI_Shop.instance != null)
        {
            EnableButtons();
            Invoke("Close", 0.6f);

            return;
        }

        UI_HUD.instance.TweenIn();
        SharedUtils.SetActiveUI(purchase.groupTrailFX, true);
        EnableButtons();
        // Outside the shop the HUD returns with the trail effect. After 0.5 seconds
        // EnableBuyButtonAndClose plays the inventory animation and closes 0.6 seconds after that,
        // so about 1.1 seconds in all.
        Invoke("EnableBuyButtonAndClose", 0.5f);
    }

    #endregion

    #region Accessory Popup Messages

    public void BtnClicked_IsSet()
    {
        // SetData turns on the set marker only for avatar accessories that belong to a set, so def
        // and BelongsToSetDef are expected to be present here.
        if (_info == null) { return; }

        var def = _info.def as AvatarAccessoryDef;
        string setName = LocalizationChartData.GetString(def.BelongsToSetDef.localizedNameID);
        string page2Title = LocalizationChartData.Format("22023", setName);
        string page2Text = LocalizationChartData.GetString("22026");
        WindowManager.QueuePopupOK(page2Title, page2Text, null, null);
    }

    public void BtnClicked_IsInteractiveDenItem()
    {
        WindowManager.QueuePopupOK(LocalizationChartData.GetString("22024"), LocalizationChartData.GetString("22027"), null, null);
    }

	public void BtnClicked_OwnedItem()
	{
        // Inserts the count from SetupIsOwned into the localized message.
        WindowManager.QueuePopupOK(string.Format (LocalizationChartData.GetString ("28912"), _numOwned.ToString ()), string.Empty, null, null);
	}

    #endregion
}
