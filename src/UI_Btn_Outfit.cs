/*
 * A slot in the avatar clothing window that is either a saved outfit or an add-new button, chosen
 * by mode. In set mode, Setup labels the slot by index and replaces its preview avatar with a copy
 * of the current avatar that carries this outfit's accessories. Clicking a set-mode slot marks it
 * selected in the window and re-dresses the viewer's player with those accessories. In add mode, a
 * click asks the window to spawn another outfit button. Deleting hands the index back to the
 * window.
 */
using UnityEngine;
using System.Collections.Generic;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_Outfit : ManagedBehaviour
{
	public enum MODE
	{
		set,
		add
	}
	
	public MODE				mode = MODE.set;
	
	public GameObject		groupSet;
	public GameObject		groupAdd;
	public UILabel			label;
		
	public Transform		avatarParent;

    public GameObject groupSelected;

	public GameObject		groupLoading;

	private UI_Window_AvatarClothing		_clothingWindow;
	
	private List<AvatarAccessoryInfo>		_accessories;
	
	private ActorBase						_spawnedAvatar;
	public ActorBase						spawnedAvatar
	{
		get { return _spawnedAvatar; }
	}
	
	//flags
	public bool								avatarLoaded{get;private set;}

	private int				_index;
	public int index
	{
		get{return _index;}
		set{_index = value;}
	}
	
	public override void MUpdate ()
	{
		base.MUpdate ();
		// Runs every frame, so changing mode after Setup switches the visible group without any
		// other call.
		SharedUtils.SetActive(groupSet, mode == MODE.set);
		SharedUtils.SetActiveUI(groupAdd, mode == MODE.add);
	}
	
	public void Setup(UI_Window_AvatarClothing inWindow, MODE inMode, int Index, List<AvatarAccessoryInfo> inAccessories)
	{
		mode = inMode;
		_clothingWindow = inWindow;
		_accessories = inAccessories;
		_index = Index;
		
		switch(mode)
		{
		case MODE.set:
			UpdateName(_index);
			
			// The earlier preview is destroyed first, so calling Setup again on a set slot leaves
			// one avatar, not two.
			DestroyAvatar();
			SpawnAvatar();
			break;
		case MODE.add:
			break;
		}
	}
	
	public void BtnClicked_Outfit ()
	{
		if(mode == MODE.add)
		{
			_clothingWindow.SpawnOutfitButton();
		}
		else if(mode == MODE.set)
		{
			_clothingWindow.SetSelectedOutfit(this);
			
			// All attach points are cleared first, so the player ends up with only this outfit's
			// accessories. Each accessory attaches in its own coroutine.
			UI_AvatarViewer.instance.spawnedPlayer.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
			
			for(int i = 0; i < _accessories.Count; i++)
			{
				GCR.instance.StartCoroutine(UI_AvatarViewer.instance.spawnedPlayer.AttachAccessoryWithInfo(_accessories[i], null, true));
			}
		}
	}
	
	public void BtnClicked_DeleteOutift ()
	{
		//Let the Parent Window Handle removing this outfit.
		_clothingWindow.DeleteOutfit(_index);
	}

	public void UpdateName(int inIndex)
	{
		switch(mode)
		{
		case MODE.set:
			// For index 2 the label reads "Outfit 2". Add-mode slots keep their existing label.
			label.text = "Outfit " + inIndex;
			break;
		}
	}

    public void SetSelected(bool inBool)
    {
        SharedUtils.SetActiveUI(groupSelected, inBool);
    }
	
	public void DestroyAvatar()
	{
		if(_spawnedAvatar != null)
		{
			Destroy(_spawnedAvatar.gameObject);
			
			_spawnedAvatar = null;
			
			avatarLoaded = false;
		}
	}
	
	public void SpawnAvatar()
	{
		ActorInfo info = UserInfo.Me.User.CurrentAvInfo.Clone();
		_spawnedAvatar = AvatarManager.CreateAvatarNow("22087", info, Vector3.zero, Quaternion.identity, delegate(ActorInfo createdInfo) {
			// FX on the preview are switched off inside the creation callback.
			_spawnedAvatar.transform.SetActiveFXRecursively(false);
		});

		// Attach it to the avatar parent
		_spawnedAvatar.transform.parent = avatarParent;
		// Resets the local transform and copies the parent's layer, so the preview sits at
		// avatarParent's origin on the same layer.
		_spawnedAvatar.transform.localPosition = SharedUtils.Zero;
		_spawnedAvatar.transform.localRotation = SharedUtils.Identity;
		_spawnedAvatar.transform.localScale = SharedUtils.One;
		_spawnedAvatar.transform.SetLayer(avatarParent.gameObject.layer);
		
		// The outfit's accessories are assigned as overrides after the avatar has been created and
		// parented.
		_spawnedAvatar.overrideAccessories = _accessories;
	}	
}
