using UnityEngine;

/// <summary>
/// One texture of a keyboard skin and the key face it is for.
/// </summary>
[System.Serializable]
public partial class KeyboardSkinEntry
{
	public KeyboardSkinID skinID;
	public Texture2D texture;
}
