// Replacement for the NGUI library's UIProgressBar: written from the game's calls, not from the
// library's source. The bar holds its value between 0 and 1.
using UnityEngine;

public class UIProgressBar : UIWidget
{
	float _value;

	public float value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
}
