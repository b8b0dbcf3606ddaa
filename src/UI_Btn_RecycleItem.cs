/*
 * An entry in the recycle window for one purchased item. Setup reads the recycle flag, the name
 * and the recycle price from the item's purchasable definition. MUpdate watches the background
 * widget's visibility. When the widget becomes visible, Show builds a model or avatar under a
 * fresh attachment object; when it becomes hidden, Hide destroys that object, so only visible
 * entries hold models. A click recycles the item directly, or in batch mode toggles it in the
 * window's recycle list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_RecycleItem : ManagedBehaviour
{
	public UITexture m_icon;
	private PurchasedItemInfo _itemInfo;
	
	public PurchasedItemInfo itemInfo
	{
		get { return _itemInfo; }
	}
	
	public GameObject loading;
	public UIButton	button;
	
	private bool _isVisible = false;
	private GameObject _attachGameObject;
	
	public UIWidget background;
	public Transform avatarParent;

	public UILabel labelItemName;

	//Logic Flags
	public GameObject groupIsInteractive;
	public GameObject groupIsSet;
	public GameObject groupIsSocial;
	
	public GameObject groupCantRecycle;
	
	private bool _canRecycle = false;
	public bool CanRecycle
	{
		get{return _canRecycle;}	
	}
	
	//Mode Group
	public GameObject groupSelected_ON;
	public GameObject groupSelected_OFF;
	
	private bool _selected = false;
	

	public UILabel labelRecyclePrice;
	public GameObject groupRecyclePrice;
	public int recycleCost = 0;
	
	public int		index = 0;
	
	public void Setup(PurchasedItemInfo inInfo, int itemIndex)
	{
		index = itemIndex;
		
		_itemInfo = inInfo;
		
		PurchasableDef def = inInfo.def as PurchasableDef;

		// For a non-purchasable definition, Setup stops here with the label, price and groups left
		// unset, and CanRecycle stays false.
		if (def == null)
			return;
		
		PurchasableDef purchasable = inInfo.def as PurchasableDef;
		_canRecycle = purchasable.canRecycle;
		
		string name = string.Empty;
		
		// Avatars show their own localized name, while every other item looks up its definition's
		// localized name.
		if(inInfo is ActorInfo)
		{
			ActorInfo actorInfo = inInfo as ActorInfo;
			name = actorInfo.LocalizedName;
		}
		else
		{
			name = LocalizationChartData.GetString(def.localizedNameID);
		}
		
		labelItemName.text = name;
		// Set gameobject name for 3d text creator...
		gameObject.name = name;
		
		// Exactly one of the two groups is shown: the can't-recycle marker or the price.
		SharedUtils.SetActiveUI(groupCantRecycle, (!_canRecycle));
		SharedUtils.SetActiveUI(groupRecyclePrice, _canRecycle);
		
		recycleCost = purchasable.storeRecycleValue;
		string cost = SharedUtils.FormatNumber(recycleCost);
		labelRecyclePrice.text = cost;
	}
	
	public override void  MUpdate ()
	{
		base.MUpdate ();
		
		// Only a change in visibility acts, so a background that stays visible does not restart
		// Show on every frame.
		bool visible = background.isVisible;
		if(_isVisible != visible)
		{
			if(visible) StartCoroutine(Show());
			else 		Hide();
			
			_isVisible = visible;
		}
	}
	
	private void SpawnAttachPoint(bool isAvatar = false)
	{
		// Does nothing if an attachment already exists, so the isAvatar choice only affects a
		// newly made one. Avatars go under avatarParent and other items under this button, and the
		// new object takes its parent's layer.
		if(_attachGameObject == null)
		{
			_attachGameObject = new GameObject("Attachment");
			if (isAvatar)
			{
				_attachGameObject.transform.parent = avatarParent;
			}
			else
			{
				_attachGameObject.transform.parent = gameObject.transform;
			}
			_attachGameObject.transform.localPosition = SharedUtils.Zero;
			_attachGameObject.transform.localRotation = SharedUtils.Identity;
			_attachGameObject.transform.localScale = SharedUtils.One;

			SharedUtils.SetLayerRecursively(_attachGameObject, _attachGameObject.transform.parent.gameObject.layer);
		}
	}
	
	private IEnumerator Show()
	{

		// When an attachment survived from earlier, loading is skipped and the existing object is
		// simply activated.
		if(_attachGameObject == null)
		{
			Loading(true);

			DenRoomItemInfo				denInfo = _itemInfo as DenRoomItemInfo;
			DenAccessoryInfo			denAccInfo = _itemInfo as DenAccessoryInfo;
			AvatarAccessoryInfo			avatarAccInfo = _itemInfo as AvatarAccessoryInfo;
			ActorInfo					avatarInfo = _itemInfo as ActorInfo;
			ActorBase 					avatarSpawned = null;
			
			// The attachment is created before loading so the model or avatar has a parent to
			// spawn into.
			SpawnAttachPoint(avatarInfo != null);

			if(denInfo != null)
			{
				// Den room items pass the same fixed "-1" for all four color IDs, while the
				// accessory branches below pass the item's own color IDs.
				yield return GCR.instance.StartCoroutine(
					SharedUtils.GetModel(	_attachGameObject,
											m_icon,
											denInfo.def,
											"-1",
											"-1",
											"-1",
											"-1",
											true,
											true,
											true));
			}
			else if (avatarInfo != null)
			{
				yield return GCR.instance.StartCoroutine(SharedUtils.SpawnAvatar(avatarInfo, _attachGameObject.transform, false, true, delegate(ActorBase spawnedAvatar) {
					avatarSpawned = spawnedAvatar;
				}));
				// Keeps yielding until the spawn callback has delivered an avatar.
				while (avatarSpawned == null)
				{
					yield return null;
				}
			}
			else if(denAccInfo != null)
			{
				yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(_attachGameObject, m_icon, denAccInfo.def, denAccInfo.color1DefID, denAccInfo.color2DefID, denAccInfo.color3DefID, denAccInfo.color4DefID, true, true, true));
			}
			else if(avatarAccInfo != null)
			{
				yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(_attachGameObject, m_icon, avatarAccInfo.def, avatarAccInfo.color1DefID, avatarAccInfo.color2DefID, avatarAccInfo.color3DefID, avatarAccInfo.color4DefID, true, true, true));
			}
			else
			{
				Dbg.LogError("UI_Btn_RecycleItem not setup");
			}
			
			Loading(false);
			
			// The window is told about every finished load, whether or not a model was found.
			if(UI_Window_RecycleItem.instance != null)
			{
				UI_Window_RecycleItem.instance.IncreaseRecycleItemsCycled();
			}
			
			// The entry may have become hidden during the load, and in that case the newly built
			// attachment is destroyed rather than kept.
			if(!_isVisible)
			{
				Destroy(_attachGameObject);
			}
		}
		
		SharedUtils.SetActive(_attachGameObject, true);
	}
	
	private void Hide()
	{
		if(_attachGameObject != null)
		{
			Destroy(_attachGameObject);
		}
	}
	
	public void BtnClicked_Recycle()
	{
		// An item that cannot recycle shows the same popup as the definition check further down.
		if(!_canRecycle)
		{
			Dbg.LogWarning("Cannot recycle: " + _itemInfo.def.defName);
			
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("21821"), LocalizationChartData.GetString("18154"));
			return;
		}
		
		PurchasableDef purchasable = _itemInfo.def as PurchasableDef;
		
		if (purchasable != null && purchasable.canRecycle)
		{
			Dbg.Log("BtnClicked_Recycle");
			
			if(UI_Window_RecycleItem.instance != null)
			{
				// REGULAR MODE:
				if(UI_Window_RecycleItem.instance.mode != UI_Window_RecycleItem.RecycleMode.BATCH)
				{
					UI_Window_RecycleItem.instance.BtnClicked_RecycleAccessory(this, _itemInfo);
				}
				// BATCH ITEM MODE:
				else
				{
					// In batch mode the flag is flipped and reported to the window first, then
					// SetSelected updates the visuals and stores the same value again.
					_selected = !_selected;
					UI_Window_RecycleItem.instance.ModifyRecycleList(this, _selected);
					
					SetSelected(_selected);
				}
			}
		}
		else
		{
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("21821"), LocalizationChartData.GetString("18154"));
		}
	}
	
	private void Loading(bool inLoading)
	{
		SharedUtils.SetActiveUI(loading, inLoading);
		// The button is disabled for as long as a model is loading, so clicks are ignored
		// meanwhile.
		button.isEnabled = !(inLoading);
	}
	
	public void SetSelected(bool inValue)
	{
		_selected = inValue;
		
		SharedUtils.SetActiveUI(groupSelected_OFF, !inValue);
		SharedUtils.SetActiveUI(groupSelected_ON, inValue);

		if (inValue)
		{
			// Selected entries get a tinted icon, and deselecting returns the icon to white.
			m_icon.color = SharedUtils.SetColor(171, 220, 225);
		}
		else
		{
			m_icon.color = Color.white;
		}
	}
}
