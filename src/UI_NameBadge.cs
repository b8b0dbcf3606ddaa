/*
 * Component holding a reference to the UILabel that shows a name badge.
 */
using UnityEngine;
[ManagedBehaviourManager("WindowManager")]

public class UI_NameBadge : ManagedBehaviour 
{

	public UILabel 	labelNameBadge;

	public void OpenBuddyCard()
	{
	}
	

}// class UI_NameBadge
