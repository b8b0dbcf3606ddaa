/*
 * Shows a store window listing purchasable items for one store chart def. Setup takes the item
 * infos and store def ID, sets the title and configures the sort list for avatar or den accessory
 * stores. It then spawns one UI_ShopItem per info under the grid, each given the IDs the player
 * already owns. While open it listens for currency and inventory messages to refresh the balances
 * and owned state. Closing removes those listeners and re-enables the player camera, and disabling
 * destroys the spawned items.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_Shop : FENSANOR.NGUI.UIWindow
{
	public UILabel labelStoreName;
	public UILabel labelGems;
	public UILabel labelSapphires;
	
	public UI_ShopItem shopItemPrefab;
	
	public UIGrid gridShop;
	
	public UIScrollView scrollView;
	
	private List<PurchasedItemInfo> _infos = new List<PurchasedItemInfo>();
	private Camera m_mainCamera;
    private string _storeDefID;
	private List<UI_ShopItem> _shopItems = new List<UI_ShopItem>();

	public GameObject groupLoading;
	
	public UI_SortList sortList;

	/// <summary>
	/// Set in MAwake to the most recently awakened shop; nothing here clears it.
	/// </summary>
	public static UI_Shop instance = null;

	public override void MAwake()
	{
		base.MAwake();
		instance = this;
	}

    private void ShowStore()
    {
		SpawnShopItems();
    }
	
	/// <summary>
	/// Public entry point; the infos are stored before the private overload runs, because it passes
	/// them to the sort list and spawns items from them.
	/// </summary>
	public void Setup( List<PurchasedItemInfo> inInfos, string inStoreChartDefID )
	{
		_infos = inInfos;
		Setup(inStoreChartDefID);
	}

    private void Setup(string inStoreChartDefID)
    {
		_storeDefID = inStoreChartDefID;

		// The result is used without a null check, so the ID must name an existing store def.
		StoreDef def = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(inStoreChartDefID, true);
		string storeName = LocalizationChartData.GetString(def.localizedNameID);
		labelStoreName.text = storeName;

		StoreManager.EStoreType storeType = SingletonManagerBase<StoreManager>.instance.GetStoreType(_storeDefID);
		// Store types other than these two leave the sort list untouched.
		if(storeType == StoreManager.EStoreType.AVATARACCESSORY) //needed stuff for avatar items
		{
			sortList.Setup (UI_SortList.ESortType.AVATAR_ACCESSORIES, false, _infos);
		}
		else if(storeType == StoreManager.EStoreType.DENACCESSORY) //needed stuff for den items
		{
			sortList.Setup (UI_SortList.ESortType.DEN_ACCESSORIES, false, _infos);
		}
		
		ShowStore();
	}
	
	private void SpawnShopItems()
	{
		// Owned IDs are gathered once and shared by every item's Setup.
		List<string> inventoryIDs = GetUserItemIDs();

		// A new list replaces the old references; the old item objects themselves are destroyed
		// only in MOnDisable.
		_shopItems = new List<UI_ShopItem>();

		scrollView.ResetPosition();

		for(int i = 0 ; i < _infos.Count ; ++i)
		{
			PurchasedItemInfo info = _infos[i];
			
			UI_ShopItem shopItem = Instantiate(shopItemPrefab) as UI_ShopItem;
			shopItem.transform.parent = gridShop.transform;
			shopItem.transform.localPosition = SharedUtils.Zero;
			shopItem.transform.localScale = SharedUtils.One;
			shopItem.transform.localRotation = SharedUtils.Identity;
			
			// i is the item's position in _infos.
			shopItem.Setup(_storeDefID, info, i, inventoryIDs);
			
			_shopItems.Add(shopItem);
		}
		
		// Reset before and after spawning, then the grid is repositioned to lay out the new
		// children.
		scrollView.ResetPosition();
		gridShop.Reposition();
	}
	
	/// <summary>
	/// Collects the def IDs of owned avatar and den accessories into one list; entries with a null
	/// def are skipped and duplicates are kept.
	/// </summary>
	private List<string> GetUserItemIDs()
	{
		List<AvatarAccessoryInfo> avatarItems = UserInfo.Me.User.avatarAccessories;
		List<DenAccessoryInfo> denItems = UserInfo.Me.User.denAccessories;
		
		List<string> returned = new List<string>();
		
		for(int i = 0 ; i < avatarItems.Count ; ++i)
		{
           if(avatarItems[i].def != null){
			returned.Add(avatarItems[i].def.defID);
		   }
        }
		
		for(int i = 0 ; i < denItems.Count ; ++i)
		{
           if(denItems[i].def != null){
			returned.Add(denItems[i].def.defID);
		   }
        }

		return returned;
	}
	
	public override void MOnDisable()
	{
		base.MOnDisable();
		
		// Destroy is deferred to the end of the frame, so the children stay in place while this
		// loop indexes them by position.
		for(int i = 0 ; i < gridShop.transform.childCount ; ++i)
		{
			Transform child = gridShop.transform.GetChild(i);
			Destroy(child.gameObject);
		}
	}

	protected override void OnOpen()
	{
		base.OnOpen();
        // The player camera is off while the shop is open and is switched back on in OnClose.
        PlayerCamera.instance.cachedCamera.enabled = false;
		UpdateCurrency();
		
		if( UI_HUD.instance != null )
		{
			UI_HUD.instance.TweenIn();
		}
		
		// Listeners are added here and removed in OnClose, so each open needs a matching close to
		// avoid duplicate handlers.
		MessageDispatcher.AddListener("OnCurrencyUpdate", OnCurrencyUpdate);
		MessageDispatcher.AddListener("OnInventoryUpdate", OnInventoryUpdate);
		UI_SortList.FilterItems += OnFilterItems;
	}

	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();
		if(UI_HUD.instance != null)
		{
			UI_HUD.instance.Loading(false);
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
        PlayerCamera.instance.cachedCamera.enabled = true;
		UpdateCurrency();
		
		if( UI_HUD.instance != null )
		{
			UI_HUD.instance.TweenIn();
		}
		
		MessageDispatcher.RemoveListener("OnCurrencyUpdate", OnCurrencyUpdate);
		MessageDispatcher.RemoveListener("OnInventoryUpdate", OnInventoryUpdate);
		UI_SortList.FilterItems -= OnFilterItems;

		SharedUtils.ClearAssets(false);
	}

	/// <summary>
	/// Filtering resets the scroll view so the filtered list starts from its reset position.
	/// </summary>
	private void OnFilterItems()
	{
		scrollView.ResetPosition();
	}
	
	private void Loading(bool InValue)
	{
		SharedUtils.SetActiveUI( groupLoading, InValue);
	}
	
	public void UpdateCurrency()
	{
		labelGems.text = SharedUtils.FormatNumber(UserInfo.Me.Gems);
		labelSapphires.text = SharedUtils.FormatNumber(UserInfo.Me.Sapphires);
	}

	private void OnCurrencyUpdate(IMessage inMsg)
	{
		UpdateCurrency();
	}
	
	/// <summary>
	/// Recomputes owned IDs and lets each spawned item refresh its owned state.
	/// </summary>
	private void OnInventoryUpdate(IMessage inMessage)
	{
		List<string> inventoryIds = GetUserItemIDs();

		for(int i = 0 ; i < _shopItems.Count ; ++i)
		{
			_shopItems[i].InvItem.RefreshIsOwned(inventoryIds);
		}
	}
}
