/*
 * Makes the local avatar slide along the path named by slideID, either when the avatar's own
 * collider enters this object's trigger or when the button is clicked.
 */
using System;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_InteractiveButtonSlide : ManagedBehaviour
{
	public String slideID = string.Empty;
	
	void OnTriggerEnter(Collider inCollider)
	{
		// Colliders from any other object are ignored.
		if (Avatar_Local.instance != null && inCollider.gameObject == Avatar_Local.instance.gameObject)
			Avatar_Local.instance.Slide(slideID);
	}
	
	public void BtnClicked()
	{
		Avatar_Local.instance.Slide(slideID);
	}
}
