// Replacement for the NGUI library's UIWidget: written from the game's calls, not from the
// library's source. A widget holds its colour, alpha and size; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public float alpha { get { return color.a; } set { color.a = value; } }
}
