/*
 * Holds the race screen's UI widgets: start and countdown labels in Front/Back pairs, the
 * player-left notice, the next-race timer, an error popup, progress sliders and a boost button
 * with three indicator sprites. The only behavior is exitTheGame, which forwards an exit request
 * to the HorseRaceGameManager singleton; the Start and Update hooks are empty.
 */
using UnityEngine;

namespace MiniGames.HorseRace
{
	public class HorseRaceUIManager : MonoBehaviour {
		public UIButton btn_exitGame;
		
		//For "START/WAITING/PREPARING" Information----------------
		public GameObject group_startRaceText;
		public UILabel lbl_waitingForOtherHorsesFront;
		public UILabel lbl_waitingForOtherHorsesBack;
		
		public UILabel lbl_readyFront;
		public UILabel lbl_readyBack;
		public UILabel lbl_setFront;
		public UILabel lbl_setBack;
		public UILabel lbl_goFront;
		public UILabel lbl_goBack;
		
		public UILabel lbl_instructionTextFront;
		public UILabel lbl_instructionTextBack;

		// For "Player Has Left" information ------------------------
		public GameObject group_playerHasLeft;
		public UILabel lbl_playerHasLeftFront;
		public UILabel lbl_playerHasLeftBack;
		
		//For "Race Complete / Next Round" information-------------
		public GameObject group_nextRoundIn;
		public UILabel lbl_nextRace;
		public UILabel lbl_timeToNextRace;
		
		//For error message popup---------
		public GameObject group_errorMessagePopup;
		public UIButton btn_exitGameError;
		public UILabel lbl_errorHeader;
		public UILabel lbl_errorMessage;
		public UILabel lbl_exitButton;
		
		//For race progress display
		public GameObject group_ProgressSlider;
		/// <summary>
		/// One slider and sprite for the local player plus five opponents, six riders in all.
		/// </summary>
		public UISlider slide_player1;
		public GameObject spr_slidePlayer1;
		
		public UISlider slide_opponent1;
		public GameObject spr_slideOpponent1;
		
		public UISlider slide_opponent2;
		public GameObject spr_slideOpponent2;
		
		public UISlider slide_opponent3;
		public GameObject spr_slideOpponent3;
		
		public UISlider slide_opponent4;
		public GameObject spr_slideOpponent4;
		
		public UISlider slide_opponent5;
		public GameObject spr_slideOpponent5;
		
		//For boost button-----
		public GameObject group_boostButton;
		public UIButton btn_boost;
		public GameObject spr_boost1;
		public GameObject spr_boost2;
		public GameObject spr_boost3;
		
		/// <summary>
		/// Uses the static instance, so nothing needs to be wired to a game manager here.
		/// </summary>
		public void exitTheGame()
		{
			HorseRaceGameManager.instance.ExitGame();
		}

		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
		}
	}
}
