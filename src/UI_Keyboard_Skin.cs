/*
 * ScriptableObject asset holding a keyboard skin's atlas, key colors and a list that maps skin IDs
 * to textures, with a lookup that falls back to a default texture.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenuAttribute(menuName= "Keyboard/Skin", fileName="UI_Keyboard_Skin", order=100)]
public class UI_Keyboard_Skin : ScriptableObject
{
	public UIAtlas	skinAtlas;
	public Texture2D		defaultSkinEntry;
	public Color		colorKeyDefault;
	public Color		colorKeyPressed;
	public Color		colorInlineInputText;
	public Color		colorKeyOutline;
	
	public List<KeyboardSkinEntry> skinEntries = new List<KeyboardSkinEntry>();
	
	public Texture2D GetTextureForSkinID(KeyboardSkinID inSkinID)
	{
		// Linear scan returns the first entry whose skinID matches, so with duplicate IDs the
		// earlier entry wins; a miss logs an error and returns defaultSkinEntry.
		for(int i = 0; i < skinEntries.Count; ++i)
		{
			if(skinEntries[i].skinID == inSkinID)
			{
				return skinEntries[i].texture;
			}
		}
		
		Dbg.LogError("Keyboard skin: " + name + " missing entry for skinID: " + inSkinID.ToString());
		return defaultSkinEntry;
	}
	
} // class UI_Keyboard_Skin
