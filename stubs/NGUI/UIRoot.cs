// Replacement for the NGUI library's UIRoot: written from the game's calls, not from the
// library's source. The root of a UI holds how it scales to the screen and its manual height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, FixedSize }

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualHeight = 720;
}
