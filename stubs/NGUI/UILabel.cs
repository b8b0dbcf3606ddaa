// Replacement for the NGUI library's UILabel: written from the game's calls, not from the
// library's source. A label holds its text, colour, gradient flag and overflow method.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string _text = "";
	public bool applyGradient;
	public Overflow overflowMethod = Overflow.ShrinkContent;

	/// <summary>The text; null is kept as an empty text.</summary>
	public string text { get { return _text; } set { _text = value ?? ""; } }
}
