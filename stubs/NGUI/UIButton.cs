// Replacement for the NGUI library's UIButton: written from the game's calls, not from the
// library's source. A button can be turned off with isEnabled; when it receives the OnClick
// message (see UICamera.Click) it executes its onClick delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick delegates are running.</summary>
	public static UIButton current;

	// Not copied by Instantiate, so a copy never shares its delegate list with the original.
	[System.NonSerialized] public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool _isEnabled = true;

	/// <summary>Whether the button takes clicks: the component is enabled and the button is not switched off.</summary>
	public bool isEnabled { get { return enabled && _isEnabled; } set { _isEnabled = value; } }

	void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = previous; }
	}
}
