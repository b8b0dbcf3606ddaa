using System;

/// <summary>
/// A special key of the game's keyboard: the skin icon its face shows, and the texture that shows
/// it. KeyboardManager.ApplyActiveSkin puts the active skin's texture for skinIconID on icon.
/// </summary>
[Serializable]
public partial class KeyboardKeyInfo
{
	public KeyboardSkinID skinIconID;
	public UITexture icon;
}
