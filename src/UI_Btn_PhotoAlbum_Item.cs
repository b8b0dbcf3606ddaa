/*
 * A thumbnail in the photo album window, bound by index to one slot of the JamCam picture roll. An
 * index of -1 marks an empty slot that loads no picture and can never stay selected. A click
 * focuses the photo in default mode or toggles its selection in delete mode. Each selection change
 * is mirrored into the window's selected-item list.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_PhotoAlbum_Item : ManagedBehaviour
{
	private int _index = -1;
	public int index
	{
		get{return _index;}
	}
	public UITexture texturePhoto;
	public GameObject groupSelected;

	public bool isSelected;

	private	UI_Window_PhotoAlbum mainWindow;

	public GameObject groupLoading;
	
	public void Setup(UI_Window_PhotoAlbum inWindow, int inIndex)
	{
		mainWindow = inWindow;
		_index = inIndex;
		name = "Photo_" + _index;
		
		if(_index == -1)
		{
			return;
		}
		
		// The shared activePhotos counter rises only when the texture changes to a non-null
		// picture, so repeating Setup with the same index does not count the photo twice.
		if(texturePhoto.mainTexture != UI_Window_JamCam.pictureRoll[_index])
		{
			texturePhoto.mainTexture = UI_Window_JamCam.pictureRoll[_index];
		
			if(texturePhoto.mainTexture != null)
			{
				UI_Window_PhotoAlbum.activePhotos++;
			}
		}
	}

	public void BtnClicked()
	{
		// Slots without a picture ignore clicks in every mode.
		if(texturePhoto.mainTexture == null)
		{
			return;
		}
		
		switch(mainWindow.mode)
		{
			case UI_Window_PhotoAlbum.AlbumMode.Default:
				mainWindow.FocusImage(texturePhoto.mainTexture);	
			break;
			case UI_Window_PhotoAlbum.AlbumMode.Delete:
				SetSelected(!isSelected);
			break;
		}
	}
	
	public void SetSelected(bool inBool)
	{
		bool isSet = inBool;
		
		if(_index == -1)
		{
			isSet = false;
		}
		
		SharedUtils.SetActiveUI(groupSelected, isSet);
		UIUtils.PlayTweenGroup(gameObject, 12);
		isSelected = isSet;
		
		if(isSet)
		{
			mainWindow.AddToSelectedItemList(this);
		}
		else
		{
			mainWindow.RemoveFromSelectedItemList(this);
		}
	}
	
	public void Loading(bool inBool)
	{
		SharedUtils.SetActiveUI(groupLoading, inBool);
	}
}
