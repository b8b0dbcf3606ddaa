/*
 * Drives the match HUD and panels for PopNGameManager: score labels, the countdown clock, and the
 * how-to-play, waiting, ready, winner, loser, player-left and results displays. The manager sends
 * server scores through SetScoreP1 and SetScoreP2 and the clock through UpdateClock. Button
 * handlers call back into the manager: closing how-to-play leads to its ready message, and closing
 * results leads to ExitGame. Most panel methods do nothing when their GameObject is unassigned.
 */
using UnityEngine;

namespace MiniGames.PopN
{
	public class PopNUIManager : MonoBehaviour 
	{
		[System.Serializable]
		public class PlayerHud
		{
			public UILabel playerName;
			public UILabel playerMatches;
			public GameObject yellowGraphic;
			public GameObject pinkGraphic;
		}
		
		[Header("HUD")]
		public 	GameObject 	closeButton;
		public PlayerHud 	player1Hud, player2Hud;
		
		[Header("How To Play")]
		public 	GameObject	howToPlay;
		public 	int 		tweenGroupHowToPlay;
		public	GameObject 	pinkInstructionsGraphic;
		public	GameObject	yellowInstructionsGraphic;
		
		[Header("WaitingForPlayer")]
		public 	GameObject	waitingForPlayer;
		public 	int 		tweenGroupWaitingForPlayer;
		
		[Header("PlayerHasLeft")]
		public 	GameObject	playerHasLeft;
		public 	UILabel		playerHasLeftFront;
		public 	UILabel		playerHasLeftBack;
		public 	int 		tweenGroupPlayerHasLeft;
				
		[Header("Results")]
		public 	GameObject	results;
		public 	UI_Tick 	labelScore;
		public 	UI_Tick 	resultsGemTick;
		public 	int 		tweenGroupResults;
		
		[Header("Info Text")]
		public 	GameObject	info;
		public 	UILabel		infoTextFront;
		public 	UILabel		infoTextBack;
		public 	int 		tweenGroupInfoText;
		
		[RootSelector("Ready Text", "LocalizationChartData", false, false)] 
		public string readyTextDefID;
		[RootSelector("Winner Text", "LocalizationChartData", false, false)] 
		public string winnerTextDefID;
        [RootSelector("Loser Text", "LocalizationChartData", false, false)] 
		public string loserTextDefID;
		
		[Header("Timer Object")]
		public 	GameObject	timer;
		public 	UILabel		timerText;
		
		PopNGameManager 	_game;
		/// <summary>
		/// score1 is the local player's count on player1Hud and score2 the opponent's on
		/// player2Hud.
		/// </summary>
		int					score1, score2;
		/// <summary>
		/// Last whole-second value shown; UpdateClock compares against it so the flash starts only
		/// once.
		/// </summary>
		int					_currentTimerSeconds;

		public void AddScore(int newScoreValue)
		{
			score1 += newScoreValue;
			UpdateScore();
		}
		
		public void AddScoreP2(int newScoreValue)
		{
			score2 += newScoreValue;
			UpdateScoreP2();
		}

		/// <summary>
		/// Clamps at zero; the Add and Bonus methods do not clamp.
		/// </summary>
		public void SubtractScore(int newScoreValue)
		{
			score1 -= newScoreValue;
			if ( score1 < 0 )
				score1 = 0;
			UpdateScore();
		}
		
		public void SubtractScoreP2(int newScoreValue)
		{
			score2 -= newScoreValue;
			if ( score2 < 0 )
				score2 = 0;
			UpdateScoreP2();
		}
		
		
		public void BonusScore(int newScoreValue)
		{
			score1 += newScoreValue;
			UpdateScore();
		}

		public void BonusScoreP2(int newScoreValue)
		{
			score2 += newScoreValue;
			UpdateScoreP2();
		}

		/// <summary>
		/// Used by the game manager to overwrite the counts with the scores from each score
		/// message.
		/// </summary>
		public void SetScoreP1(int score)
		{
			score1 = score;
			UpdateScore();
		}
		
		public void SetScoreP2(int score)
		{
			score2 = score;
			UpdateScoreP2();
		}
		
		void UpdateScore()
		{
			player1Hud.playerMatches.text = score1.ToString();
		}
		
		void UpdateScoreP2()
		{
			player2Hud.playerMatches.text = score2.ToString();
		}

		void Start()
		{
			_game = MiniGameBase<PopNGameManager>.instance;
			// Shows the full round length until the first UpdateClock call.
			timerText.text = _game.gameRoundTime.ToString();
		}
		
		
		/// <summary>
		/// Pauses the game before opening the two-choice popup with localized title and button
		/// texts.
		/// </summary>
		public void BtnClicked_TryClose()
		{
			_currentTimerSeconds = 0; // to play the little bulge sound when we undo the pause
			_game.Pause();
			string titleString = LocalizationChartData.GetString("27069");		
			string greenText = LocalizationChartData.GetString("2550");
			string redText = LocalizationChartData.GetString("2551");
			
			MiniGamePopupUIManager.PopupAlertChoice(titleString, greenText, redText);
		}
		
		/// <summary>
		/// Also called by the manager's auto-close timer, so it runs without any click; both steps
		/// skip a missing reference.
		/// </summary>
		public void BtnClicked_CloseHowToPlay()
		{
			if ( howToPlay )
			{
				howToPlay.SetActive(false);
			}
			
			if (_game)
			{
				_game.OnHowToPlayClosed();
			}
		}
		
		public void BtnClicked_CloseResults()
		{
			SingletonManagerBase<AudioManager>.instance.PlaySound("17929");
			HideResults();
			
			if (_game)
			{
				_game.OnResultsClosed();
			}
		}
		
		public void HideCloseButton()
		{
			if (closeButton)
			{
				closeButton.SetActive(false);
			}
		}

		public void SetPlayer1Name(string inName)
		{
			SetLabel(player1Hud.playerName, inName);
		}
		
		public void SetPlayer2Name(string inName)
		{
			SetLabel(player2Hud.playerName, inName);
		}
		
		public void SetLabel(UILabel inLabel, string inText)
		{
			if (inLabel)
			{
				inLabel.text = inText;
			}
		}
		
		public void SetPlayerWinning(int inPlayerIndex)
		{
			PlayerHud hud = null;
			
			if (inPlayerIndex == 0)
			{
				hud = player1Hud;
			}
			else if (inPlayerIndex == 1)
			{
				hud = player2Hud;
			}
		}
		
		
		public void ShowHowToPlay()
		{
			if (howToPlay)
			{
				howToPlay.SetActive(true);
				UIUtils.PlayTweenGroup(howToPlay, tweenGroupHowToPlay, true, true, -1f, false, -1f, -1f);
				
				PopNAudio.PlayHowToPlayPopup();
			}
		}
		
		public void ShowReadyText()
		{
			string text = LocalizationChartData.GetString(readyTextDefID);
			ShowInfoText (text);
			PopNAudio.PlayReady();
		}
		
		public void ShowWinnerText()
		{
			string text = LocalizationChartData.GetString(winnerTextDefID);
			ShowInfoText(text);
			PopNAudio.PlayFirstPlace();
		}
		
		public void ShowLoserText()
		{
			string text = LocalizationChartData.GetString(loserTextDefID);
			ShowInfoText(text);
			PopNAudio.PlaySecondPlace();
		}
		
		public void ShowInfoText(string inText)
		{
			if (info)
			{
				infoTextFront.text = inText;
				infoTextBack.text = inText;
				
				info.SetActive(true);				
				UIUtils.PlayTweenGroup(info, tweenGroupInfoText, true, true, -1f, false, -1f, -1f);
			}
		}
		
		public void ShowWaitingForPlayer()
		{
			if (waitingForPlayer)
			{
				waitingForPlayer.SetActive(true);
				UIUtils.PlayTweenGroup(waitingForPlayer, tweenGroupWaitingForPlayer, true, true, -1f, false, -1f, -1f);
			}
		}
		
		public void HideWaitingForPlayer()
		{
			if (waitingForPlayer)
			{
				waitingForPlayer.SetActive(false);
			}
		}
		
		/// <summary>
		/// Sets each ticker's range from 0 to the gem count and from 0 to the score, and resets it
		/// before the panel is shown.
		/// </summary>
		public void ShowResults(int inGemsWon, int score)
		{			
			if (results)
			{
				if (resultsGemTick)
				{
					resultsGemTick.m_min = 0;
					resultsGemTick.m_max = inGemsWon;
					resultsGemTick.Reset();
				}
				
				if (labelScore)
				{
					labelScore.m_min = 0;
					labelScore.m_max = score;
					labelScore.Reset();
				}
				
				results.SetActive(true);
				UIUtils.PlayTweenGroup(results, tweenGroupResults, true, true, -1f, false, -1f, -1f);
			}
		}
		
		public void HideResults()
		{
			if (results)
			{
				results.SetActive(false);
			}
		}
	
		/// <summary>
		/// The flash starts on the frame the display drops from 6 or more to 5 or less, for example
		/// 6 to 5, and does not restart because _currentTimerSeconds then holds 5. When the display
		/// reaches 0, the group 8665 tweens under timer are disabled and reset.
		/// </summary>
		public void UpdateClock (float inSecondsRemaining)
		{
			// to get something that counts down, we use a ceiling to set some magnitude
			// so that we get:
			// inSecondsRemaining = 59.9 and 59.1 ==> 60
			// inSecondsRemaining = 0.1 and 0.0  ==>  1
			// inSecondsRemaining = -0.1         ==>  0
			int secondsToDisplay = ((inSecondsRemaining < 0.0f)?0:(1+(int)inSecondsRemaining));
	
			// make it flash
			if (secondsToDisplay <= 5 && _currentTimerSeconds >= 6)
			{
				UIUtils.PlayTweenGroup(gameObject, 8665, true, true, -1f, false, -1f, -1f);
			}
			// and make it stop flashing
			if (secondsToDisplay == 0)
			{
				UITweener[] tweens = timer.GetComponentsInChildren<UITweener>();
				foreach (UITweener t in tweens)
				{
					if (t.tweenGroup == 8665)
					{
						t.enabled = false;
						t.ResetToBeginning();
					}
				}
			}
			
			timerText.text = secondsToDisplay.ToString();
			_currentTimerSeconds = secondsToDisplay;
		}
		

		/// <summary>
		/// Stops the same clock tweens that UpdateClock stops at zero, because a leave can end the
		/// match while the clock is still running.
		/// </summary>
		public void HandleEndGame(bool winner)
		{
			HideCloseButton();
			if (winner)
			{
				ShowWinnerText();
			}
			else
			{
				ShowLoserText();
			}
			
			UITweener[] tweens = timer.GetComponentsInChildren<UITweener>();
			foreach (UITweener t in tweens)
			{
				if (t.tweenGroup == 8665)
				{
					t.enabled = false;
					t.ResetToBeginning();
				}
			}
		}
		
		/// <summary>
		/// Clears any panel that may still be up, since a leave can arrive before or during the
		/// round; unlike most methods here, it sets the labels without null checks.
		/// </summary>
		public void PlayerLeft(string inText)
		{
			HideCloseButton();
			
			if (howToPlay)
			{
				howToPlay.SetActive(false);
			}
			
			HideWaitingForPlayer();
			
			playerHasLeftFront.text = inText;
			playerHasLeftBack.text = inText;
			SharedUtils.SetActiveUI(playerHasLeft, true);
			UIUtils.PlayTweenGroup(gameObject, 6, true, true, -1f, false, -1f, -1f);
			UIUtils.PlayTweenGroup(gameObject, 6, false, true, -1f, false, -1f, -1f);
		}
	}
}
