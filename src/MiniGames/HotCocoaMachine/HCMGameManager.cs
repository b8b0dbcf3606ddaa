using UnityEngine;

namespace MiniGames.HotCocoaMachine
{
	/// <summary>
	/// The hot cocoa machine: the player picks a cup and its colour, then the cocoa; the drink is
	/// then made.
	/// </summary>
	public partial class HCMGameManager : MiniGameBase<HCMGameManager>
	{
		public HCMCupSelector cupSelector;
		public HCMCocoaSelector cocoaSelector;

		private int _cupIndex;
		private int _cupColorIndex;
		private HCMCocoaSelector.CocoaType _cocoaType;

		public override void MStart()
		{
			base.MStart();
			StartGame();
		}

		/// <summary>
		/// A new drink: the cup selector starts over and comes in.
		/// </summary>
		public override void StartGame()
		{
			base.StartGame();
			cupSelector.Restart();
			cupSelector.Show();
		}

		public void CupSelected(int inCupIndex, int inCupColorIndex)
		{
			_cupIndex = inCupIndex;
			_cupColorIndex = inCupColorIndex;
			cocoaSelector.Show();
		}

		/// <summary>
		/// The last choice: the drink is made, which ends the round; the next drink starts from the
		/// cup.
		/// </summary>
		public void CocoaSelected(HCMCocoaSelector.CocoaType inCocoaType)
		{
			_cocoaType = inCocoaType;
			Dbg.Log("HCM: cup " + _cupIndex + " colour " + _cupColorIndex + " with " + _cocoaType);
			GameOver(EWinCondition.SUCCESS);
			StartGame();
		}

		public void BtnClicked_Close()
		{
			ExitGame();
		}
	}
}
