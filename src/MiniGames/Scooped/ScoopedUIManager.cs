/*
 * Drives the cone race's screen: the HUD of each player, the how-to-play, waiting, info-text and
 * results panels, and the leave popup. Button handlers report to the ScoopedGameManager instance
 * cached in Start, which gets told when how-to-play or results close. HUD calls take a player
 * index, and panels are switched on, then given their tween group and, for some, a ScoopedAudio
 * cue. Exclamations only appear after SetupExclamationLists has gathered them. Most steps skip an
 * unassigned object or label instead of failing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Scooped
{
	/// <summary>
	/// HUD and popups of the cone race; HUD 1 is the local player, HUD 2 the opponent.
	/// </summary>
	public partial class ScoopedUIManager : MonoBehaviour
	{
		/// <summary>
		/// Serializable so each HUD's references are set in the inspector; the two lists below are
		/// runtime-only and are filled by SetupExclamationList.
		/// </summary>
		[System.Serializable]
		public class PlayerHud
		{
			public UILabel playerName;
			public UILabel coneCount;
			public GameObject[] coneIcons;
			public GameObject winningGraphic;
			public Transform positiveExclamations;
			public Transform negativeExclamations;

			/// <summary>
			/// Empty until SetupExclamationLists runs; ShowExclamation does nothing on an empty
			/// list.
			/// </summary>
			[System.NonSerialized]
			public List<GameObject> positiveList = new List<GameObject>();
			[System.NonSerialized]
			public List<GameObject> negativeList = new List<GameObject>();
		}

		[Header("HUD")]
		public GameObject closeButton;
		public PlayerHud player1Hud, player2Hud;
		public int tweenGroupExclamation;

		[Header("How To Play")]
		public GameObject howToPlay;
		public int tweenGroupHowToPlay;

		[Header("WaitingForPlayer")]
		public GameObject waitingForPlayer;
		public int tweenGroupWaitingForPlayer;

		[Header("Results")]
		public GameObject results;
		public UI_Tick resultsGemTick;
		public int tweenGroupResults;

		[Header("Info Text")]
		public GameObject info;
		public UILabel infoTextFront;
		public UILabel infoTextBack;
		public int tweenGroupInfoText;

		[RootSelector("Ready Text", "LocalizationChartData", false, false)]
		public string readyTextDefID;
		[RootSelector("Winner Text", "LocalizationChartData", false, false)]
		public string winnerTextDefID;
		[RootSelector("Loser Text", "LocalizationChartData", false, false)]
		public string loserTextDefID;

		ScoopedGameManager _game;

		void Start()
		{
			// Read once from the manager's static instance; all later calls use this cached
			// reference.
			_game = MiniGameBase<ScoopedGameManager>.instance;
		}

		#region Buttons
		public void BtnClicked_CloseHowToPlay()
		{
			if (howToPlay)
			{
				howToPlay.SetActive(false);
			}

			if (_game)
			{
				_game.OnHowToPlayClosed();
			}
		}

		/// <summary>
		/// Pauses and asks whether to leave; ScoopedUIActions answers the popup.
		/// </summary>
		public void BtnClicked_TryClose()
		{
			// Paused before the popup appears, so play is held while the choice is open.
			_game.Pause();
			string titleString = LocalizationChartData.GetString("27069");
			string greenText = LocalizationChartData.GetString("2550");
			string redText = LocalizationChartData.GetString("2551");

			MiniGamePopupUIManager.PopupAlertChoice(titleString, greenText, redText);
		}

		public void BtnClicked_CloseResults()
		{
			if (results)
			{
				results.SetActive(false);
			}

			if (_game)
			{
				_game.OnResultsClosed();
			}
		}
		#endregion

		#region HUD
		public void SetPlayer1Name(string inName)
		{
			SetLabel(player1Hud.playerName, inName);
		}

		public void SetPlayer2Name(string inName)
		{
			SetLabel(player2Hud.playerName, inName);
		}

		public void HideCloseButton()
		{
			if (closeButton)
			{
				closeButton.SetActive(false);
			}
		}

		/// <summary>
		/// Shows the winning marker on the leading player's HUD; -1 (a tie) shows neither.
		/// </summary>
		public void SetPlayerWinning(int inPlayerIndex)
		{
			// Each marker is set on its own, so index 0 or 1 shows exactly one and any other value
			// shows neither.
			SharedUtils.SetActiveUI(player1Hud.winningGraphic, inPlayerIndex == 0);
			SharedUtils.SetActiveUI(player2Hud.winningGraphic, inPlayerIndex == 1);
		}

		/// <summary>
		/// Shows inCompleteCones finished cones on the HUD of inPlayerIndex.
		/// </summary>
		public void ShowConeComlete(int inPlayerIndex, int inCompleteCones)
		{
			// Any index but 0 gets the second HUD.
			PlayerHud hud = GetHud(inPlayerIndex);
			SetLabel(hud.coneCount, inCompleteCones.ToString());
			// Icons below the count show and the rest hide: with 3 cones and 5 icons, icons 0 to 2
			// show and 3 to 4 hide; a count above the icon count shows every icon while the label
			// still gives the full number.
			for (int i = 0; i < hud.coneIcons.Length; i++)
			{
				SharedUtils.SetActiveUI(hud.coneIcons[i], i < inCompleteCones);
			}
		}

		/// <summary>
		/// Gathers each HUD's exclamation objects (the children of its positive and negative
		/// parents) and hides them until one is shown.
		/// </summary>
		public void SetupExclamationLists()
		{
			SetupExclamationList(player1Hud.positiveExclamations, player1Hud.positiveList);
			SetupExclamationList(player1Hud.negativeExclamations, player1Hud.negativeList);
			SetupExclamationList(player2Hud.positiveExclamations, player2Hud.positiveList);
			SetupExclamationList(player2Hud.negativeExclamations, player2Hud.negativeList);
		}

		public void ShowPositiveExclamation(int inPlayerIndex)
		{
			ShowExclamation(GetHud(inPlayerIndex).positiveList);
		}

		public void ShowNegativeExclamation(int inPlayerIndex)
		{
			ShowExclamation(GetHud(inPlayerIndex).negativeList);
		}
		#endregion

		#region Screens
		public void ShowHowToPlay()
		{
			if (howToPlay)
			{
				howToPlay.SetActive(true);
				// The tween and the audio cue only run when the panel is assigned.
				UIUtils.PlayTweenGroup(howToPlay, tweenGroupHowToPlay);
				ScoopedAudio.PlayHowToPlayPopup();
			}
		}

		public void ShowWaitingForPlayer()
		{
			if (waitingForPlayer)
			{
				waitingForPlayer.SetActive(true);
				UIUtils.PlayTweenGroup(waitingForPlayer, tweenGroupWaitingForPlayer);
			}
		}

		public void HideWaitingForPlayer()
		{
			if (waitingForPlayer)
			{
				waitingForPlayer.SetActive(false);
			}
		}

		public void ShowReadyText()
		{
			ShowInfoText(LocalizationChartData.GetString(readyTextDefID));
			ScoopedAudio.PlayReady();
		}

		public void ShowWinnerText()
		{
			ShowInfoText(LocalizationChartData.GetString(winnerTextDefID));
			ScoopedAudio.PlayFirstPlace();
		}

		public void ShowLoserText()
		{
			ShowInfoText(LocalizationChartData.GetString(loserTextDefID));
			ScoopedAudio.PlaySecondPlace();
		}

		public void ShowResults(int inGemsWon)
		{
			if (results)
			{
				if (resultsGemTick)
				{
					// The counter's range is set to 0 through the gems won before it is reset and
					// the panel is shown.
					resultsGemTick.m_min = 0;
					resultsGemTick.m_max = inGemsWon;
					resultsGemTick.Reset();
				}

				results.SetActive(true);
				UIUtils.PlayTweenGroup(results, tweenGroupResults);
			}
		}
		#endregion

		#region Helpers
		private PlayerHud GetHud(int inPlayerIndex)
		{
			// So -1 or any other value besides 0 selects player2Hud.
			return inPlayerIndex == 0 ? player1Hud : player2Hud;
		}

		private void SetLabel(UILabel inLabel, string inText)
		{
			// An unassigned label is skipped, so partly set-up HUDs still work.
			if (inLabel)
			{
				inLabel.text = inText;
			}
		}

		private void ShowInfoText(string inText)
		{
			if (info)
			{
				// Both labels get the same text.
				infoTextFront.text = inText;
				infoTextBack.text = inText;

				info.SetActive(true);
				UIUtils.PlayTweenGroup(info, tweenGroupInfoText);
			}
		}

		private void SetupExclamationList(Transform inParent, List<GameObject> inList)
		{
			// Clearing first means a second setup call rebuilds the list rather than adding
			// duplicates; a missing parent leaves it empty.
			inList.Clear();
			if (inParent == null)
			{
				return;
			}
			for (int i = 0; i < inParent.childCount; i++)
			{
				GameObject exclamation = inParent.GetChild(i).gameObject;
				// Each child starts hidden and only appears when ShowExclamation picks it.
				exclamation.SetActive(false);
				inList.Add(exclamation);
			}
		}

		/// <summary>
		/// Shows one exclamation picked at random from inList and plays its tweens.
		/// </summary>
		private void ShowExclamation(List<GameObject> inList)
		{
			if (inList.Count == 0)
			{
				return;
			}
			// The int overload of Random.Range excludes its maximum, so with 4 exclamations the
			// index is 0 to 3.
			GameObject exclamation = inList[Random.Range(0, inList.Count)];
			// Switching off then on restarts the object even if it is already showing, so picking
			// the same one twice in a row plays it again.
			exclamation.SetActive(false);
			exclamation.SetActive(true);
			UIUtils.PlayTweenGroup(exclamation, tweenGroupExclamation);
		}
		#endregion
	}
}
