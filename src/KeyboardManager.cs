using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The kinds of custom keyboard layout.
/// </summary>
public enum KeyboardType
{
	Default,
	Chat
}

/// <summary>
/// The game's own on-screen keyboard, used instead of the device's where one is in the scene.
/// </summary>
public class KeyboardManager : SingletonManagerBase<KeyboardManager>
{
	public static KeyboardType layoutType;

	public static bool CustomKeyboardAvailable
	{
		get { return instance != null; }
	}

	public GameObject chatchatKeyboardBackground;
	public UI_Keyboard_Skin activeSkin;
	public List<KeyboardKeyInfo> specialKeys = new List<KeyboardKeyInfo>();

	public bool IsOpen { get; private set; }

	/// <summary>
	/// Puts the active skin's texture for each special key's icon on that key.
	/// </summary>
	public void ApplyActiveSkin()
	{
		for (int i = 0; i < specialKeys.Count; i++)
		{
			specialKeys[i].icon.mainTexture = activeSkin.GetTextureForSkinID(specialKeys[i].skinIconID);
		}
	}

	public void Close()
	{
		IsOpen = false;
	}
}
