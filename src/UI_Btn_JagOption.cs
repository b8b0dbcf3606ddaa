using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using FENSANOR.NGUI;

/// <summary>
/// Base for one selectable mail-card image; the window passes in its def ID and index through
/// Setup.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public abstract class UI_Btn_JagOption : ManagedBehaviour
{
    //*****************************************************************************
    #region REFERENCES
    
	public UITexture textureJagImage;
	public UISprite textureJagImageSelected;
	public GameObject groupLoading;						// Used while the image is downloading

	public string defId;								// Needed for loading the img locally

	public Color textureSelectedColorTint = Color.white;// CALI-520 - The sprite image sometimes wouldn't show up correctly over the picture

	protected UI_Window_Mail_Compose mailComposeWindow;	// This is the parent window

	private int _number = 0;

	public int Number
	{
		get
		{
			return _number;
		}
	}

	#endregion

	public void Setup(UI_Window_Mail_Compose inMailComposeWindow, string inDefId, int inIndex)
	{
		Dbg.Log("UI_Btn_JagOption: " + inDefId + "");
		Loading(true);
		SetSelected(false);
		
		mailComposeWindow = inMailComposeWindow;
		defId = inDefId;

		// Runs on the shared coroutine runner, so loading goes on even if this object is disabled,
		// and it waits until the texture object is active in the hierarchy.
		GCR.instance.StartCoroutine(LoadJagTexture());

		// Number is set only after the load starts; a callback that fired immediately would still
		// see the previous index.
		_number = inIndex;
	}

	private IEnumerator LoadJagTexture()
	{
		while (textureJagImage.gameObject.activeInHierarchy == false)
		{
			yield return null;
		}
		
		SharedUtils.SetIconUsingImageDefID(defId, this.textureJagImage, SharedUtils.EImageQuality.LQ, JagTextureLoadedLQ, true);
	}

	// This will never be called for the default images since they are preloaded
	private void JagTextureLoadedLQ()
	{
		textureJagImageSelected.color = textureSelectedColorTint;

		PixelPerfect();
		Loading(false);		

		// If the downloaded textures happens after the default choice was selected events have to be triggered to replace current object
		if (this == mailComposeWindow.currentBackground)
		{
			mailComposeWindow.BtnClicked_JagImage(this as UI_Btn_JagImage);
		}
		else if (this == mailComposeWindow.currentStamp)
		{
			mailComposeWindow.BtnClicked_JagStamp(this as UI_Btn_JagStamp);
		}		
	}

	private void PixelPerfect()
	{
		textureJagImage.MakePixelPerfect();
	}

	public void SetSelected(bool inBool)
	{
		SharedUtils.SetActiveUI(textureJagImageSelected.gameObject, inBool);
	}

	public void Loading(bool inBool)
	{
		SharedUtils.SetActiveUI(groupLoading, inBool);
	}

	public void ClearTextures()
	{
		// The reference is cleared before unloading so the widget never draws a texture that has
		// already been unloaded.
		Texture tempTex = textureJagImage.mainTexture;
		textureJagImage.mainTexture = null;

		if (tempTex != null)
		{
			SharedUtils.Unload(tempTex);
		}
	}
}
