// Replacement for the TextureScale script (resizes a Texture2D in place): written from the game's
// calls, not from the script's source.
using UnityEngine;

/// <summary>Resizes a texture in place.</summary>
public static class TextureScale
{
	/// <summary>
	/// Nearest-neighbour resize: each new pixel takes the old pixel it falls on. The texture takes
	/// the new size through LoadImage, the one call that resizes a texture in place.
	/// </summary>
	public static void Point(Texture2D tex, int newWidth, int newHeight)
	{
		int width = tex.width, height = tex.height;
		Color[] source = tex.GetPixels();
		Color[] scaled = new Color[newWidth * newHeight];
		for (int y = 0; y < newHeight; y++)
			for (int x = 0; x < newWidth; x++)
				scaled[y * newWidth + x] = source[(y * height / newHeight) * width + x * width / newWidth];
		Texture2D resized = new Texture2D(newWidth, newHeight, TextureFormat.RGB24, false);
		resized.SetPixels(scaled);
		tex.LoadImage(resized.EncodeToPNG());
		tex.Apply();
	}
}
