/*
 * Overrides the popup button handlers. Start, the green button and the red button do nothing, and
 * the X button passes straight to the base handling.
 */
using UnityEngine;
using MiniGames.PhantomBlast;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastUIEventHandler : MiniGameUIActions 
	{
		// Use this for initialization
		public new void Start () 
		{
		
		}

		public override void ButtonGreen (MiniGamePopupType inType)
		{

		}
		
		public override void ButtonRed (MiniGamePopupType inType)
		{

		}

		public override void ButtonX(MiniGamePopupType inType)
		{
			base.ButtonX(inType);
		}
	}
}
