using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DenItemManager : SingletonManagerBase<DenItemManager>
{
	public GameObject PlacementObject;
	Renderer _placementObjectRenderer;
	public GameObject denItemRotate;
	[RootSelectorAttribute("Default Flooring", "DenAccessoryChartData", false, false)]
	public string defaultFlooring = string.Empty;
	[RootSelectorAttribute("Default Wallpaper", "DenAccessoryChartData", false, false)]
	public string defaultWallpaper = string.Empty;
	float _maxStackDistance = 0.055f;
	Color _activeColor = SharedUtils.SetColor(0, 160, 255, 75);
	Color _colorValid = SharedUtils.SetColor(0, 160, 255, 75);
	Color _colorInValid = SharedUtils.SetColor(255, 0, 0, 75);
	Vector3 _spawnEuler = new Vector3(0, 180, 0);
	Vector3 _spawnLocation = new Vector3(0, -10000, 0);
	Vector3 _lastGoodGroundPosition;
	Quaternion _lastGoodGroundRotation;
	Texture defaultFlooringTexture;
	Texture defaultWallpaperTexture;
	List<DenItemState> _changedStates = new List<DenItemState>();
	List<DenItem> _denItems = new List<DenItem>();
	DenItem _denItem;
	DenItem _denItemStub;
	bool _canEdit, _isMoving, _isHolding;
	RaycastHit _rayhit;


	#region PROPERTIES
	public DenItem DenItem { get { return _denItem; } }
	public DenItem DenItemStub { get { return _denItemStub; } }
	public bool CanEdit { get { return _canEdit; } }
	public bool IsMoving { get { return _isMoving; } }
	public bool IsHolding { get { return _isHolding; } }
	public DenAccessoryInfo wallPaper { get; private set; }
	public DenAccessoryInfo flooring { get; private set; }
	public List<DenItem> denItems { get { return _denItems; } }	// bring in the den items after being placed
	#endregion 

	/// <summary>
	/// Reverts the flooring to default.
	/// </summary>
	public void RevertFlooring()
	{
		if (flooring != null)
		{
			// The current flooring is queued as not in use before the default replaces it; the
			// default itself is never sent.
			ModifyDenState(flooring, null, false);
		}
		DenAccessoryInfo defFlooring = new DenAccessoryInfo();
		DenAccessoryDef flooringDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(defaultFlooring, true);
		defFlooring.def = flooringDef;
		defFlooring.color1DefID = flooringDef.colorDefIDs[0][0];
		SingletonManagerBase<DenManager>.instance.ChangeFlooring(defaultFlooringTexture, defFlooring);
		// Null means the default is showing; RoomInDen does not count it.
		flooring = null;
	}

	/// <summary>
	/// Reverts the wallpaper to default.
	/// </summary>
	public void RevertWallpaper()
	{
		if (wallPaper != null)
		{
			ModifyDenState(wallPaper, null, false);
		}
		DenAccessoryInfo defWallpaper = new DenAccessoryInfo();
		DenAccessoryDef wallpaperDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(defaultWallpaper, true);
		defWallpaper.def = wallpaperDef;
		defWallpaper.color1DefID = wallpaperDef.colorDefIDs[0][0];
		SingletonManagerBase<DenManager>.instance.ChangeWallpaper(defaultWallpaperTexture, defWallpaper);
		wallPaper = null;
	}

	void RecycleDenAccessories(int inInvId)
	{
		// Recycling may fire after this manager is gone, so nothing is done without a live
		// instance.
		if (_instance != null)
		{
			DenAccessoryInfo invItem = UserInfo.Me.User.GetDenAccessoryByInvId(inInvId);
			RemoveFromStateChange(invItem);
			if (wallPaper != null && wallPaper.invId == invItem.invId)
			{
				RevertWallpaper();
			}
			else if (flooring != null && flooring.invId == invItem.invId)
			{
				RevertFlooring();
			}
			else
			{
				for (int ii = 0; ii < _denItems.Count; ii++)
				{
					DenItem denItem = _denItems[ii];
					if (denItem.denAccessoryInfo.invId == invItem.invId)
					{
						// The item is removed from _denItems and then destroyed.
						_denItems.RemoveAt(ii);
						UnityEngine.Object.Destroy(denItem.gameObject);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes the state of the den asset and changes it
	/// </summary>
	/// <param name="inInfo"></param>
	/// <param name="inDenItem"></param>
	/// <param name="inUse"></param>
	void ModifyDenState(DenAccessoryInfo inInfo, DenItem inDenItem, bool inUse)
	{
		DenItemState denItemState = null;
		Vector3 pos = SharedUtils.Zero;
		Vector3 rot = SharedUtils.Zero;
		if (inDenItem != null)
		{
			pos = inDenItem.gameObject.transform.position;
			rot = inDenItem.gameObject.transform.eulerAngles;
		}

		//Check if denItem was already in our state change list
		for (int ii = 0; ii < _changedStates.Count; ii++)
		{
			// Each invId has at most one pending state; a new change overwrites its pose and
			// in-use flag instead of adding another entry.
			if (_changedStates[ii].invID == inInfo.invId)
			{
				denItemState = _changedStates[ii];
				denItemState.position = pos;
				denItemState.rotation = rot;
				denItemState.inUse = inUse;
				break;
			}
		}

		//If it was not, add it to our list
		if (denItemState == null)
		{
			denItemState = new DenItemState(inInfo.invId, inUse, inInfo.def.defID, inInfo.color1DefID, inInfo.color2DefID, inInfo.color3DefID, inInfo.color4DefID, pos, rot);
			_changedStates.Add(denItemState);
		}
		MessageDispatcher.SendMessage("OnDenModified");
	}

	/// <summary>
	/// Removes a den item from the list of pending state changes
	/// </summary>
	/// <param name="inInfo"></param>
	public void RemoveFromStateChange(DenAccessoryInfo inInfo)
	{
		for (int ii = 0; ii < _changedStates.Count; ii++)
		{
			if (_changedStates[ii].invID == inInfo.invId)
			{
				// Removing inside a forward loop skips the entry right after a match; duplicate
				// entries for one invId can therefore remain.
				_changedStates.Remove(_changedStates[ii]);
			}
		}
	}

	/// <summary>
	/// Sends all relevant information to the server about what has changed
	/// </summary>
	public void SendDenStateChange()
	{
		if (_changedStates.Count > 0)
		{
			DenXtHandler.RequestDenStateChanges(_changedStates);
			// The list is cleared right after the request, so changes are sent once whether or not
			// the server accepts them.
			_changedStates.Clear();
		}
	}

	public void OnDenState_External(IMessage inMsg)
	{
		OnDenState(inMsg);
	}

	/// <summary>
	/// Spawns in items that are sent in from the server, ie, another player
	/// </summary>
	/// <param name="inMsg"></param>
	void OnDenState(IMessage inMsg)
	{
		DictionaryMessage message = (DictionaryMessage)inMsg;
		List<DenItemState> packetItems = (List<DenItemState>)message["denStateList"];

		//First things first, remove any nulls from our current list of den items (retainers)
		for (int ii = _denItems.Count - 1; ii >= 0; ii--)
		{
			if (_denItems[ii] == null)
			{
				Dbg.LogWarning("Removing NULL den item: " + ii);
				_denItems.RemoveAt(ii);
			}
		}

		List<DenAccessoryInfo> infos = new List<DenAccessoryInfo>();
		List<Vector3> positions = new List<Vector3>();
		List<Vector3> eulers = new List<Vector3>();

		//Loop through each of the items in the packet.
		for (int ii = 0; ii < packetItems.Count; ii++)
		{
			DenItemState denState = packetItems[ii];
			Vector3 denPosition = denState.position;
			Vector3 denRotation = denState.rotation;
			DenItem denItem = null;

			//Now loop through our den items and find anything that matches the invId in the packet
			//either remove or update the item as necessary
			if (wallPaper != null && denState.invID == wallPaper.invId)
			{
				if (!denState.inUse)
				{
					RevertWallpaper();
				}
			}
			else if (flooring != null && denState.invID == flooring.invId)
			{
				if (!denState.inUse)
				{
					RevertFlooring();
				}
			}
			else
			{
				for (int jj = 0; jj < _denItems.Count; jj++)
				{
					if (denState.invID == _denItems[jj].denAccessoryInfo.invId)
					{
						denItem = _denItems[jj];
						if (!denState.inUse)
						{
							// The destroyed item stays in _denItems until the null sweep at the
							// start of the next state message.
							UnityEngine.Object.Destroy(denItem.gameObject);
						}
						else
						{
							denItem.transform.position = denPosition;
							denItem.transform.eulerAngles = denRotation;
						}
						break;
					}
				}
			}

			//If we did not find an invId to match and it wasn't and was tagged
			//as in use, then we need to find it and initialize it
			if (denItem == null && denState.inUse)
			{
				DenAccessoryDef denAccessory = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(denState.defID, true);
				DenAccessoryInfo inInfo = new DenAccessoryInfo();
				inInfo.invId = denState.invID;
				inInfo.def = denAccessory;
				inInfo.color1DefID = denState.color1DefID;
				inInfo.color2DefID = denState.color2DefID;
				inInfo.color3DefID = denState.color3DefID;
				inInfo.color4DefID = denState.color4DefID;

				infos.Add(inInfo);
				positions.Add(denPosition);
				eulers.Add(denRotation);
			}
		}
		// Spawning runs one item at a time; the three lists share indices and must stay the same
		// length.
		StartCoroutine(SpawnDenItemsInWorld(infos, positions, eulers));
	}

	IEnumerator SpawnDenItemsInWorld(List<DenAccessoryInfo> inInfos, List<Vector3> inPositions, List<Vector3> inEulers)
	{
		for (int ii = 0; ii < inInfos.Count; ii++)
		{
			yield return StartCoroutine(SpawnDenItemInWorld(inInfos[ii], inPositions[ii], inEulers[ii], false, false, false));
		}
	}

	// Use this for initialization
	public override void MStart()
	{
		base.MStart();
		SubscribeEvents();
		StartCoroutine(DelayedStart());
	}

	IEnumerator DelayedStart()
	{
		//Why? This subscribe needs to happen once the DenAccessoryChartData is instantiated and this will wait till it is before moving on
		while (ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance == null)
		{
			yield return null;
		}
		StartCoroutine(SetupWallpaperFlooring());
		StartCoroutine(SetupUISelections());
	}

	IEnumerator SetupWallpaperFlooring()
	{
		DenAccessoryDef flooringDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(defaultFlooring, true);
		string flooringPath = flooringDef.fullBundleID + "/Model/";
		yield return StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<Texture>(flooringPath, delegate (Texture loadedAsset){ defaultFlooringTexture = loadedAsset;}));

		DenAccessoryDef wallpaperDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(defaultWallpaper, true);
		string wallpaperPath = wallpaperDef.fullBundleID + "/Model/";
		yield return StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<Texture>(wallpaperPath, delegate (Texture loadedAsset){ defaultWallpaperTexture = loadedAsset;}));
	}

	public void External_SetupUISelections()
	{
		StartCoroutine(SetupUISelections());
	}

	IEnumerator SetupUISelections()
	{
		// Waiting to the end of the frame lets the customise UI finish creation in the same frame
		// before its selections are set.
		yield return new WaitForEndOfFrame();
		while (UI_DenCustomize.instance == null)
		{
			yield return null;
		}
		StartCoroutine(UI_DenCustomize.instance.SetupUISelections());
	}

	void SubscribeEvents()
	{
		if (TouchManager.instance != null)
		{
			TouchManager.instance.OnTapNothing += On_TappedNothing;
		}
		UI_Window_RecycleItem.RecycleDenAccessories += RecycleDenAccessories;
		UI_Popup_Gift.AllPopupGiftsClosed += OnAllPopupGiftClosed;
		MessageDispatcher.AddListener("Network.tr", OnTradeResponse);
	}

	void OnAllPopupGiftClosed()
	{
		Dbg.LogWarning("Popup Gift Closed");
		StartCoroutine(SetupUISelections());
	}

	void OnTradeResponse(IMessage inMessage)
	{
		DictionaryMessage message = (DictionaryMessage)inMessage;

		TradeXtHandler.TradeResponse response = (TradeXtHandler.TradeResponse)(int)message["response"];
		if (response == TradeXtHandler.TradeResponse.Success)
		{
			Dbg.LogWarning("Trade Completed");
			VerifyItemsInDen();
			if (UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen)
			{
				UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
			}
			StartCoroutine(SetupUISelections());
		}
	}

	/// <summary>
	/// This will go through the den and remove anything else that is not your item
	/// </summary>
	void VerifyItemsInDen()
	{
		if (wallPaper != null)
		{
			if (!UserInfo.Me.User.denAccessories.Contains(wallPaper))
			{
				RemoveFromStateChange(wallPaper);
				RevertWallpaper();
			}
		}
		if (flooring != null)
		{
			if (!UserInfo.Me.User.denAccessories.Contains(flooring))
			{
				RemoveFromStateChange(flooring);
				RevertFlooring();
			}
		}
		for (int ii = 0; ii < _denItems.Count; ii++)
		{
			DenItem denItem = _denItems[ii];
			if (!UserInfo.Me.User.denAccessories.Contains(denItem.denAccessoryInfo))
			{
				RemoveFromStateChange(denItem.denAccessoryInfo);
				_denItems.RemoveAt(ii);
				ii--;
				UnityEngine.Object.Destroy(denItem.gameObject);
			}
		}
	}

	void UnsubscribeEvents()
	{
		if (TouchManager.instance != null)
		{
			TouchManager.instance.OnTapNothing -= On_TappedNothing;
		}
		UI_Window_RecycleItem.RecycleDenAccessories -= RecycleDenAccessories;
		UI_Popup_Gift.AllPopupGiftsClosed -= OnAllPopupGiftClosed;
		MessageDispatcher.RemoveListener("Network.tr", OnTradeResponse);
	}

	void OnDisable()
	{
		UnsubscribeEvents();
		// Clearing the list drops references only; the item objects are not destroyed here.
		if (_denItems != null)
		{
			_denItems.Clear();
		}
		if (UI_DenCustomize.instance != null)
		{
			UI_DenCustomize.instance.External_RemoveUISelections();
		}
	}

	/// <summary>
	/// Does the users avatar have room for another accessory item?
	/// </summary>
	/// <returns></returns>
	bool RoomInDen()
	{
		int itemCount = _denItems.Count;
		if (wallPaper != null)
		{
			itemCount += 1;
		}
		if (flooring != null)
		{
			itemCount += 1;
		}
		// The limit is reached at count equal to the maximum, so at most DenAccessoriesRoomMax
		// items fit including wallpaper and flooring.
		if (itemCount >= SharedUtils.DenAccessoriesRoomMax)
		{
			string title = LocalizationChartData.GetString("17386");
			string message = string.Format(LocalizationChartData.GetString("17385"), SharedUtils.DenAccessoriesRoomMax);
			WindowManager.QueuePopupOK(message, title);
			return false;
		}
		return true;
	}
	#region DENITEM CREATION FOR REAL
	/// <summary>
	/// Spawns the den item in the world at a particular location with a particular rotation
	/// </summary>
	/// <param name="inInfo"></param>
	/// <param name="inPosition"></param>
	/// <param name="inEuler"></param>
	/// <param name="inUseCameraSpawn"></param>
	/// <param name="isDrag"></param>
	/// <param name="inHighlight"></param>
	/// <returns></returns>
	IEnumerator SpawnDenItemInWorld(DenAccessoryInfo inInfo, Vector3 inPosition, Vector3 inEuler, bool inUseCameraSpawn, bool isDrag, bool inHighlight)
	{
		if (inInfo == null)
		{
			Dbg.LogError("DenAccessoryInfo is NULL");
			yield break;
		}
		// Wallpaper and flooring count towards the limit, so replacing either while full is
		// refused.
		if (!RoomInDen())
		{
			yield break;
		}

		PurchasableDef purchaseDef = inInfo.def as PurchasableDef;
		if (purchaseDef == null)
		{
			if (inInfo.def != null)
			{
				Dbg.LogError("Unable to get PurchasableDef from: " + inInfo.def.defName);
			}
			else
			{
				Dbg.LogError("Unable to get PurchasableDef due to NULL def for invId: " + inInfo.invId);
			}
			yield break;
		}
		Vector3 newPosition = inPosition;
		Quaternion newRotation = Quaternion.Euler(inEuler);

		Vector3 hitNormal = SharedUtils.Zero;

		if (inUseCameraSpawn)
		{
			//use the touch pos when dragging, otherwise the center of the screen
			//The first one is useful for dragging a new item form the inventory into the den
			//The second one is useful for buying things in the shops and then placing it in the den
			Vector2 rayStart = SharedUtils.Zero;
			if (isDrag)
			{
				rayStart = SingletonManagerBase<TouchManager>.instance.CurrentTouchPos;
			}
			else
			{
				rayStart.x = Screen.width * 0.5f;
				rayStart.y = Screen.height * 0.5f;
			}
			RaycastHit hit;
			if (RayAll(out hit, rayStart))
			{
				newPosition = hit.point;
				hitNormal = hit.normal;
			}
			else
			{
				//we did not hit anything in our den, see if the default ground is there
				Vector2 screenPoint = SharedUtils.Zero;
				screenPoint.x = Screen.width * 0.5f;
				screenPoint.y = Screen.height * 0.5f;

				Ray ray = PlayerCamera.instance.cachedCamera.ScreenPointToRay(screenPoint);
				int layerMask = 0;
				layerMask |= 1 << (GetLayer.DenCollision(false) & 31);		//Walls
				layerMask |= 1 << (GetLayer.DenItemCollision(false) & 31);	//Den Items
				layerMask |= 1 << (GetLayer.DefaultCollision(false) & 31);	//Another Avatars Den
				layerMask |= 1 << (GetLayer.TouchCollision(false) & 31);	//Eye Prompts
				if (Physics.Raycast(ray, out hit, 500, layerMask))
				{
					newPosition = hit.point;
					hitNormal = hit.normal;
				}
				else
				{
					NavMeshHit navHit;
					if (NavMesh.SamplePosition(hit.point, out navHit, 5, NavMesh.AllAreas))
					{
						newPosition = navHit.position;
						hitNormal = navHit.normal;
					}
					else
					{
						Dbg.LogError("Invalid position for spawning: " + inInfo.def.defName + ". This should not happen!");
						yield break;
					}
				}
			}
		}

		GameObject loadingSpiral = (GameObject)SharedUtils.Instance(SingletonManagerBase<WindowManager>.instance.uiActorLoadingPrefab, newPosition, SharedUtils.Identity);
		if (loadingSpiral != null)
		{
			loadingSpiral.transform.localScale = SharedUtils.One * 0.003f;
			loadingSpiral.name = "loadingSpiral: " + purchaseDef.bundleID;
			UI_Actor_LoadingSpiral uiActorLoading = loadingSpiral.GetComponent<UI_Actor_LoadingSpiral>();
			if (uiActorLoading != null)
			{
				uiActorLoading.SetLoadingSpiralActive(true);
			}
		}

		string path = "DenAccessories/" + purchaseDef.bundleID + "/Model/";
		GameObject asset = null;

		Texture assetTex = null;

		DenAccessoryDef denAccDef = (DenAccessoryDef)inInfo.def;
		switch (denAccDef.itemType)
		{
			case DenAccessoryDef.EItemType.FLOORING:
			// The previous flooring is queued as no longer in use before replacing it; if the
			// texture fails to load, flooring still points to the new info while the old one is
			// marked unused.
			if (flooring != null)
			{
				ModifyDenState(flooring, null, false);
			}
			flooring = inInfo;
			yield return StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<Texture>(path, delegate (Texture loadedAsset){ assetTex = loadedAsset;}));

			if (assetTex != null)
			{
				ModifyDenState(flooring, null, true);
				SingletonManagerBase<DenManager>.instance.ChangeFlooring(assetTex, flooring);
			}
			break;
			case DenAccessoryDef.EItemType.WALLPAPER:
			if (wallPaper != null)
			{
				ModifyDenState(wallPaper, null, false);
			}
			wallPaper = inInfo;
			yield return StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<Texture>(path, delegate (Texture loadedAsset) { assetTex = loadedAsset; }));
			if (assetTex != null)
			{
				ModifyDenState(wallPaper, null, true);
				SingletonManagerBase<DenManager>.instance.ChangeWallpaper(assetTex, wallPaper);
			}
			break;
			default:
			GameObject loadedObj = null;
			yield return StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<GameObject>(path, delegate (GameObject loadedAsset){ loadedObj = loadedAsset; }));

			if (loadedObj != null)
			{
				// The instance appears far below the den until its pose is set, so it is not seen
				// at the origin while it loads.
				asset = (GameObject)SharedUtils.Instance(loadedObj, _spawnLocation, SharedUtils.Identity);
				if (asset == null)
				{
					Dbg.LogError("Asset is NULL - Breaking");
					yield break;
				}
			}
			else
			{
				Dbg.Report("loadedObj not found: " + path + ". Breaking");
				yield break;
			}

			DenItem denItemComp = asset.AddComponent<DenItem>();
			denItemComp.SetInfo(inInfo, false, false);

			// Placement waits until DenItem has finished its own setup; positioning before then
			// would be undone or fail.
			while (denItemComp.dataObject == null)
			{
				Dbg.Log("Waiting for denItemComp.dataObject");
				yield return null;
			}
			asset.transform.SplitAllMaterials();

			// Position the den item from the user's (your) perspective. Also rotate the opposite of the normal direction.
			if (inUseCameraSpawn)
			{
				// As at line 979, a normal with y under 0.5 means a wall; wall items are tilted
				// 135 degrees about their right axis, floor items keep the requested yaw.
				if (hitNormal.y < 0.5f)
				{
					newRotation = AllAccessoryRotation(denItemComp, hitNormal);
					newRotation.eulerAngles += denItemComp.transform.TransformDirection(Vector3.right) * 135f;
				}
				else
				{
					newRotation = AllAccessoryRotation(denItemComp, hitNormal);
					newRotation.eulerAngles += denItemComp.transform.up * inEuler.y;
				}
			}
			else
			{
				newRotation.eulerAngles = inEuler;
			}

			while (denItemComp.touchable == null)
			{
				yield return null;
			}
			asset.name = purchaseDef.bundleID;
			asset.transform.position = newPosition;
			asset.transform.rotation = newRotation;

			_denItems.Add(denItemComp);
			if (inHighlight)
			{
				SetDenItem(denItemComp);
			}
			if (inUseCameraSpawn)
			{
				TouchDenItem(_denItem);
				SingletonManagerBase<TouchManager>.instance.SelectTouchable(_denItem.touchable);
				if (isDrag)
				{
					SingletonManagerBase<TouchManager>.instance.SetupDenItemDragOut(denItemComp.touchable);
					DragDenItemStart();
					denItemComp.touchable.TouchDrag();
				}
			}
			break;
		}
		if (asset != null)
		{
			asset.transform.SetLayer(GetLayer.DenItemCollision(false));
		}
		// For flooring and wallpaper asset stays null here, so colour is applied with a null
		// object.
		SharedUtils.ChangeColor(asset, inInfo.color1DefID, inInfo.color2DefID, inInfo.color3DefID, inInfo.color4DefID);
		Destroy(loadingSpiral);
	}

	Quaternion AllAccessoryRotation(DenItem inDenItem, Vector3 inHitNormal)
	{
		// Turns the item so its up axis matches the surface normal, keeping its existing rotation
		// about that axis.
		Quaternion newRot = Quaternion.FromToRotation(inDenItem.transform.up, inHitNormal) * inDenItem.transform.rotation;
		return newRot;
	}
	#endregion


	/// <summary>
	/// Used when selecting an accessory from the UI and spawning it in the player's den
	/// </summary>
	/// <param name="inInfo"></param>
	/// <param name="isDrag"></param>
	/// <returns></returns>
	public IEnumerator External_SpawnDenItemInWorld(DenAccessoryInfo inInfo, bool isDrag)
	{
		Vector3 pos = Avatar_Local.instance.transform.position;
		yield return StartCoroutine(SpawnDenItemInWorld(inInfo, pos, _spawnEuler, true, isDrag, true));
	}

	// Update is called once per frame
	public override void MUpdate()
	{
		base.MUpdate();

		if (SingletonManagerBase<DenManager>.instance == null)
		{
			return;
		}

		if (PlacementObject != null)
		{
			// The highlight shows only while an item is selected.
			SharedUtils.SetActive(PlacementObject, _denItem != null);
		}
		
		SetPlacementObject();

		// Two touches mean a rotate gesture, applied every frame while they last.
		if (TouchManager.TouchCount == 2)
		{
			RotateDenItem(false, false);
		}
	}

	/// <summary>
	/// Only meant for avatar dens (so we can walk over the object)
	/// </summary>
	/// <param name="inDenItem"></param>
	/// <param name="inActive"></param>
	public static void SetMeshColliders(DenItem inDenItem, bool inActive)
	{
		if (inDenItem != null)
		{
			Dbg.Log("SetMeshColliders: " + inDenItem.gameObject.name);
			inDenItem.SetMeshColliders(inActive);
		}
	}

	/// <summary>
	/// Destroys the den item mesh colliders.
	/// </summary>
	/// <param name="inDenItem">In den item.</param>
	public static void DestroyMeshColliders(DenItem inDenItem)
	{
		if (inDenItem)
		{
			Dbg.Log("DestroyMeshColliders: " + inDenItem.gameObject.name);
			inDenItem.DestroyMeshColliders();
		}
	}

	/// <summary>
	/// Given a collider, search for a DenItem attached to the collider and return that
	/// If there is no DenItem, return null
	/// </summary>
	/// <param name="inCollider"></param>
	/// <returns></returns>
	public static DenItem FindDenItemFromCollider(Collider inCollider)
	{
		if (inCollider.attachedRigidbody != null)
		{
			Dbg.Log("FindDenItemFromCollider: " + inCollider.gameObject.name);
			DenItem temp = inCollider.attachedRigidbody.gameObject.GetComponent<DenItem>();
			if (temp != null)
			{
				return temp;
			}
		}
		return null;
	}

	/// <summary>
	/// Check if you can climb the ground item
	/// </summary>
	/// <param name="inDenItem"></param>
	/// <returns></returns>
	public static bool CanClimbGroundItem(DenItem inDenItem)
	{
		if (inDenItem == null)
		{
			Dbg.Log("CanClimbGroundItem (Den Item NULL)");
			return false;
		}

		if (inDenItem.denAccessoryInfo == null)
		{
			Dbg.Log("CanClimbGroundItem (denAccessoryInfo NULL)");
			return false;
		}
		DenAccessoryDef denDef = inDenItem.denAccessoryInfo.def as DenAccessoryDef;
		if (denDef != null && denDef.canClimb && denDef.itemLocation == DenAccessoryDef.EItemLocation.GROUND)
		{
			Vector3 rotation = inDenItem.transform.eulerAngles;
			// Euler angles are in 0 to 360, so a tilt slightly negative reads near 360 and is
			// treated as not climbable.
			bool valid = (rotation.x < 60 && rotation.z < 60);
			return valid;
		}
		return false;
	}

	/// <summary>
	/// What happens when you touch nothing, we do not want a win with this scenario
	/// </summary>
	public void ResetDenItem()
	{
		SetDenItem(null);
	}

	public void On_TappedNothing()
	{
		ResetDenItem();
	}

	/// <summary>
	/// Touch the Den Item and set all the proper flags
	/// </summary>
	/// <param name="inDenItem"></param>
	public void TouchDenItem(DenItem inDenItem)
	{
		SetDenItem(inDenItem);
		SetDenItemCollider(true);
		_canEdit = true;
	}

	/// <summary>
	/// Sets the den item.
	/// </summary>
	/// <param name="inDenItem">In den item.</param>
	void SetDenItem(DenItem inDenItem)
	{
		if (_denItem != inDenItem)
		{
			_denItem = inDenItem;

			if (_denItem != null)
			{
				SingletonManagerBase<AudioManager>.instance.PlaySound("17960");
			}
			else
			{
				SingletonManagerBase<AudioManager>.instance.PlaySound("17959");
			}
		}
	}

	/// <summary>
	/// Converts to a holding state without actually moving it. Useful for rotating items
	/// </summary>
	public void HoldDenItem()
	{
		_isHolding = true;
	}

	/// <summary>
	/// What happens when you start dragging a den item
	/// </summary>
	public void DragDenItemStart()
	{
		SetDenItemCollider(false);
		_canEdit = false;
		_isMoving = true;
		SingletonManagerBase<AudioManager>.instance.PlaySound("18114");
	}

	bool RayAll(out RaycastHit hit, Vector2 inVector)
	{
		Ray ray;
		// A zero vector selects the current touch position and any other value selects the screen
		// centre; the passed coordinates themselves are not used.
		if (inVector != Vector2.zero)
		{
			Vector2 screenPoint = SharedUtils.Zero;
			screenPoint.x = Screen.width * 0.5f;
			screenPoint.y = Screen.height * 0.5f;

			ray = PlayerCamera.instance.cachedCamera.ScreenPointToRay(screenPoint);
		}
		else
		{
			ray = PlayerCamera.instance.cachedCamera.ScreenPointToRay(SingletonManagerBase<TouchManager>.instance.CurrentTouchPos);
		}
		float distance = 200f;
		int layerMask = 0;

		layerMask |= 1 << (GetLayer.DenCollision(false) & 31);
		// Only walls and den items are hit, so the floor or another avatar's den never counts as a
		// placement surface here.
		layerMask |= 1 << (GetLayer.DenItemCollision(false) & 31);

		int firstNonDenItemHit = -1;
		int stackableDenItemHit = -1;

		// RaycastAll gives no order guarantee, so "first" non-den hit means first in the returned
		// array, not nearest.
		RaycastHit[] hits = Physics.RaycastAll(ray, distance, layerMask);

		for (int ii = 0; ii < hits.Length; ii++)
		{
			var curHit = hits[ii];
			DenItem tempItem = curHit.collider.gameObject.GetComponent<DenItem>();
			//some objects like sofas have more than 2 mesh colliders on themselves. Check this sort of situation to allow stacking which needs den items
			if (tempItem == null && curHit.collider.gameObject.transform.parent != null)
			{
				tempItem = curHit.collider.gameObject.transform.parent.GetComponent<DenItem>();
			}
			//Check to see if we hit something that is not a den item, meaning a wall, check for the first instance
			if (tempItem == null)
			{
				firstNonDenItemHit = ii;
			}
			else if (_denItemStub != null)
			{
				DenAccessoryDef tempDenDef = tempItem.denAccessoryInfo.def as DenAccessoryDef;
				DenAccessoryDef denDef = _denItemStub.denAccessoryInfo.def as DenAccessoryDef;
				// Trigger colliders are skipped so items are stacked only on solid surfaces.
				if (tempDenDef.canStackOn && denDef.canStack && !curHit.collider.isTrigger)
				{
					stackableDenItemHit = ii;
					break;
				}
			}
		}

		// Check if we found anything
		if (stackableDenItemHit != -1) // We found a stackable den item, so prioritize it
		{
			hit = hits[stackableDenItemHit];
			return true;
		}
		else if (firstNonDenItemHit != -1) // We found a non den item hit, so return it
		{
			hit = hits[firstNonDenItemHit];
			return true;
		}
		else // We didn't find anything. Fill the hit with a plain raycast and return false
		{
			// The out parameter must be assigned, so a plain raycast fills it; callers must not
			// use the hit when false is returned.
			Physics.Raycast(ray, out hit, distance, layerMask);
			return false;
		}
	}

	#region START DRAG PLACEMENT 	
	/// <summary>
	/// Drags the den item.
	/// </summary>
	public void DragDenItem()
	{
		if (_denItemStub == null)
		{
			return;
		}

		// Layer 0 takes the stub out of the den-item collision layer so raycasts during the drag
		// ignore it.
		_denItemStub.gameObject.transform.SetLayer(0);
		if (TouchManager.TouchCount != 1)
		{
			return;
		}

		RaycastHit rayHit;
		bool validDenHit = RayAll(out rayHit, Vector2.zero);

		if (validDenHit)
		{
			_activeColor = _colorValid;

			Vector3 newPos = rayHit.point;
			Vector3 normalDir = rayHit.normal;
			Quaternion newRot = _denItemStub.transform.rotation;

			DenAccessoryDef itemDef = _denItemStub.denAccessoryInfo.def as DenAccessoryDef;
			DenAccessoryDef.EItemLocation itemLocation = itemDef.itemLocation;
			BoxCollider boxCol = _denItemStub.boxCollider;
			bool onGround = (itemLocation == DenAccessoryDef.EItemLocation.GROUND);

			if (boxCol == null)
			{
				return;
			}

			Vector3 bottomLoc = _denItemStub.transform.position + boxCol.center;
			Vector3 originalNormal = SharedUtils.Zero;

			Vector3 right = _denItemStub.transform.right;
			Vector3 forward = _denItemStub.transform.forward;
			Vector3 up = _denItemStub.transform.up;
			Vector3 down = -up;
			int placeState = 0;

			bool latched = false;

			// Adjust the ray collision to be at the bottom
			bottomLoc += Vector3.down * (boxCol.size.y * 0.5f);

			// Determine rotation
			newRot = AllAccessoryRotation(_denItemStub, normalDir);

			Vector3 currentEuler = _denItemStub.transform.eulerAngles;
			// Have to do it this long way because we're using a Quaternion
			Vector3 desiredEuler = newRot.eulerAngles;
			// A jump of more than 50 degrees on x or z between the current and the surface-aligned
			// rotation is treated as crossing between floor and wall.
			bool transitioningRot = MovingBetweenGroundAndWall(currentEuler, desiredEuler);
			if (transitioningRot)
			{
				Vector3 altEuler = newRot.eulerAngles;
				// A normal whose y is under 0.5 (steeper than 60 degrees from up) counts as a
				// wall; IsOnGround uses the same 0.5 threshold with the opposite sense.
				if (normalDir.y < 0.5f)	// thein between is half
				{
					Dbg.Log("moving from ground to wall");
					if (itemDef.flipWallAlignment)
					{
						Dbg.Log("flipWallAlignment");
						Quaternion tempRot = Quaternion.LookRotation(normalDir);
						altEuler = tempRot.eulerAngles;
					}
					else
					{
						altEuler.x = 90f;
						if (normalDir.x > normalDir.z)
						{
							Dbg.Log("x facing wall");
						}
						else
						{
							Dbg.Log("z facing wall");
						}
					}

				}
				else // from wall to ground
				{
					Dbg.Log("moving from wall to ground");
					// Continuing to use the spawn euler that is hardcoded
					altEuler.y = _spawnEuler.y;
				}
				newRot.eulerAngles = altEuler;
			}

			// Adjust position so items are places where you are looking
			if (itemDef.itemLocation == DenAccessoryDef.EItemLocation.WALL || (int)itemDef.itemLocation == 0)
			{
				if (itemDef.itemLocation == DenAccessoryDef.EItemLocation.WALL || (int)itemDef.itemLocation == 0)
				{
					if (_denItemStub.storePivot == null)
					{
						Dbg.LogError("Store Pivot is missing from: " + _denItemStub.gameObject.name);
					}
					else
					{
						// Wall items are pushed out along their forward axis by the pivot's depth
						// so their back sits on the wall instead of inside it.
						newPos += _denItemStub.transform.forward * Mathf.Abs(_denItemStub.storePivot.localPosition.z);
					}
				}
			}

			bool activeGround = IsOnGround(normalDir);

			// When this global def is missing, neither last-good pose is updated, so a release
			// snaps the item back to its previous pose.
			GlobalDef disabledPlacement = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("28066", true);
			if (disabledPlacement != null)
			{
				// With the flag false, ground items only record a good pose on surfaces facing
				// mostly up; otherwise the highlight turns red and release falls back to the last
				// good pose.
				if (!disabledPlacement.boolValue)
				{
					if (itemDef.itemLocation == DenAccessoryDef.EItemLocation.GROUND)
					{
						if (activeGround)
						{
							_lastGoodGroundPosition = newPos;
							_lastGoodGroundRotation = newRot;
						}
						else
						{
							Dbg.LogWarning($"Cant place {itemDef.defName} on normalDir: {normalDir}");
							_activeColor = _colorInValid;
						}
					}
					else
					{
						_lastGoodGroundPosition = newPos;
						_lastGoodGroundRotation = newRot;
					}
				}
				else
				{
					if (!activeGround && itemDef.flipWallAlignment)
					{
						// With the flag true, wall-aligned items are offset by half their box
						// depth along the surface normal so they do not sink into the wall.
						newPos += normalDir * _denItemStub.boxCollider.size.z * 0.5f;
					}

					_lastGoodGroundPosition = newPos;
					_lastGoodGroundRotation = newRot;
				}
			}

			// The stub always follows the ray even when the pose is rejected; only the real item's
			// final pose is limited to the last good one.
			_denItemStub.transform.position = newPos;
			_denItemStub.transform.rotation = newRot;
		}
		else
		{
			_activeColor = _colorInValid;
		}
	}

	/// <summary>
	/// Given the current euler angle and the desired euler angle, this will output whether the den item is moving between the ground and wall
	/// </summary>
	/// <param name="inCurrentEuler"></param>
	/// <param name="inDesiredEuler"></param>
	/// <returns></returns>
	bool MovingBetweenGroundAndWall(Vector3 inCurrentEuler, Vector3 inDesiredEuler)
	{
		Vector3 difEuler = inDesiredEuler - inCurrentEuler;
		difEuler.x = Mathf.Abs(difEuler.x);
		difEuler.y = Mathf.Abs(difEuler.y);
		difEuler.z = Mathf.Abs(difEuler.z);
		if (difEuler.x > 50f || difEuler.z > 50f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Is the item you are holding on the ground?
	/// </summary>
	/// <param name="inNormalDir"></param>
	/// <returns></returns>
	bool IsOnGround(Vector3 inNormalDir)
	{
		return (inNormalDir.y >= 0.5f);
	}
	#endregion

	#region PLACEMENT OBJECT THINGS
	/// <summary>
	/// Sets the placement object.
	/// </summary>
	void SetPlacementObject()
	{
		if (_denItemStub == null && _denItem == null)
		{
			return;
		}
		Vector3 newPosition = SharedUtils.Zero;
		Quaternion newRotation = SharedUtils.Identity;
		BoxCollider boxCol = null;
		if (_denItemStub != null && _denItemStub.boxCollider != null)
		{
			boxCol = _denItemStub.boxCollider;
			newRotation = _denItemStub.transform.rotation;
			newPosition = _denItemStub.transform.position;
			newPosition += _denItemStub.transform.up * boxCol.center.y;
		}
		else if (_denItem != null && _denItem.boxCollider != null)
		{
			boxCol = _denItem.boxCollider;
			newRotation = _denItem.transform.rotation;
			newPosition = _denItem.transform.position;
			newPosition += _denItem.transform.up * boxCol.center.y;
		}

		// Grab the renderer for the placement object
		if (_placementObjectRenderer == null)
		{
			_placementObjectRenderer = PlacementObject.GetComponent<Renderer>();
		}

		// Change the placement object's color
		if (_placementObjectRenderer != null)
		{
			// The colour is only set when it differs, since reading material creates an instance
			// and writing every frame is avoided.
			Color mainColor = _placementObjectRenderer.material.GetColor("_Color");
			if (mainColor != _activeColor)
			{
				_placementObjectRenderer.material.SetColor("_Color", _activeColor);
			}
		}

		PlacementObject.transform.position = newPosition;
		PlacementObject.transform.rotation = newRotation;
		// The highlight box is scaled to the collider size, so it assumes a unit-sized placement
		// mesh.
		PlacementObject.transform.localScale = boxCol.size;
	}
	#endregion

	/// <summary>
	/// Releases the den item.
	/// </summary>
	public void ReleaseDenItem()
	{
		if (_isMoving)
		{
			SingletonManagerBase<AudioManager>.instance.PlaySound("18115");
		}
		_isHolding = false;
		_isMoving = false;
		_canEdit = true;
		SetDenItemCollider(true);
	}

	#region COLLIDER STUFF + STAKCABLE STUFF
	/// <summary>
	/// Sets the den item collider setting using a stub.
	/// </summary>
	/// <param name="inEnabled">
	/// If set to <c>true</c> in enabled.
	/// </param>
	void SetDenItemCollider(bool inEnabled)
	{
		if (!inEnabled)
		{
			if (_denItem != null && _denItemStub == null)
			{
				// The stub is a clone that stands in for _denItem while dragging; the real item is
				// hidden and only moved to the last good pose on release, so a drag that ends on
				// an invalid spot leaves the item where it last was valid.
				_denItemStub = SharedUtils.Instance(_denItem) as DenItem;	// Lots of components are also copied over from the _denItem - we don't want this, just the transform
				_denItemStub.allowInitialization = false;
				_denItemStub.SetInfo(_denItem.denAccessoryInfo, true, false);
				_denItemStub.gameObject.name = "DenItemStub";

				_denItemStub.transform.rotation = _denItem.transform.rotation;
				_denItemStub.transform.position = _denItem.transform.position;
				_lastGoodGroundPosition = _denItem.transform.position;
				_lastGoodGroundRotation = _denItem.transform.rotation;
				if (_denItemStub.denAccessoryInfo == null)
				{
					Dbg.LogError("NULL _denItemStub.denAccessoryInfo for: " + gameObject.name);
				}
				// The stub's mesh colliders are removed so RayAll does not hit the dragged copy
				// itself and stack it onto its own surface.
				DestroyMeshColliders(_denItemStub);
				SharedUtils.SetActive(_denItem.gameObject, false);
			}
		}
		else
		{
			if (_denItem != null)
			{
				SharedUtils.SetActive(_denItem.gameObject, true);

				DenAccessoryDef itemDef = _denItem.denAccessoryInfo.def as DenAccessoryDef;
				if (itemDef.canStack)
				{
					SetMeshColliders(_denItem, true);
				}
				if (_denItemStub != null)
				{
					_activeColor = _colorValid;
					// Only when a stub existed was the item dragged; _lastGoodGroundPosition and
					// _lastGoodGroundRotation are seeded from the item when the stub is made and
					// then updated by DragDenItem, so an item with no valid drag frame keeps its pose.
					_denItem.transform.position = _lastGoodGroundPosition;
					_denItem.transform.rotation = _lastGoodGroundRotation;
				}

				_denItem.ResetAnimation();
				// Every release records the item's final pose as a pending in-use change, even
				// when it did not move.
				ModifyDenState(_denItem.denAccessoryInfo, _denItem, true);
			}

			// The stub is destroyed after its pose has been copied back; a later drag builds a
			// fresh one, since the creation step only runs when the field is null again.
			if (_denItemStub != null)
			{
				Destroy(_denItemStub.gameObject);
			}
		}
	}

	/// <summary>
	/// Stacks the object onto whatever is fills its physical space.
	/// This only works for things that can be on top of other objects. Tables, chairs, etc.
	/// </summary>
	void StackOntoObject()
	{
		DenAccessoryDef itemDef = _denItem.denAccessoryInfo.def as DenAccessoryDef;
		if (!itemDef.canStack)
		{
			//canceling high stack item
			return;
		}
		// Passing true to GetLayer returns a value used directly as a layer mask here, unlike the
		// shifts in RayAll.
		int layerMask = GetLayer.DenItemCollision(true);
		Vector3 startLoc = _denItem.transform.position;
		// Starting slightly above the item lets the downward ray hit the surface it rests on.
		startLoc.y += 0.05f;
		RaycastHit[] hits = Physics.RaycastAll(startLoc, Vector3.down, 2, layerMask);
		DenItem tempItem = null;

		for (int ii = 0; ii < hits.Length; ii++)
		{
			tempItem = hits[ii].collider.gameObject.GetComponent<DenItem>();
			//some objects like sofas have more than 2 mesh colliders on themselves. Check this sort of situation to allow stacking which needs den items
			if (tempItem == null && hits[ii].collider.gameObject.transform.parent != null)
			{
				tempItem = hits[ii].collider.gameObject.transform.parent.GetComponent<DenItem>();
				// The loop only stops early on a parent match; otherwise tempItem holds the last
				// hit's result, which may be null.
				if (tempItem != null)
				{
					break;
				}
			}
		}
		_denItem.SetParentDenItem(tempItem);
	}
	#endregion

	#region ROTATION OF DEN ITEM
	/// <summary>
	/// Rotates the den item using the item's touchable rotation.
	/// </summary>
	public void RotateDenItem(bool inButton, bool inClockwise=false)
	{
		DenItem thisItem = null;
		if (_denItemStub != null)
		{
			thisItem = _denItemStub;
		}
		else if (_denItem != null)
		{
			thisItem = _denItem;
		}

		if (thisItem == null)
		{
			return;
		}

		Vector3 newPos = thisItem.transform.position;
		// Rotation pivots about the box collider centre in world space rather than the transform
		// origin, so off-centre models spin in place.
		newPos += thisItem.transform.right * thisItem.boxCollider.center.x;
		newPos += thisItem.transform.up * thisItem.boxCollider.center.y;
		newPos += thisItem.transform.forward * thisItem.boxCollider.center.z;

		DenAccessoryDef denDef = thisItem.denAccessoryInfo.def as DenAccessoryDef;
		float itemRot = thisItem.touchable.currentRotation;
		Vector3 axis = thisItem.gameObject.transform.up;
		// Wall-aligned items spin about their forward axis, which faces out of the wall.
		if (denDef.flipWallAlignment)
		{
			axis = thisItem.gameObject.transform.forward;
		}
		if (inClockwise)
		{
			if (inButton)
			{
				// Button presses turn by a fixed 45 degrees; two-finger gestures use the
				// touchable's current rotation amount each frame.
				thisItem.gameObject.transform.RotateAround(newPos, axis, 45);
			}
			else
			{
				thisItem.gameObject.transform.RotateAround(newPos, axis, itemRot);
			}
		}
		else
		{
			if (inButton)
			{
				thisItem.gameObject.transform.RotateAround(newPos, axis, -45);
			}
			else
			{
				thisItem.gameObject.transform.RotateAround(newPos, axis, -itemRot);
			}
		}
		// Rotating the stub records its pose now; the later release overwrites it with the real
		// item's final pose.
		ModifyDenState(thisItem.denAccessoryInfo, thisItem, true);
	}
	#endregion 

	/// <summary>
	/// Removes the den item from the den and marks it as no longer in use.
	/// </summary>
	/// <param name="inDenItem">In den item.</param>
	public void RemoveAccessory(DenItem inDenItem)
	{
		SingletonManagerBase<TouchManager>.instance.SelectTouchable(null);
		_denItems.Remove(inDenItem);
		UnityEngine.Object.Destroy(inDenItem.gameObject);
		// The pose is read from an object already queued for destruction; Unity destroys it at the
		// end of the frame, so its transform is still readable here.
		ModifyDenState(inDenItem.denAccessoryInfo, inDenItem, false);
	}
}
