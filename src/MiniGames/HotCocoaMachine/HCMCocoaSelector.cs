/*
 * Forwards a cocoa choice to the game manager and hides the selector; calls while it is not
 * showing are ignored.
 */
using UnityEngine;

namespace MiniGames.HotCocoaMachine
{
	public class HCMCocoaSelector : MiniGames.HotCocoaMachine.HCMSelector<HCMCocoaSelector>
	{
		public enum CocoaType
		{
			Brown = 0,
			DarkBrown,
			White
		}
		
		public void Selected(CocoaType inType)
		{
			if (IsShowing == false)
				return;
			
			HCMGameManager gameManager = MiniGames.MiniGameBase<HCMGameManager>.instance;
			if (gameManager){
				gameManager.CocoaSelected(inType);
			}
			
			Hide ();
		}
	}
}
