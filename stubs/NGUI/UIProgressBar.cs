// Replacement for the NGUI library's UIProgressBar: written from the game's calls, not from the
// library's source. The bar holds its value between 0 and 1 and runs its onChange delegates when
// the value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange delegates are running.</summary>
	public static UIProgressBar current;

	// Not copied by Instantiate, so a copy never shares its delegate list with the original.
	[System.NonSerialized] public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float _value;

	public float value
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == _value) return;
			_value = v;
			UIProgressBar previous = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = previous; }
		}
	}
}
