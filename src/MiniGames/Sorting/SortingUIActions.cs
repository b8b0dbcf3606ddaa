/*
 * Handles popup buttons for the sorting game: both buttons unpause it, and green also exits.
 */
using UnityEngine;


namespace MiniGames.Sorting
{
	// Sorting
	
	public class SortingUIActions : MiniGameUIActions
	{
		/// <summary>
		/// Both are looked up in Start, and _ui is set only when the game manager exists.
		/// </summary>
		SortingGameManager _game;
		SortingUIManager _ui;
		
		void Start()
		{
			_game = MiniGameBase<SortingGameManager>.instance;
			
			if (_game)
			{
				_ui = _game.uiManager;
			}				
		}
		
		void PopupClosed()
		{
			if (_game) _game.UnPause();
		}
		
		
		// Overrides
		
		public override void ButtonGreen (MiniGamePopupType inType)
		{
			PopupClosed();
			_game.ExitGame();
		}
		
		public override void ButtonRed (MiniGamePopupType inType)
		{
			PopupClosed();
		}
	}
}
