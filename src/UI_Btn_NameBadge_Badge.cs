/*
 * A badge choice in the name-badge window. Setup shows a badge texture at its native pixel size,
 * and UpdateColor tints the badge and its background with a definition's default color. A click
 * rotates the window's badge and hands it this texture.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_NameBadge_Badge : ManagedBehaviour 
{
	private UI_Window_NameBadge panelNameBadge = null;
	
	public UITexture textureBadge;
	public UITexture textureBg;
	
	public void Setup(Texture inTexture, UI_Window_NameBadge inWindow)
	{
		textureBadge.mainTexture = inTexture;
		textureBadge.MakePixelPerfect();
		panelNameBadge = inWindow;
	}
	
	public void UpdateColor(NameBadgeDef inDef)
	{
		textureBadge.color = inDef.defaultColor;
		textureBg.color = inDef.defaultColor;
	}
	
	public void BtnClicked()
	{
		panelNameBadge.RotateBadge();
		panelNameBadge.SetNameBadgeTexture(textureBadge.mainTexture);
		Dbg.Log("Badge Clicked!");
	}
}
