/*
 * Holds serialized references to the sorting game's UI widgets, grouped by screen. The groups are
 * the close button, info text, how-to-play popup, wave-complete popup, game-over popup, and the
 * in-game score, misses and wave readouts. The click handlers match the close, how-to-play and
 * continue buttons.
 */
using UnityEngine;

public class SortingGameUI : MonoBehaviour
{
	public UIButton btn_closeButton;

	public GameObject obj_infoText;
	public UILabel lbl_infoText_front, lbl_intoText_back;

	public GameObject obj_howToPlayPopup;
	public UILabel lbl_howToPlayHeader;
	public UILabel lbl_howToPlayBodyText;
	public UIButton btn_closeHowToPlayPopup;

	public GameObject obj_waveCompletePopup;
	public UILabel lbl_waveComplete;
	public UILabel lbl_numHeartsRemaining;
	public UILabel lbl_heartsRemainingBonus;
	public UILabel lbl_numGemsEarned;
	public UIButton btn_continueNextRound;

	public GameObject obj_gameCompletePopup;
	public UILabel lbl_GameOver;
	public UILabel lbl_totalGemsEarned;
	public UIButton btn_playAgain;
	public UIButton btn_donePlaying;
	public UILabel lbl_playAgain;
	public UILabel lbl_donePlaying;

	public GameObject obj_scoreUI;
	public GameObject obj_presentsSortedUI;
	public UILabel lbl_presentsSorted;
	public GameObject obj_missesUI;
	public UISprite spr_X1, spr_X2, spr_X3;
	public GameObject obj_waveUI;
	public UILabel lbl_wave, lbl_waveNumber;
	public GameObject obj_pb1, obj_pb2, obj_pb3, obj_pb4;

	private void Start ()
	{
	}
	
	private void Update ()
	{
	}

	public void closeButtonClicked ()
	{
	}

	public void closeHowToPlayButtonClicked ()
	{
	}

	public void continueNextRoundButtonClicked ()
	{
	}
}
