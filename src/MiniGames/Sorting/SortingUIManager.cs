/*
 * Runs the sorting game's HUD and screens: the match and wave counters, a row of heart icons for
 * misses, pooled flashup labels placed at world positions, and the how-to-play, wave-results and
 * end-game screens, which tween in and out by group ID. Start finds the game manager singleton,
 * and its pool manager, camera and start, pause and exit calls are used throughout.
 * SetupFlashupPool creates the pools that flashups are spawned from. ShowWaveResultsAndWait waits
 * until BtnClicked_NextWave clears a shared flag. Each Show screen method hides the close button,
 * and each Hide method shows it again.
 */
using UnityEngine;
using System.Collections;



namespace MiniGames.Sorting
{
	// Sorting

	public class SortingUIManager : MonoBehaviour 
	{
		// Properties
	
		public Camera uiCamera;
		
		[Header("Flashups")]
		public Transform flashupContainer;	
		/// <summary>
		/// These prefabs serve as the pool keys and also supply the spawn position and rotation,
		/// and ShowFlashup skips a null one.
		/// </summary>
		public UILabel_Flashup matchFlashupPrefab;
		public UILabel_Flashup missFlashupPrefab;
		
		[Header("HUD")]
		public GameObject closeButton;
		public UILabel waveCountText;
		public UILabel matchCountText;
		/// <summary>
		/// Heart i uses tween group missesTweenGroup + i, so with the default of 500 the third
		/// heart plays group 502.
		/// </summary>
		public GameObject[] hearts;
		
		public GameObject howToPlayScreen;
		[Header("How To Play Screen")]
		public int howToPlayTweenGroupIn = 1;
		public int howToPlayTweenGroupOut = 2;
		
		public GameObject waveResultsScreen;
		public UI_Tick bonusGemsTicker;
		public UI_Tick totalGemsTicker;
		public UILabel heartCountLabel;
		[Header("Wave Results Screen")]
		public int waveResultsTweenGroupIn = 3;
		public int waveResultsTweenGroupOut = 4;
		
		public GameObject endGameScreen;
		public UI_Tick overallGemsTicker;		
		[Header("End Game Screen")]
		public int endGameTweenGroupIn = 5;
		public int endGameTweenGroupOut = 6;
		
		// TweenGroup IDs        
		public int matchCountTweenGroup = 510;
		public int missesTweenGroup = 500;
		
		
		/// <summary>
		/// ShowWaveResultsAndWait sets this flag, and the coroutine keeps yielding until
		/// BtnClicked_NextWave clears it.
		/// </summary>
		bool _waitingForWavePopup;
		
		
		SortingGameManager _game;
		
		// Implementation
		
		void Start()
		{
			_game = MiniGameBase<SortingGameManager>.instance;	
		}
		
		public void SetupFlashupPool()
		{
			// Make pools for flashups
			
			if (_game && _game.poolManager)
			{
				// ShowFlashup later spawns from these same prefab objects.
				_game.poolManager.CreatePool(matchFlashupPrefab.gameObject, 4, false);
				_game.poolManager.CreatePool(missFlashupPrefab.gameObject, 3, false);
			}			
		}
		
		
		// Interactions
		
		public void BtnClicked_Close()
		{
			if (_game)
			{
				_game.ExitGame();				
			}
		}
		
		public void BtnClicked_TryClose()
		{
			// Pauses before offering the choice popup, whose text comes from localization IDs.
			_game.Pause();
			
			string body = LocalizationChartData.GetString("27069");
			string leftButton = LocalizationChartData.GetString("2550");
			string rightButton = LocalizationChartData.GetString("2551");
			
			MiniGamePopupUIManager.PopupAlertChoice(body, leftButton, rightButton);			
		}
		
		/// <summary>
		/// Closing the how-to-play screen is what starts play.
		/// </summary>
		public void BtnClicked_HowToPlayClose()
		{
			HideHowToPlay();
			
			if (_game)
			{
				_game.StartGame();
			}			
		}
		
		/// <summary>
		/// This only ends the wait loop in ShowWaveResultsAndWait, which then hides the screen
		/// itself.
		/// </summary>
		public void BtnClicked_NextWave()
		{
		    _waitingForWavePopup = false;
		}
		
		public void BtnClicked_PlayAgain()
		{
			HideEndGameScreen();
			
			if (_game)
			{
				_game.StartGame();
			}					
		}
		
		
		// Gameplay ui
		
		public void SetMatchCount(int inMatches, int inMaxCount)
		{
			if (matchCountText)
			{
				// For example, 7 of 10 shows "7/10", and then the label's tween group (510 by
				// default) plays.
				matchCountText.text = inMatches.ToString() + "/" + inMaxCount.ToString();
				UIUtils.PlayTweenGroup(matchCountText.gameObject, matchCountTweenGroup);
			}
		}		
	
		public void SetWaveCount(int inWaveCount)
		{
			if (waveCountText)
			{
				waveCountText.text = inWaveCount.ToString();
			}
		}
		
		public void SetMissCount(int inMissCount)
		{
			// A count of zero means a reset, so every heart plays its group with the extra (false,
			// true) arguments and the restore sound plays.
			if (inMissCount == 0)
			{
				// Show all the hearts
				
				for (int i=0; i<hearts.Length; i++)
				{
					UIUtils.PlayTweenGroup(hearts[i], missesTweenGroup+i, false, true);
				}
				
				// Play the hearts restored sound
				
				SortingAudio.PlayUIHeartsRestored();
			}
			else
			{
				// Hide a heart
				
				int heartIndex = inMissCount - 1;
				
				// Miss n hides heart n-1, so the first miss targets hearts[0]. A count past
				// hearts.Length returns here with no tween and no sound.
				if (heartIndex < 0 || heartIndex >= hearts.Length) return;
				
				GameObject heart = hearts[heartIndex];
				
				if (heart)
				{
					UIUtils.PlayTweenGroup(heart, missesTweenGroup+heartIndex);
				}
				
				// Play the heart lost sound
				
				SortingAudio.PlayUIHeartLost();
			}
		}
		
		public void ShowMatchFlashup(Vector3 inWorldPos)
		{
			ShowFlashup(matchFlashupPrefab, inWorldPos);
		}
		
		public void ShowMissFlashup(Vector3 inWorldPos)
		{
			ShowFlashup(missFlashupPrefab, inWorldPos);
		}
		
		void ShowFlashup(UILabel_Flashup inFlashup, Vector3 inWorldPos)
		{
			if (inFlashup == null) return;
		
			// Spawns at the prefab's own transform, and ShowFlashup then places it using the world
			// position and the game camera.
			GameObject newFlashup = _game.poolManager.Spawn(inFlashup.gameObject, inFlashup.transform.position, inFlashup.transform.rotation);
			
			// Show it by using the new component
			
			UILabel_Flashup flashup = newFlashup.GetComponent<UILabel_Flashup>();
			
			if (flashup)
			{
				// Add it to the flashup's ui root
				
				newFlashup.transform.parent = flashup.uiRoot.transform;
				// Setting transform.parent keeps the world transform, which can change the local
				// scale, so the scale is set back to one.
				newFlashup.transform.localScale = Vector3.one;
				
				// Make sure the flashup knows which camera to use to determin position

				flashup.gameCamera = _game.gameCamera;
				
				// The cast picks the string overload, and no text is passed.
				flashup.ShowFlashup((string)null, inWorldPos);
				
				// Wait till it's finished and despawn it
				
				StartCoroutine(WaitAndDespawnFlashup(newFlashup));
			}
		}
		
		/// <summary>
		/// Checks once per frame until the flashup deactivates itself, then returns it to the pool.
		/// A flashup that stays active is never despawned.
		/// </summary>
		IEnumerator WaitAndDespawnFlashup(GameObject inFlashup)
		{
			while (inFlashup.activeSelf)
			{
				yield return null;
			}
			
			_game.poolManager.Despawn(inFlashup);
		}
		
		public void ShowHowToPlay()
		{
			HideCloseButton();		
			
			if (howToPlayScreen)
			{
				howToPlayScreen.SetActive(true);
				
				UIUtils.PlayTweenGroup(howToPlayScreen, howToPlayTweenGroupIn);			
			}
		}
		
		public void HideHowToPlay()
		{
			ShowCloseButton();		
		
			if (howToPlayScreen)
			{
				// The in group is stopped before the out group plays, and the screen object is not
				// deactivated here.
				UIUtils.StopTweenGroup(howToPlayScreen, howToPlayTweenGroupIn, false);
				UIUtils.PlayTweenGroup(howToPlayScreen, howToPlayTweenGroupOut);
			}
		}
		
		void ShowWaveResults(int inHeartsLeft, int inBonusGems, int inTotalGems)
		{
			HideCloseButton();		
		
			if (waveResultsScreen)
			{
				waveResultsScreen.SetActive(true);
				
				UIUtils.PlayTweenGroup(waveResultsScreen, waveResultsTweenGroupIn);
				
				if (heartCountLabel)
				{
					heartCountLabel.text = inHeartsLeft.ToString();
				}
				
				if (bonusGemsTicker)
				{
					// The ticker's range is set to 0 through the award before Reset is called.
					bonusGemsTicker.m_min = 0;
					bonusGemsTicker.m_max = inBonusGems;
					bonusGemsTicker.Reset();
				}
				
				if (totalGemsTicker)
				{
					totalGemsTicker.m_min = 0;
					totalGemsTicker.m_max = inTotalGems;
					totalGemsTicker.Reset();
				}
				
				// This sound plays only when the screen exists, but the stinger below always
				// plays.
				SortingAudio.PlayWaveComplete();
			}
			
			// Play the stinger sound.
			
			SortingAudio.PlayWaveCompleteStinger();
		}
		
		void HideWaveResults()
		{
			ShowCloseButton();
			
			if (waveResultsScreen)
			{
				UIUtils.StopTweenGroup(waveResultsScreen, waveResultsTweenGroupIn, false);
				UIUtils.PlayTweenGroup(waveResultsScreen, waveResultsTweenGroupOut);
			}
		}
		
		
		/// <summary>
		/// The caller can yield on this coroutine to hold the next wave until the player presses
		/// next.
		/// </summary>
		public IEnumerator ShowWaveResultsAndWait(int inHeartsLeft, int inBonusGems, int inTotalGems)
		{
			ShowWaveResults(inHeartsLeft, inBonusGems, inTotalGems);
			
			// The flag is set after the screen is shown, so the loop below waits at least one
			// frame.
			_waitingForWavePopup = true;
			
			while (_waitingForWavePopup)
			{
				yield return null;
			}
			
			HideWaveResults();
		}
		
		public void ShowEndGameScreen(int inOverallGemsAwarded)
		{
			HideCloseButton();
			
			if (endGameScreen)
			{
				endGameScreen.SetActive(true);
				
				UIUtils.PlayTweenGroup(endGameScreen, endGameTweenGroupIn);
				
				if (overallGemsTicker)
				{
					overallGemsTicker.m_min = 0;
					overallGemsTicker.m_max = inOverallGemsAwarded;
					overallGemsTicker.Reset();
				}
				
				// Play the game over sound
				
				SortingAudio.PlayGameOver();
			}
			
			// The stinger plays even when no end-game screen is assigned.
			SortingAudio.PlayGameOverStinger();
		}
		
		public void HideEndGameScreen()
		{
			ShowCloseButton();
			
			if (endGameScreen)
			{
				UIUtils.StopTweenGroup(endGameScreen, endGameTweenGroupIn, false);
				UIUtils.PlayTweenGroup(endGameScreen, endGameTweenGroupOut);
			}
		}
		
		// Helpers
		
		public void ShowCloseButton()
		{
			if (closeButton) closeButton.SetActive(true);
		}
		
		public void HideCloseButton()
		{
			if (closeButton) closeButton.SetActive(false);
		}
	}
}
