/*
 * A name-bar choice in the name-badge window. Setup applies a definition's sprite and label color.
 * Each enable fills the label with the current avatar's localized name, and a click passes the
 * stored definition to the window.
 */
using UnityEngine;
using System.Collections;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_NameBadge_Bar : ManagedBehaviour 
{	
	private UI_Window_NameBadge panelNameBadge = null;
	
	private NameBadgeDef _def;
	
	public UISprite textureBar;
	public UILabel label;
	
	public void Setup(NameBadgeDef inDef, UI_Window_NameBadge inWindow)
	{
		_def = inDef;
		textureBar.spriteName = inDef.assetName;
		label.color = inDef.labelColor;
		panelNameBadge = inWindow;
	}
	
	public override void MOnEnable()
	{
		base.MOnEnable ();
		
		SetAvatarNameLabel();
	}
	
	public void BtnClicked()
	{
		Dbg.Log("Bar Clicked!");
		if (panelNameBadge != null) panelNameBadge.SetNameBarTexture(_def);
	}
	
	public void SetAvatarNameLabel()
	{
		GCR.instance.StartCoroutine(SetName());
	}
	
	private IEnumerator SetName()
	{
		// Polls once per frame until both the user and its current avatar info exist, so the label
		// is only filled once a name can be read.
		while(UserInfo.Me.User == null || UserInfo.Me.User.CurrentAvInfo == null)
		{
			yield return null;
		}
		
		label.text = UserInfo.Me.User.CurrentAvInfo.LocalizedName;
	}
}
