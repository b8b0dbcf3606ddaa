// Replacement for the NGUI library's UITexture: written from the game's calls, not from the
// library's source. A texture widget holds its texture and can size itself to it.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;

	/// <summary>Sizes the widget to its texture's pixels, when it has a texture with a size.</summary>
	public override void MakePixelPerfect()
	{
		if (mainTexture == null || mainTexture.width <= 0 || mainTexture.height <= 0) return;
		width = mainTexture.width;
		height = mainTexture.height;
	}
}
