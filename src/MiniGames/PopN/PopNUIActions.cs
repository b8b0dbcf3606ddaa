/*
 * Answers mini-game popup buttons: both buttons unpause the PopN game, and the green one then
 * exits it through ExitGame.
 */
using UnityEngine;

namespace MiniGames.PopN
{
	public class PopNUIActions : MiniGameUIActions 
	{	
		PopNGameManager _game;
		
		void Start()
		{
			_game = MiniGameBase<PopNGameManager>.instance;
		}
		
		void PopupClosed()
		{
			_game.UnPause();
		}
		
		public override void ButtonGreen(MiniGamePopupType inType)
		{
			PopupClosed();
			_game.ExitGame();					
		}
		
		public override void ButtonRed(MiniGamePopupType inType)
		{
			PopupClosed();
		}
	}
}
