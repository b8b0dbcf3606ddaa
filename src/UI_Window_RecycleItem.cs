/*
 * Lists the player's owned avatars, avatar accessories, dens or den accessories as buttons in a
 * scrolling grid, and lets the player pick items to recycle. Setup chooses the item type. It
 * subscribes OnRecycle to that type's network message, picks single or batch mode and spawns the
 * buttons. Single mode previews one item on a confirm panel. Batch mode (accessory types only)
 * collects a selection and sends it in grouped requests. The shared _itemsToRecycle list connects
 * the parts: selection or confirmation fills it, the recycle request reads it, and OnRecycle
 * drains it through RemoveFromInventory before rebuilding the grid from the updated UserInfo.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The static instance is only set between MOnEnable and MOnDisable, so callers must null-check it.
/// </summary>
public class UI_Window_RecycleItem : FENSANOR.NGUI.UIWindow
{
	/// <summary>
	/// Decides which inventory list SpawnItems reads, which network message Setup listens for and
	/// which inventory label is shown; Setup and UpdateInventoryCount have no branch for NONE, so
	/// NONE adds no listener, leaves the label unchanged and falls into single mode.
	/// </summary>
	public enum ERecycleType
	{
		NONE,
		DEN,
		DEN_ACC,
		AVATAR,
		AVATAR_ACC
	}

	/// <summary>
	/// Setup picks BATCH for AVATAR_ACC and DEN_ACC and SINGLE for AVATAR and DEN; MUpdate shows
	/// the matching UI group every frame.
	/// </summary>
	public enum RecycleMode
	{
		SINGLE,
		BATCH
	}

	public RecycleMode mode;

	/// <summary>
	/// Subscribers receive the inventory id of each item that RemoveFromInventory takes out after
	/// the server confirms a recycle, and only when that method's guard for the item type passes.
	/// </summary>
	public static Action<int> RecycleAvatar;
	public static Action<int> RecycleDen;
	public static Action<int> RecycleDenAccessories;
	public static Action<int> RecycleAvatarAccessories;

	/// <summary>
	/// Pairs a grid button with the inventory id that GetInvID resolved for it, which is -1 when
	/// the item was not found in the user's inventory.
	/// </summary>
	public class RecItem
	{
		public UI_Btn_RecycleItem button;
		public int invID;
	}

	/// <summary>
	/// Counts calls to IncreaseRecycleItemsCycled between asset clears.
	/// </summary>
	private int _recycleItemsCycled;
	/// <summary>
	/// Set when a recycle request is sent and cleared once RemoveFromInventory empties the pending
	/// list; MUpdate drives the processing overlay from it every frame.
	/// </summary>
	private bool _recycling = false;
	/// <summary>
	/// Pending items, in selection order; in single mode it holds only the one confirmed item, and
	/// OnRecycle drains it from the front.
	/// </summary>
	private List<RecItem> _itemsToRecycle = new List<RecItem>();
	private static UI_Window_RecycleItem _instance;
	/// <summary>
	/// Starts true and is only ever set to false, so only the first LoadSavedScrollValue call on
	/// this component skips restoring the scroll position.
	/// </summary>
	private bool _windowOpening = true;


	public static UI_Window_RecycleItem instance
	{
		get { return _instance; }
	}

	public ERecycleType RecycleType
	{
		get { return _recycleType; }
	}

	public UIGrid grid;
	public UIScrollView scrollView;
	/// <summary>
	/// Horizontal scrollbar value taken when an item is clicked, then reapplied one second after
	/// the grid is rebuilt so the list does not jump back to the start.
	/// </summary>
	private float _savedScrollViewValue = 0;
	public UI_Btn_RecycleItem recycleItemPrefab;

	public GameObject recycleConfirm;
	public GameObject groupProcessing;
	public UITexture spriteIconConfirm;
	/// <summary>
	/// Composite format loaded in MOnEnable; FormatText fills it with three arguments: the item
	/// name, the formatted cost and one more localized string.
	/// </summary>
	private string _recycleStringFormat;
	public UITexture texureConfirm;
	public UILabel labelConfirm;
	public Transform confirmObjectParent;
	public Transform confirmObjectParentAvatar;
	public GameObject groupConfirmLoading;
	/// <summary>
	/// Collected once in Awake; ConfirmLoading toggles them together while the preview is still
	/// spawning.
	/// </summary>
	private UIButton[] _confirmButtons;
	private ERecycleType _recycleType;
	/// <summary>
	/// Button last clicked in single mode, consumed by BtnClicked_Confirm_Yes.
	/// </summary>
	private UI_Btn_RecycleItem _itemToRecycle;
	public UI_SpinWithMouse spinScript;
	public GameObject groupLoading;

	public UILabel labelCurrentInventory;

	public UI_SortList sortList;
	public GameObject groupSortMenu;

	[Header( "Batch Recycling" )]
	public GameObject groupBatchRecycleButton;
	public GameObject groupBatchModeON;
	public GameObject groupBatchModeOFF;
	public UILabel labelBatchCount;
	public UILabel labelTotalRecycleAmount;
	public UIButton buttonBatchRecycle;
	public UIButton buttonDeselectAll;
	/// <summary>
	/// Running sum of the recycleCost of the selected items, kept in step with _itemsToRecycle by
	/// ModifyRecycleList and reset to 0 by mode changes and deselect-all.
	/// </summary>
	private int _totalRecycleAmount = 0;

	[Header( "Batch Recycling Confirm" )]
	public GameObject groupBatchRecycleConfirm;
	public UI_BatchRecycleItem batchConfirmItem;
	public UIGrid gridBatchConfirm;
	public UIScrollView scrollBatchConfirm;
	public UILabel labelBatchConfirmMessage;

	public GameObject groupCloseWarning;

	public override void Awake()
	{
		base.Awake();

		// Passing true includes inactive children, so the buttons are found even while the confirm
		// panel is hidden.
		_confirmButtons = recycleConfirm.GetComponentsInChildren<UIButton>(true);
	}

	/// <summary>
	/// The counter must exceed 25 before a clear, so assets are cleared on every 26th call: calls 1
	/// to 25 only count up, and call 26 resets to 0 and clears.
	/// </summary>
	public void IncreaseRecycleItemsCycled()
	{
		_recycleItemsCycled++;

		if ( _recycleItemsCycled > 25 )
		{
			_recycleItemsCycled = 0;
			SharedUtils.ClearAssets( true );
		}
	}

	public override void MOnEnable()
	{
		base.MOnEnable();

		_instance = this;
		// Resetting here means a reopened window does not restore a scroll position saved in an
		// earlier session.
		_savedScrollViewValue = 0;
		_recycleStringFormat = LocalizationChartData.GetString( "2695" );
	}

	protected override void OnOpen()
	{
		base.OnOpen();

		// Other UI is closed or hidden while this window is open, and OnClose restores it; the
		// FilterItems subscription is likewise paired with the unsubscribe in OnClose.
		WindowManager.CloseWindow("UI_Popup_StoreItem", true);

		if( UI_Window_AvatarSwitch.instance != null && UI_Window_AvatarSwitch.instance.IsOpen )
		{
			SharedUtils.SetActiveUI(UI_Window_AvatarSwitch.instance.groupHide,false);
		}

		if (UI_AvatarCustomizer.instance != null)
		{
			SharedUtils.SetActiveUI(UI_AvatarCustomizer.instance.groupOnOff, false);
		}

		UI_SortList.FilterItems += OnFilterItems;
	}

	protected override void OnClose()
	{
		base.OnClose();

		if( UI_Window_AvatarSwitch.instance != null && UI_Window_AvatarSwitch.instance.IsOpen )
		{
			SharedUtils.SetActiveUI(UI_Window_AvatarSwitch.instance.groupHide,true);
			UI_Window_AvatarSwitch.instance.RefreshNGUI();
		}

		if (UI_AvatarCustomizer.instance != null)
		{
			SharedUtils.SetActiveUI(UI_AvatarCustomizer.instance.groupOnOff, true);
		}

		UI_SortList.FilterItems -= OnFilterItems;
	}

	private void OnFilterItems()
	{
		// A new filter changes which buttons are visible, so the scroll returns to its start
		// instead of pointing past the remaining items.
		scrollView.ResetPosition();
	}

	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();

		if (UI_HUD.instance != null)
			UI_HUD.instance.Loading(false);
	}

	public override void MOnDisable()
	{
		base.MOnDisable();

		// Mirrors the listener registration in Setup, so the message removed is the one chosen by
		// the current _recycleType.
		if ( _recycleType == ERecycleType.AVATAR_ACC )
		{
			MessageDispatcher.RemoveListener( "Network.ir", OnRecycle );
		}
		else if ( _recycleType == ERecycleType.DEN_ACC )
		{
			MessageDispatcher.RemoveListener( "Network.dir", OnRecycle );
		}
		else if (_recycleType == ERecycleType.DEN)
		{
			MessageDispatcher.RemoveListener("Network.drr", OnRecycle);
		}
		else if (_recycleType == ERecycleType.AVATAR)
		{
			MessageDispatcher.RemoveListener("Network.ak", OnRecycle);
		}

		_instance = null;
	}

	public override void MUpdate()
	{
		base.MUpdate();

		SharedUtils.SetActiveUI(groupBatchModeON, (mode == RecycleMode.BATCH));
		SharedUtils.SetActiveUI(groupBatchModeOFF, (mode == RecycleMode.SINGLE));

		// Both buttons act on the selection, so they are only enabled while something is pending.
		buttonBatchRecycle.isEnabled = _itemsToRecycle.Count > 0;
		buttonDeselectAll.isEnabled = _itemsToRecycle.Count > 0;

		if ( recycleConfirm.activeSelf )
		{
			// True while no preview exists yet (both preview parents are empty and the icon has no
			// texture); in that case ConfirmLoading disables the Yes/No buttons and shows the
			// loading group until the model or icon has spawned. If confirmObjectParent or
			// spriteIconConfirm is null, the result is false.
			bool spritesReady = (confirmObjectParent != null) && (confirmObjectParent.childCount == 0) && (confirmObjectParentAvatar.childCount == 0) && (spriteIconConfirm != null) && (spriteIconConfirm.mainTexture == null);

			ConfirmLoading( spritesReady );
		}

		Processing( _recycling );
	}

	/// <summary>
	/// Handler for the server reply to the message registered in Setup. It removes every pending
	/// item locally, resets the sort for accessory types, clears the search box and repositions the
	/// grid.
	/// </summary>
	private void OnRecycle( IMessage inMsg )
	{
		Dbg.Log("UI_Window_RecycleItem OnRecycle");

		// remove them from inventory
		while ( _itemsToRecycle.Count > 0 )
		{
			// RemoveFromInventory itself removes index 0 whatever it is passed, so passing the
			// front entry and looping until the list is empty visits each pending item exactly
			// once.
			RemoveFromInventory( _itemsToRecycle[0] );
		}

		// reset the sort
		if ( _recycleType == ERecycleType.AVATAR_ACC || _recycleType == ERecycleType.DEN_ACC )
		{
			sortList.Reset( false );
		}

		// clear the search box
		gameObject.transform.GetComponentInChildren<UI_Btn_InventorySearch>().BtnClicked_ClearSearch();

		// refresh visuals
		GCR.instance.StartCoroutine( RefreshGrid() );
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so waiting one frame lets the
	/// destroyed buttons leave the grid before Reposition lays out the rest.
	/// </summary>
	private IEnumerator RefreshGrid()
	{
		yield return null;
		grid.Reposition();
	}

	public void Setup( ERecycleType inRecycleType )
	{
		Dbg.Log( "Recycle Setup" );

		// Must be called after the window is enabled. The type stored here is also read by
		// MOnDisable to remove the same listener later.
		_recycleType = inRecycleType;

		if ( _recycleType == ERecycleType.AVATAR_ACC )
		{
			MessageDispatcher.AddListener( "Network.ir", OnRecycle );
			sortList.Setup( UI_SortList.ESortType.AVATAR_ACCESSORIES, true, null );
		}
		else if ( _recycleType == ERecycleType.DEN_ACC )
		{
			MessageDispatcher.AddListener( "Network.dir", OnRecycle );
			sortList.Setup( UI_SortList.ESortType.DEN_ACCESSORIES, true, null );
		}
		else if ( _recycleType == ERecycleType.DEN )
		{
			MessageDispatcher.AddListener( "Network.drr", OnRecycle );
			SharedUtils.SetActiveUI( groupSortMenu, false );
		}
		else if (_recycleType == ERecycleType.AVATAR)
		{
			MessageDispatcher.AddListener("Network.ak", OnRecycle);
			SharedUtils.SetActiveUI(groupSortMenu, false);
		}

		if ( _recycleType == ERecycleType.AVATAR_ACC || _recycleType == ERecycleType.DEN_ACC )
		{
			BatchModeON();
		}
		else
		{
			BatchModeOFF();
		}

		SpawnItems();

		UpdateInventoryCount();

		// increase cell height to center items
		if(SingletonManagerBase<PlatformManager>.instance.IsPhone())
		{
			// Phones get a taller fixed cell so the items sit centred in the row.
			grid.cellHeight = 510;
		}
	}


	private void ClearAccessories()
	{
		// Destroy is deferred to the end of the frame, so childCount does not shrink during the
		// loop and every child is visited.
		for ( int i = 0; i < grid.transform.childCount; i++ )
		{
			Transform child = grid.transform.GetChild( i );
			Destroy( child.gameObject );
		}
	}

	private void UpdateInventoryCount()
	{
		switch ( _recycleType )
		{
			case ERecycleType.AVATAR:
				labelCurrentInventory.text = SharedUtils.GetInventoryCountString( SharedUtils.EInventoryType.AVATAR );
				break;
			case ERecycleType.AVATAR_ACC:
				labelCurrentInventory.text = SharedUtils.GetInventoryCountString( SharedUtils.EInventoryType.AVATAR_ACC );
				break;
			case ERecycleType.DEN:
				labelCurrentInventory.text = SharedUtils.GetInventoryCountString( SharedUtils.EInventoryType.DEN );
				break;
			case ERecycleType.DEN_ACC:
				labelCurrentInventory.text = SharedUtils.GetInventoryCountString( SharedUtils.EInventoryType.DEN_ACC );
				break;
		}
	}

	/// <summary>
	/// Parents the new button under the grid and resets its local transform, so the grid's layout
	/// alone decides its position.
	/// </summary>
	private UI_Btn_RecycleItem SpawnRecycle()
	{
		UI_Btn_RecycleItem avAccessory = SharedUtils.Instance( recycleItemPrefab ) as UI_Btn_RecycleItem;
		avAccessory.transform.parent = grid.transform;
		avAccessory.transform.localPosition = SharedUtils.Zero;
		avAccessory.transform.localRotation = SharedUtils.Identity;
		avAccessory.transform.localScale = SharedUtils.One;
		return avAccessory;
	}

	private void SpawnItems()
	{
		// Rebuilds the whole grid from the current UserInfo lists. Each button gets its index in
		// the source list, and skipped entries still use up an index.
		ClearAccessories();

		if ( _recycleType == ERecycleType.AVATAR_ACC )
		{
			// avatar accessories
			for( int i = 0; i < UserInfo.Me.User.avatarAccessories.Count; i++ )
			{
				AvatarAccessoryInfo avAccInfo = UserInfo.Me.User.avatarAccessories[i];
				SpawnRecycle().Setup( avAccInfo, i );
			}
		}
		else if (_recycleType == ERecycleType.AVATAR)
		{
			// avatars
		     for( int i = 0; i < UserInfo.Me.User.AvatarList.Count; i++ )
		     {
			     // The avatar currently in use gets no button, so it cannot be recycled; dens skip
			     // the active den room the same way.
			     AvatarInfo avInfo = UserInfo.Me.User.AvatarList[i];
			     if(UserInfo.Me.User.CurrentAvInfo == avInfo) continue;
			     SpawnRecycle().Setup( avInfo, i );
		     }
		}
		else if ( _recycleType == ERecycleType.DEN_ACC )
		{
			// den accessories
			for( int i = 0; i < UserInfo.Me.User.denAccessories.Count; i++ )
			{
				DenAccessoryInfo denAccInfo = UserInfo.Me.User.denAccessories[i];
				SpawnRecycle().Setup( denAccInfo, i );
			}
		}
		else if ( _recycleType == ERecycleType.DEN )
		{
			// dens
			for( int i = 0; i < UserInfo.Me.User.denRooms.Count; i++ )
			{
				DenRoomItemInfo denInfo = UserInfo.Me.User.denRooms[i];
				if ( denInfo.invId == UserInfo.Me.ActiveDenRoomInvId )
				{
					continue;
				}
				SpawnRecycle().Setup( denInfo, i );
			}
		}

		// Asks the grid to lay out its children on its next update, not immediately.
		grid.repositionNow = true;

		RepositionScroll();
	}

	private void RepositionScroll()
	{
		scrollView.ResetPosition();
		// reset clipping
		SharedUtils.SetActiveUI( scrollView.gameObject, false );
		// Turning the scroll view off and on again makes NGUI recompute its clipping for the new
		// content.
		SharedUtils.SetActiveUI( scrollView.gameObject, true );

		// scroll to position
		Invoke( "LoadSavedScrollValue", 1.0f );
	}

	private void LoadSavedScrollValue()
	{
		// load previous position
		if(!_windowOpening)
			scrollView.horizontalScrollBar.value = _savedScrollViewValue;

		// Example: the first call after construction only flips the flag; a later call, after a
		// recycle, applies the value saved in BtnClicked_RecycleAccessory.
		_windowOpening = false;
	}

	/// <summary>
	/// Single-mode entry point for any item type: it remembers the clicked button, saves the scroll
	/// offset and opens the confirm panel.
	/// </summary>
	public void BtnClicked_RecycleAccessory( UI_Btn_RecycleItem inBtn, PurchasedItemInfo inInfo )
	{
		_itemToRecycle = inBtn;

		// save current scroll offset
		_savedScrollViewValue = scrollView.horizontalScrollBar.value;
		Dbg.Log( "Saved Clipping offset to " + _savedScrollViewValue );

		// proceed with recycle
		SetupReycle( inInfo );
	}
	private void SetupReycle( PurchasedItemInfo inInfo )
	{
		// Shows the confirm panel, opens the currency popup and plays a sound, then spawns the
		// preview. Dens and accessories get a model and icon under confirmObjectParent; avatars
		// are built under confirmObjectParentAvatar.
		SharedUtils.SetActiveUI( recycleConfirm, true );

		WindowManager.OpenWindow( "UI_Popup_Currency" );

		UIWidget objectParent = confirmObjectParent.GetComponent<UIWidget>();

		SingletonManagerBase<AudioManager>.instance.PlaySound( "17957", new Vector3(), null, 0, true, null, null, true );

		// Exactly one of these casts is expected to succeed, and they are tested in order: den
		// accessory, actor, avatar accessory, den room.
		DenRoomItemInfo denInfo = inInfo as DenRoomItemInfo;
		DenAccessoryInfo denAccInfo = inInfo as DenAccessoryInfo;
		AvatarAccessoryInfo avAccInfo = inInfo as AvatarAccessoryInfo;
		ActorInfo avInfo = inInfo as ActorInfo;
		if ( denAccInfo != null )
		{
			GCR.instance.StartCoroutine( SharedUtils.GetModel( confirmObjectParent.gameObject, spriteIconConfirm, denAccInfo, true, true, true, null ) );
		}
		else if ( avInfo != null )
		{
			GCR.instance.StartCoroutine( SharedUtils.SpawnAvatar( avInfo, confirmObjectParentAvatar, true, true, null ) );
		}
		else if( avAccInfo != null )
		{
			GCR.instance.StartCoroutine( SharedUtils.GetModel( confirmObjectParent.gameObject, spriteIconConfirm, avAccInfo, true, true, true, null ) );
		}
		else if( denInfo != null )
		{
			GCR.instance.StartCoroutine( SharedUtils.GetModel( confirmObjectParent.gameObject, spriteIconConfirm, denInfo, true, true, true, null ) );
		}

		GCR.instance.StartCoroutine( FormatText( inInfo ) );
	}

	private void ClearSpawnedConfirmObjects()
	{
		// Emptying both parents is what lets MUpdate's readiness test see the next preview as not
		// yet loaded.
		SharedUtils.DestroyChildren( confirmObjectParentAvatar );
		SharedUtils.DestroyChildren( confirmObjectParent );
	}

	private void ConfirmLoading( bool inValue )
	{
		// Entries that have been destroyed are skipped; the buttons are enabled only when loading
		// is false.
		for ( int i = 0; i < _confirmButtons.Length; i++ )
		{
			if ( _confirmButtons[i] != null )
				_confirmButtons[i].isEnabled = !inValue;
		}

		SharedUtils.SetActiveUI( groupConfirmLoading, inValue );
	}

	private IEnumerator FormatText( PurchasedItemInfo inInfo )
	{
		//waiting a frame to give avatar enough time to be built
		//Because this is only done once it shouldn't have a major performance impact
		yield return new WaitForEndOfFrame();
		// Actors supply their own LocalizedName; every other type looks up the name by
		// def.localizedNameID. The cost always comes from def.storeRecycleValue.
		PurchasableDef def = inInfo.def as PurchasableDef;
		string loc = string.Empty;

		// just get localized name instead of loading whole prefab
		if (inInfo is ActorInfo)
		{
			ActorInfo avInfo = inInfo as ActorInfo;
			loc = avInfo.LocalizedName;
		}
		else
		{
			loc = LocalizationChartData.GetString( def.localizedNameID );
		}

		int recycleCost = def.storeRecycleValue;
		string formatCost = SharedUtils.FormatNumber( recycleCost );
		string confirmText = string.Format( _recycleStringFormat, loc, formatCost, LocalizationChartData.GetString( "17657" ) );
		labelConfirm.text = confirmText;
	}

	/// <summary>
	/// Assumes single mode left the list empty, so after the add, index 0 is the clicked item; its
	/// recycle request is sent at once.
	/// </summary>
	public void BtnClicked_Confirm_Yes()
	{
		// modify list to just one item
		ModifyRecycleList( _itemToRecycle, true );
		// recycle
		RecycleItem( _itemsToRecycle[0] );
		// Removing the preview now re-arms the loading check for the next confirm.
		ClearSpawnedConfirmObjects();
	}

	/// <summary>
	/// Confirms that the button's item is still in the user's inventory and returns its invId, or
	/// -1. Example: a den accessory button with invId 42 returns 42 while
	/// GetDenAccessoryByInvId(42) finds it, and -1 after it has been removed.
	/// </summary>
	public int GetInvID( UI_Btn_RecycleItem inItem )
	{
		AvatarDef avAccTemp = inItem.itemInfo.def as AvatarDef;
		AvatarAccessoryDef avAccDef = inItem.itemInfo.def as AvatarAccessoryDef;
		DenAccessoryDef denAccDef = inItem.itemInfo.def as DenAccessoryDef;
		DenDef denDef = inItem.itemInfo.def as DenDef;
		if ( avAccDef != null )
		{
			for ( int i = 0; i < UserInfo.Me.User.avatarAccessories.Count; i++ )
			{
				AvatarAccessoryInfo avAccInfo = UserInfo.Me.User.avatarAccessories[i];
				if ( avAccInfo.invId == inItem.itemInfo.invId )
				{
					return avAccInfo.invId;
				}
			}
		}
		else if (avAccTemp != null)
		{
			AvatarInfo avInfo = UserInfo.Me.User.GetAvatarByInvId(inItem.itemInfo.invId);
			if (avInfo != null)
			{
				return inItem.itemInfo.invId;
			}
		}
		else if ( denAccDef != null )
		{
			DenAccessoryInfo denAccInfoMatch = UserInfo.Me.User.GetDenAccessoryByInvId( inItem.itemInfo.invId );
			if ( denAccInfoMatch != null )
			{
				return denAccInfoMatch.invId;
			}
		}
		else if ( denDef != null )
		{
			for ( int i = 0; i < UserInfo.Me.User.denRooms.Count; i++ )
			{
				DenRoomItemInfo denInfo = UserInfo.Me.User.denRooms[i];
				if ( denInfo.invId == inItem.itemInfo.invId )
				{
					return denInfo.invId;
				}
			}
		}

		return -1;
	}


	private void RecycleItem( RecItem inRecItem )
	{
		// Set before the request so the processing overlay shows until OnRecycle empties the list.
		_recycling = true;

		if ( inRecItem.button.itemInfo.def is AvatarAccessoryDef )
		{
			ClothingXtHandler.RecycleItem( inRecItem.invID );
		}
		else if ( inRecItem.button.itemInfo.def is DenAccessoryDef )
		{
			DenXtHandler.RecycleDenAccessory( inRecItem.invID );
		}
		else if ( inRecItem.button.itemInfo.def is DenDef )
		{
			DenXtHandler.RecycleDenRoom( inRecItem.invID );
		}
		else if (inRecItem.button.itemInfo.def is AvatarDef)
		{
			AvatarXtHandler.RequestAvatarRecycle(inRecItem.invID);
		}
		else
		{
			// A def of any other type sends no request and only logs.
			Dbg.LogError("What?! Can't recycle item... defName=" + inRecItem.button.itemInfo.def.defName + " defId=" + inRecItem.button.itemInfo.def.defID);
		}
	}

	private void RecycleItems( List<RecItem> InRecItems )
	{
		_recycling = true;

		//generate list of items to be recycled
		// build 2 lists, one with avatar accessory ids, one with den accessories
		List<int> avItemIDs = new List<int>();
		// Items are grouped by def type so that each group needs one request; den rooms and
		// avatars are not included in either list.
		List<int> denItemIDs = new List<int>();

		for ( int i = 0; i < _itemsToRecycle.Count; i++ )
		{
			// Example: avatar accessories 5, 7 and 9 plus den accessory 12 send
			// RecycleItems([5,7,9]) and RecycleDenAccessories([12]).
			if (_itemsToRecycle[i].button.itemInfo.def is AvatarAccessoryDef)
				avItemIDs.Add(_itemsToRecycle[i].invID);
			else if ( _itemsToRecycle[i].button.itemInfo.def is DenAccessoryDef )
				denItemIDs.Add( _itemsToRecycle[i].invID );
		}

		// recycle avatar accessories
		if ( avItemIDs.Count > 0 )
		{
			int[] invids = avItemIDs.ToArray();
			ClothingXtHandler.RecycleItems( invids );
		}

		// recycle den accessories
		if ( denItemIDs.Count > 0 )
		{
			int[] invids = denItemIDs.ToArray();
			DenXtHandler.RecycleDenAccessories( invids );
		}
	}

	private void StartBatchRecycle()
	{
		RecycleItems( _itemsToRecycle );
	}

	/// <summary>
	/// Always drops the front entry, because OnRecycle passes the front. A null entry is logged and
	/// returns early, leaving the list shorter. Otherwise the item's button is destroyed, the item
	/// is removed from UserInfo and subscribers are notified; the last removal also closes the
	/// panels and rebuilds the grid.
	/// </summary>
	private void RemoveFromInventory( RecItem inRecItem )
	{
		_itemsToRecycle.RemoveAt( 0 );

		if ( inRecItem == null )
		{
			Dbg.LogError( "Item To Recycle is Null" );
			return;
		}

		Dbg.Log( "============================= Recycling: " + inRecItem.button.itemInfo.def.defName );

		if( mode == RecycleMode.SINGLE )
		{
			ClearSpawnedConfirmObjects();
		}

		Destroy( inRecItem.button.gameObject );

		AvatarAccessoryDef avAccDef = inRecItem.button.itemInfo.def as AvatarAccessoryDef;
		DenAccessoryDef denAccDef = inRecItem.button.itemInfo.def as DenAccessoryDef;
		DenDef denDef = inRecItem.button.itemInfo.def as DenDef;
		AvatarDef avDef = inRecItem.button.itemInfo.def as AvatarDef;
		if ( avAccDef != null )
		{
			UserInfo.Me.RemoveAvatarAccessoryFromInventory( inRecItem.invID );

			// Avatar accessory listeners only run while the clothing window exists. The den and
			// avatar listeners run only while a DenItemManager exists, and they fire before the
			// local removal, whereas the avatar accessory listener fires after it.
			if( UI_Window_AvatarClothing.instance != null && (RecycleAvatarAccessories != null) )
				RecycleAvatarAccessories( inRecItem.invID );
		}
		else if ( denAccDef != null )
		{
			if( SingletonManagerBase<DenItemManager>.instance != null && (RecycleDenAccessories != null) )
				RecycleDenAccessories( inRecItem.invID );

			UserInfo.Me.RemoveDenAccessoryFromInventory( inRecItem.invID );
		}
		else if (denDef != null)
		{
			if( SingletonManagerBase<DenItemManager>.instance != null && (RecycleDen != null) )
				RecycleDen( inRecItem.invID );
			
			UserInfo.Me.RemoveDenRoomFromInventory(inRecItem.invID);
		}
		else if (avDef != null)
		{
			if (SingletonManagerBase<DenItemManager>.instance != null && (RecycleAvatar != null))
				RecycleAvatar(inRecItem.invID);

			UserInfo.Me.User.RemoveAvatar(inRecItem.invID);
		}

		// While entries remain, the overlay stays up so the player cannot act during the drain.
		if ( _itemsToRecycle.Count > 0 )
		{
			Processing( true );
			_recycling = true;
		}
		else
		{
			Processing( false );
			_recycling = false;
			SharedUtils.SetActiveUI( recycleConfirm, false );

			SingletonManagerBase<AudioManager>.instance.PlaySound( "17953", new Vector3(), null, 0, true, null, null , true); // stop other audio if this sound starts playing

			WindowManager.CloseWindow( "UI_Popup_Currency", true );

			// Rebuilding from the updated inventory removes the recycled buttons. Deselect-all
			// then clears the total and the selection highlights.
			SpawnItems();
			UpdateInventoryCount();
			BtnClicked_DeselectAll();
		}
	}

	public void BtnClicked_Confirm_No()
	{
		// Nothing was added to the pending list before Yes, so cancelling only removes the
		// preview, hides the panel and closes the currency popup.
		ClearSpawnedConfirmObjects();
		SharedUtils.SetActiveUI( recycleConfirm, false );
		SingletonManagerBase<AudioManager>.instance.PlaySound( "17953", new Vector3(), null, 0, true, null, null, true ); // stop other audio if this sound starts playing
		Processing( false );
		WindowManager.CloseWindow( "UI_Popup_Currency", true );
	}

	private void Processing( bool inProcessing )
	{
		SharedUtils.SetActiveUI( groupProcessing, inProcessing );
	}

	private void Loading( bool InValue )
	{
		SharedUtils.SetActiveUI( groupLoading, InValue );
	}

	public void BtnClicked_CloseRecycle()
	{
		// Only a batch selection that is not empty asks before closing; the yes/no callback
		// matches the button ids "btn_yes" and "btn_no".
		if( mode == RecycleMode.BATCH && _itemsToRecycle.Count > 0 )
		{
			SharedUtils.SetActiveUI( groupCloseWarning, true );

			WindowManager.QueuePopupYesNo( LocalizationChartData.GetString( "28924" ), LocalizationChartData.GetString( "2696" ),
				( button ) =>
				{
					if( button == "btn_yes" )
					{
						Close();
					}
					else if( button == "btn_no" )
					{
						SharedUtils.SetActiveUI( groupCloseWarning, false );
					}
				}, LocalizationChartData.GetString( "28219" ), LocalizationChartData.GetString( "2561" ) );
		}
		// normal close
		else
		{
			Close();
		}
	}

	#region Sorting functions


	/// <summary>
	/// Comparers over grid children for the sort list. Negative means a sorts first, and 0 is
	/// returned when either child lacks the component.
	/// </summary>
	public int RecycleSort_PriceLowToHigh( Transform a, Transform b )
	{
		UI_Btn_RecycleItem first = a.GetComponent<UI_Btn_RecycleItem>();
		UI_Btn_RecycleItem second = b.GetComponent<UI_Btn_RecycleItem>();
		if ( first != null && second != null )
		{
			// Example: costs 10 and 20 give -1 here, so the cheaper item sorts first; the
			// high-to-low version returns 1 for the same pair.
			if ( first.recycleCost < second.recycleCost )
				return -1;
			if ( second.recycleCost < first.recycleCost )
				return 1;
		}
		return 0;
	}
	public int RecycleSort_PriceHighToLow( Transform a, Transform b )
	{
		UI_Btn_RecycleItem first = a.GetComponent<UI_Btn_RecycleItem>();
		UI_Btn_RecycleItem second = b.GetComponent<UI_Btn_RecycleItem>();
		if ( first != null && second != null )
		{
			if ( first.recycleCost > second.recycleCost )
				return -1;
			if ( second.recycleCost > first.recycleCost )
				return 1;
		}
		return 0;
	}
	public int RecycleSort_DateNewToOld( Transform a, Transform b )
	{
		PurchasableDef first = a.GetComponent<UI_Btn_RecycleItem>().itemInfo.def as PurchasableDef;
		PurchasableDef second = b.GetComponent<UI_Btn_RecycleItem>().itemInfo.def as PurchasableDef;
		if ( first != null && second != null )
		{
			// The arguments are swapped so the later dateAdd sorts first; the old-to-new version
			// keeps the natural order.
			return DateTime.Compare( second.dateAdd, first.dateAdd );
		}
		return 0;
	}
	public int RecycleSort_DateOldToNew( Transform a, Transform b )
	{
		PurchasableDef first = a.GetComponent<UI_Btn_RecycleItem>().itemInfo.def as PurchasableDef;
		PurchasableDef second = b.GetComponent<UI_Btn_RecycleItem>().itemInfo.def as PurchasableDef;
		if ( first != null && second != null )
		{
			return DateTime.Compare( first.dateAdd, second.dateAdd );
		}
		return 0;
	}

	// not a recycle sort. but handy to have all sort functions together
	public int ShopSort_PriceLowToHigh( Transform a, Transform b )
	{
		// Same pattern, but reading UI_ShopItem.ItemInfo.cost for store items.
		UI_ShopItem first = a.GetComponent<UI_ShopItem>();
		UI_ShopItem second = b.GetComponent<UI_ShopItem>();
		if ( first != null && second != null )
		{
			if ( first.ItemInfo.cost < second.ItemInfo.cost )
				return -1;
			if ( second.ItemInfo.cost < first.ItemInfo.cost )
				return 1;
		}
		return 0;
	}
	public int ShopSort_PriceHighToLow( Transform a, Transform b )
	{
		UI_ShopItem first = a.GetComponent<UI_ShopItem>();
		UI_ShopItem second = b.GetComponent<UI_ShopItem>();
		if ( first != null && second != null )
		{
			if ( first.ItemInfo.cost > second.ItemInfo.cost )
				return -1;
			if ( second.ItemInfo.cost > first.ItemInfo.cost )
				return 1;
		}
		return 0;
	}
	public int ShopSort_DateNewToOld( Transform a, Transform b )
	{
		PurchasableDef first = a.GetComponent<UI_ShopItem>().ItemInfo.def as PurchasableDef;
		PurchasableDef second = b.GetComponent<UI_ShopItem>().ItemInfo.def as PurchasableDef;
		if ( first != null && second != null )
		{
			return DateTime.Compare( second.dateAdd, first.dateAdd );
		}
		return 0;
	}
	public int ShopSort_DateOldToNew( Transform a, Transform b )
	{
		PurchasableDef first = a.GetComponent<UI_ShopItem>().ItemInfo.def as PurchasableDef;
		PurchasableDef second = b.GetComponent<UI_ShopItem>().ItemInfo.def as PurchasableDef;
		if ( first != null && second != null )
		{
			return DateTime.Compare( first.dateAdd, second.dateAdd );
		}
		return 0;
	}

	#endregion


	#region Batch Recycling

	/// <summary>
	/// Switching mode resets the total and the labels but keeps the pending list.
	/// </summary>
	public void BatchModeON()
	{
		mode = RecycleMode.BATCH;
		UpdateBatchDeleteCount();
		labelTotalRecycleAmount.text = "0";
		_totalRecycleAmount = 0;
	}

	public void BatchModeOFF()
	{
		mode = RecycleMode.SINGLE;
		UpdateBatchDeleteCount();
		labelTotalRecycleAmount.text = "0";
		_totalRecycleAmount = 0;
	}

	public void BtnClicked_DeselectAll()
	{
		// Empties the selection and total together, so the two stay consistent, and clears each
		// button's highlight.
		_itemsToRecycle.Clear();
		_totalRecycleAmount = 0;
		labelTotalRecycleAmount.text = "0";
		SetAllUnselected();
		UpdateBatchDeleteCount();
		Dbg.Log( "Batch List Cleared" );
	}

	public void BtnClicked_RecycleBatch()
	{
		SetupBatchConfirmWindow();
	}

	/// <summary>
	/// Builds a RecItem with the resolved inventory id. Adding appends it and adds the item's cost;
	/// removing deletes entries whose invID matches and subtracts the cost once. Example: selecting
	/// costs 100 and 250 gives a total of 350, and deselecting the first leaves 250.
	/// </summary>
	public void ModifyRecycleList( UI_Btn_RecycleItem inItem, bool inAdd )
	{
		RecItem recItem = new RecItem();
		int invID = GetInvID( inItem );
		recItem.button = inItem;
		recItem.invID = invID;

		if ( inAdd )
		{
			_itemsToRecycle.Add( recItem );
			UpdateTotalRecycleAmount( inItem.recycleCost, true );
			Dbg.Log( "Added " + recItem.button.itemInfo.def.defName + " to BatchList" );
		}
		else
		{
			// remove matching invIDs
			for ( int i = 0; i < _itemsToRecycle.Count; i++ )
			{
				if ( _itemsToRecycle[i].invID == recItem.invID )
				{
					_itemsToRecycle.Remove( _itemsToRecycle[i] );
				}
			}

			UpdateTotalRecycleAmount( inItem.recycleCost, false );
			Dbg.Log( "Removed " + recItem.button.itemInfo.def.defName + " from BatchList" );
		}

		UpdateBatchDeleteCount();
		UIUtils.PlayTweenGroup( gameObject, 26, true, true, -1f, false, -1f, -1f );
	}

	private void UpdateBatchDeleteCount()
	{
		// Localized prefix followed by the count in parentheses; for example, 3 pending items end
		// in "(3)".
		labelBatchCount.text = LocalizationChartData.GetString( "17539" ) + "(" + _itemsToRecycle.Count.ToString() + ")";
	}

	private void UpdateTotalRecycleAmount( int inValue, bool inAdd )
	{
		if ( inAdd )
		{
			// Subtraction undoes a previous add of the same cost, so the total returns to 0 when
			// every item has been deselected.
			_totalRecycleAmount = _totalRecycleAmount + inValue;
		}
		else
		{
			_totalRecycleAmount = _totalRecycleAmount - inValue;
		}

		string formattedCost = SharedUtils.FormatNumber( _totalRecycleAmount );

		labelTotalRecycleAmount.text = formattedCost;
	}

	private void SetAllUnselected()
	{
		// Only active children are found, since no includeInactive argument is passed.
		UI_Btn_RecycleItem[] allChildren = grid.GetComponentsInChildren<UI_Btn_RecycleItem>();

		for ( int i = 0; i < allChildren.Length; i++ )
		{
			allChildren[i].SetSelected( false );
		}
	}

	#region Batch Recycle Confirm Window

	private void SetupBatchConfirmWindow()
	{
		// Shows the batch confirm panel and opens the currency popup. Rows from a previous opening
		// are destroyed before one row is made per pending item, and the message is built from the
		// running total.
		SharedUtils.SetActiveUI( groupBatchRecycleConfirm, true );

		WindowManager.OpenWindow( "UI_Popup_Currency" );

		//populate items
		SharedUtils.DestroyChildren( gridBatchConfirm.transform );
		for ( int i = 0; i < _itemsToRecycle.Count; i++ )
		{
			UI_BatchRecycleItem batchItem = SharedUtils.Instance( batchConfirmItem ) as UI_BatchRecycleItem;
			batchItem.transform.parent = gridBatchConfirm.transform;
			batchItem.transform.localPosition = SharedUtils.Zero;
			batchItem.transform.localRotation = SharedUtils.Identity;
			batchItem.transform.localScale = SharedUtils.One;
			batchItem.Setup( _itemsToRecycle[i].button );
		}

		gridBatchConfirm.repositionNow = true;
		scrollBatchConfirm.ResetPosition();

		float formatRecycleAmount = _totalRecycleAmount;
		string formattedCost = LocalizationChartData.Format( "28922", SharedUtils.FormatNumber( formatRecycleAmount ) );

		labelBatchConfirmMessage.text = formattedCost;
	}

	/// <summary>
	/// The currency popup stays open until RemoveFromInventory has drained the list and closes it.
	/// </summary>
	public void BtnClicked_BatchRecycle_Confirm()
	{
		StartBatchRecycle();
		SharedUtils.SetActiveUI( groupBatchRecycleConfirm, false );
	}

	public void BtnClicked_BatchRecycle_Cancel()
	{
		// Cancelling keeps the selection, so the player can continue editing it.
		SharedUtils.SetActiveUI( groupBatchRecycleConfirm, false );
		WindowManager.CloseWindow("UI_Popup_Currency", true);
	}

	#endregion

	#endregion



}
