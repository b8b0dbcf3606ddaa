/*
 * Drives one tile in an item grid. Create spawns the tile from the WindowManager prefab and
 * parents it, and Setup fills in the name, the owned count and the mode styling. Setup also starts
 * checks for interactive den items and set accessories. MUpdate watches whether the background
 * sprite is visible. It starts Show, which loads the 3D model under a fresh attach point, when the
 * tile becomes visible, and calls Hide, which destroys that model, when it does not. In shop mode,
 * the price tag colour is refreshed on every OnCurrencyUpdate message while the tile is enabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

[ManagedBehaviourManager("WindowManager")]
public class UI_InventoryItem : ManagedBehaviour
{
	[Header("Common")]
	public UITexture iconItem;
	public UILabel labelItemName;
	public UIWidget background;
	public Transform modelParent;
	public GameObject groupLoading;
	public Transform scaleTransform;
	public UISprite spriteBG;
	public UISprite spriteNameBG;
	
	public GameObject groupCantTrade;
	public GameObject groupCantRecycle;
	public GameObject groupNewInventoryItem;
	
	[Header("Shop")]
	public UILabel labelItemPrice;
	public UISprite spritePriceTagBG;
	public GameObject groupPriceTag;
	public UISprite spriteCurrency;
	public UI_Btn_Master.ObjectStoreStatus status;
	
	[Header("Den Items Only")]
	public GameObject groupIsInteractive;
	
	[Header("Accessories Only")]
	public GameObject groupIsPartOfSet;
	public UITexture textureIsPartOfset;
	
	[Header("Already Owned")]
	public GameObject groupOwned;
	public UILabel labelQuantityOwned;
	/// <summary>
	/// Counted by RefreshIsOwned and shown by BtnClicked_OwnedItem.
	/// </summary>
	int _numOwned = 0;
	
	bool _loading = false;
	public bool loading
	{
		get { return _loading; }
	}
	
	[Serializable]
	public enum Mode
	{
		Inventory,
		Shop,
		Trade,
		Gift
	}
	
	Mode _mode;
	public Mode mode 
	{
		get { return _mode; }
		// Calls all three styling methods every time. The modes that are not chosen run their
		// false branch, and only SetShopMode does anything there, hiding the price tag and
		// resetting the background. So Gift mode gets the same background as the non-shop modes.
		// With Shop mode, only the shop tint is applied.
		set 
		{ 
			_mode = value;
			SetInventoryMode(value == Mode.Inventory);
			SetShopMode(value == Mode.Shop);
			SetTradeMode(value == Mode.Trade);
		}
	}
	
	public PurchasableDef def { get; private set; }
	public string color1DefID { get; private set; }
	public string color2DefID { get; private set; }
	public string color3DefID { get; private set; }
	public string color4DefID { get; private set; }
	
	/// <summary>
	/// Reads def, so it is only valid after Setup has assigned def.
	/// </summary>
	bool isIAP { get { return def.isIAP; } }
	
	bool _isVisible;
	/// <summary>
	/// Set only when a model load finishes while the tile is visible. Hide clears it, so every time
	/// the tile becomes visible again the model is loaded afresh.
	/// </summary>
	bool _3dObjectSpawned;
	GameObject _attachGameObject;
	
	
	public override void OnEnable()
	{
		base.OnEnable();
		MessageDispatcher.AddListener("OnCurrencyUpdate", OnCurrencyUpdate);
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		MessageDispatcher.RemoveListener("OnCurrencyUpdate", OnCurrencyUpdate);
		// A coroutine run on this object stops when it is disabled, so its load is no longer running.
		_loading = false;
	}
	
	public static UI_InventoryItem Create(PurchasableDef inDef, Mode inMode, 
		string inColor1DefID, string inColor2DefID, string inColor3DefID, 
		string inColor4DefID, Transform inParent, float inScale, 
		List<string> userItemIDs = null, bool isCurrent = false, bool isNewInventoryItem = false)
	{
		GameObject invItemObj = SharedUtils.Instance(WindowManager.instance.inventoryItemPrefab) as GameObject;
		UI_InventoryItem invItem = invItemObj.GetComponent<UI_InventoryItem>();
		
		// Parenting happens before Setup, because Setup renames transform.parent.
		SharedUtils.SetParentUI(invItem.transform, inParent);
		
		invItem.Setup(inDef, inMode, inColor1DefID, inColor2DefID, inColor3DefID, inColor4DefID, inScale, isCurrent, isNewInventoryItem, userItemIDs);
			
		return invItem;
	}
	
	
	void Setup(PurchasableDef inDef, Mode inMode, 
		string inColor1DefID, string inColor2DefID, string inColor3DefID, 
		string inColor4DefID, float inScale, 
		bool isCurrent = false, bool isNewInventory = false,
		List<string> userItemIDs = null)
	{
		def = inDef;
		color1DefID = inColor1DefID;
		color2DefID = inColor2DefID;
		color3DefID = inColor3DefID;
		color4DefID = inColor4DefID;

		// def has to be assigned first, because RefreshIsOwned counts nothing while def is null.
		RefreshIsOwned(userItemIDs);

		string itemName = LocalizationChartData.GetString(def.localizedNameID);
		
		labelItemName.text = itemName;
		
		transform.parent.name = itemName;
		gameObject.name = itemName;
		
		// Is it an interactive den item?
		if (inDef is DenAccessoryDef)
		{
			// Runs on GCR, so the bundle load continues even if this tile is disabled.
			GCR.instance.StartCoroutine(CheckIfInteractive((DenAccessoryDef)def));
		}
		
		// Assigned after def because SetShopMode reads the def's price and currency.
		mode = inMode;
		
		scaleTransform.localScale = new Vector3(inScale, inScale, inScale);
		
		SetCurrent(isCurrent);
		
		SharedUtils.SetActiveUI(groupNewInventoryItem, isNewInventory);
		
		UI_Window_Trade tradeWindow = WindowManager.GetWindow("UI_Window_Trade") as UI_Window_Trade;
		UI_Window_RecycleItem recycleWindow = WindowManager.GetWindow("UI_Window_RecycleItem") as UI_Window_RecycleItem;
		
		// The not-tradeable marker appears only while a trade window is open, and only for items
		// that are not tradeable or are IAP. The recycle marker follows the same pattern, keyed to
		// the recycle window.
		SharedUtils.SetActiveUI(groupCantTrade, (!def.canTrade || def.isIAP) && tradeWindow != null);
		SharedUtils.SetActiveUI(groupCantRecycle, !def.canRecycle && recycleWindow != null);
		
		if (def is AvatarAccessoryDef)
		{
			GCR.instance.StartCoroutine(CheckIfSet((AvatarAccessoryDef)def));
		}
	}
	
	
	IEnumerator CheckIfInteractive(DenAccessoryDef inDef)
	{
		DenAccessoryDataObject data = null;
			
		string dataPath = "DenAccessories/"+inDef.bundleID+"/Data";
		
		yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<DenAccessoryDataObject>(dataPath, 
			delegate(DenAccessoryDataObject loadedAsset)
			{
				data = loadedAsset;
			}));
			
			
		if (data != null)
		{
			// A den item counts as interactive when its bundled data lists at least one socialInfo
			// entry. Data that fails to load leaves the marker untouched.
			bool interactive = data.socialInfo.Count > 0;
			
			SharedUtils.SetActiveUI(groupIsInteractive, interactive);
		}
		
	}
	
	IEnumerator CheckIfSet(AvatarAccessoryDef inDef)
	{
		if (inDef.BelongsToSetDef != null)
		{
			ImageDef setImageDef = ImageChartData.GetDefWithDefID(inDef.BelongsToSetDef.iconDefID, true);
			Texture2D myTex = null;
			
			if (setImageDef != null)
			{
				// If the set has no image def, myTex stays null. The marker group is still shown,
				// with an empty texture.
				yield return StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<Texture2D>(setImageDef.bundleID,
					delegate (Texture2D loadedTex)
					{
						myTex = loadedTex;
					}));
			}
			
			textureIsPartOfset.mainTexture = myTex;
			
			textureIsPartOfset.MakePixelPerfect();
			
			SharedUtils.SetActiveUI(groupIsPartOfSet, true);
		}
		else
		{
			SharedUtils.SetActiveUI(groupIsPartOfSet, false);
		}
	}
	
	
	/// <summary>
	/// The attach point is created only if none exists, and it takes modelParent's layer so the
	/// model renders on the same camera.
	/// </summary>
	void SpawnAttachPoint()
	{
		if (_attachGameObject == null)
		{
			_attachGameObject = new GameObject("Attachment");
			_attachGameObject.transform.parent = modelParent;
			_attachGameObject.transform.localPosition = SharedUtils.Zero;
			_attachGameObject.transform.localRotation = SharedUtils.Identity;
			_attachGameObject.transform.localScale = SharedUtils.One;
			SharedUtils.SetLayerRecursively(_attachGameObject, modelParent.gameObject.layer);
		}
	}
	
	IEnumerator Show()
	{
		// A load still running keeps its model if the tile is visible when it ends, so a second
		// load into the same attach point is not started.
		if (_loading)
			yield break;
		SpawnAttachPoint();
		
		if (!_3dObjectSpawned)
		{
			Loading(true);
			
			// Waits for the tile and the model parent to be active in the hierarchy before
			// loading, so the load does not start under an inactive parent.
			while (!gameObject.activeInHierarchy || !modelParent.gameObject.activeInHierarchy)
			{
				yield return null;
			}
			
			
			yield return GCR.instance.StartCoroutine(SharedUtils.GetModel (_attachGameObject, iconItem, def, 
				color1DefID, color2DefID, color3DefID, color4DefID));
				
			// we just want to show the mesh, but we don't want to have it have a collider
			if (modelParent != null)
			{
				List<MeshCollider> colliders = modelParent.GetAllChildMeshColliders();
				
				for (int ii=0;ii<colliders.Count;++ii)
				{
					if (colliders[ii] != null)
					{
						Dbg.Log("Destroy MeshCollider on "+colliders[ii].gameObject.name);
						Destroy(colliders[ii]);
					}
				}
			}
			// MUpdate has already updated _isVisible by the time the load ends. A tile scrolled
			// out of view during the load throws away the model it just received. Hide could not
			// remove it, because _3dObjectSpawned was still false.
			if (!_isVisible)
			{
				Destroy(_attachGameObject);
			}
			else
			{
				_3dObjectSpawned = true;
			}
			
			Loading(false);
		}
		
		SharedUtils.SetActive(_attachGameObject, true);
	}
	
	void Hide()
	{
		if (_3dObjectSpawned)
		{
			Destroy(_attachGameObject);
			_3dObjectSpawned = false;
		}
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		
		// The background sprite's visibility decides when the tile counts as visible. Only changes
		// to it trigger Show or Hide.
		bool isCurrentlyVisible = spriteBG.isVisible;
		if (_isVisible != isCurrentlyVisible)
		{
			if (isCurrentlyVisible)
			{
				// Show runs synchronously up to its first yield. _isVisible is set on the next
				// line before the load can end, so the post-load check sees the current value.
				StartCoroutine(Show());
			}
			else
			{
				Hide();
			}
			_isVisible = isCurrentlyVisible;
		}
	}
	
	
	void Loading(bool inLoading)
	{
		_loading = inLoading;
		SharedUtils.SetActiveUI(groupLoading, inLoading);
	}

	
	void SetInventoryMode(bool inInvMode)
	{
		if (inInvMode)
		{
			spriteBG.color = SharedUtils.SetColor(255f, 237f, 204f);
		}
	}
	
	
	void SetShopMode(bool inShopMode)
	{
		if (inShopMode)
		{
			// The price tag is shown only for non-IAP items.
			StoreManager.SetStoreStatus(def, status);

			SharedUtils.SetActiveUI(groupPriceTag, !isIAP);
			
			SharedUtils.SetCurrencyIcon(def.storeCurrencyType, spriteCurrency);
			labelItemPrice.text = SharedUtils.FormatNumber(def.storeCost);
			StoreManager.UpdatePriceTagColor(def, spritePriceTagBG, labelItemPrice, gameObject);
			
			spriteBG.color = SharedUtils.SetColor(225f, 255f, 191f);
		}
		else
		{
			SharedUtils.SetActiveUI(groupPriceTag, false);
			labelItemPrice.text = string.Empty;
			spriteBG.color = SharedUtils.SetColor(255f, 237f, 204f);
		}
	}
	
	void SetTradeMode(bool inTradeMode)
	{
		if (inTradeMode)
		{
			spriteBG.color = SharedUtils.SetColor(255f, 237f, 204f);
		}
	}
	
	void OnCurrencyUpdate(IMessage inMsg)
	{
		StoreManager.UpdatePriceTagColor(def, spritePriceTagBG, labelItemPrice, gameObject);
	}
	
	public void SetCurrent(bool inValue)
	{
		if(inValue == true)
		{
			//hire yellow
			spriteNameBG.color = SharedUtils.SetColor(255f, 222f, 32f);
			
		}
		else
		{
			spriteNameBG.color = SharedUtils.SetColor(255f, 237f, 204f);
		}
	}
	
	public void BtnClicked_OwnedItem()
	{
		WindowManager.QueuePopupOK(string.Format(LocalizationChartData.GetString("28912"),
			_numOwned.ToString()), string.Empty);
	}

	public void RefreshIsOwned(List<string> userItemIDs)
	{
		_numOwned = 0;
		
		if (def != null && userItemIDs != null)
		{
			// Counts every occurrence of the def's id. For example, the list ["a","b","a"] with
			// defID "a" gives 2.
			for (int ii=0;ii<userItemIDs.Count ;++ii)
			{
				if (userItemIDs[ii] == def.defID)
					_numOwned++;
			}
		}
		// if the user has none, hide the groupOwned
		if (_numOwned == 0)
		{
			SharedUtils.SetActiveUI(groupOwned, false);
		}
		else
		{
			
			SharedUtils.SetActiveUI(groupOwned, true);
			labelQuantityOwned.text = _numOwned.ToString();
			
			// With at least one owned, the name label is narrowed and moved to make room for the
			// quantity badge.
			labelItemName.width = 369;
			labelItemName.transform.localPosition = new Vector3(24.8f, -138.0f, 0f);
		}
	}
}
