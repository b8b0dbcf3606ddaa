/*
 * Runs one two-player balloon-popping match over network messages. GameFlow waits for the level,
 * Core and HUD to load, then PlayGame sends "init" and counts down the round. Replies arrive
 * through OnMinigameMessage in a set order: init fills the player data and shows how-to-play,
 * closing that panel sends "ready", start seeds and launches the balloons, score messages
 * overwrite both scores, and gameover or an ml leave message ends the match. Local pops never
 * change scores here; OnBalloonPopped only reports them, and the score replies set the HUD. Avatar
 * slot 0 and player1 hold the local player, while _playerData uses the server's order, mapped
 * through _myPlayerIndex.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace MiniGames.PopN
{
	public class PopNGameManager : PVPGameBase<PopNGameManager> 
	{		
		/// <summary>
		/// Scene references for one side; player1 is the local player's side and player2 the
		/// opponent's.
		/// </summary>
		[System.Serializable]
		public class Player
		{
			public Transform position;
			public GameObject winnerFX;
			[NonSerialized]
			public int playerIndex;
			[NonSerialized]
			public int playerInfoIndex;
			[NonSerialized]
			public int playerId;
		}
				
		/// <summary>
		/// Moves WaitForStart to RoundActive in BeginGame, to RoundEnding when the clock goes below
		/// zero, and to GameEnded in HandleEndGame; an ml message can jump straight to GameEnded,
		/// and GameEnded turns later end or leave messages into no-ops.
		/// </summary>
		enum GameState
		{
			GameState_WaitForStart,
			GameState_RoundActive,
			GameState_RoundEnding,
			GameState_GameEnded
		}	
		
		/// <summary>
		/// One entry per server slot, filled by the init message; score is overwritten by each
		/// score message and displayName is resolved locally.
		/// </summary>
		struct PopNPlayerData 
		{
			public int playerId;
			public string playerName;
			public string displayName;
			public GameObject playerAvatar;
			public int playerAvatarInvId;
			public int score;
		}			
		
		/// <summary>
		/// Set true by ExitGame, which ends the PlayGame loop and so lets GameFlow finish.
		/// </summary>
		public bool 					_gameFinished;
		public Camera		 			gameCamera;
		public PopNUIManager 			uiManager;
		
		public BalloonManager			balloons;
		public Collider					boundary;
		public Player					player1, player2;
		
		/// <summary>
		/// Round length in seconds; BeginGame copies it into _roundTimer and the UI manager's Start
		/// shows it before the first clock update.
		/// </summary>
		public int 						gameRoundTime;		
		
		/// <summary>
		/// Seconds after PlayGame starts before the how-to-play panel closes itself, if the player
		/// has not closed it first.
		/// </summary>
		public float					autoStartTime = 10.0f;
				
		float 							_roundTimer;
		EWinCondition 					_myWinCondition;
		
		PopNPlayerData[] 				_playerData;			
		RuntimeAudioObject				_loopingSound;
		RuntimeAudioObject				_loopingSound2;		
		
		/// <summary>
		/// Server slot of the local player: 0 when the init message lists the local user first,
		/// otherwise 1; _otherPlayerIndex is the remaining slot.
		/// </summary>
		int 							_myPlayerIndex;
		int 							_otherPlayerIndex;		
				
		bool							_gameStarted;		
		
		MiniGameAvatarInfo[]			_storedPlayerInfo;
		int								_storedRandomSeed;
		Player							_me;
		Player							_opponent;
		float							_autoCloseHowToPlayTimer;
		GameState						_gameState;
		
		/// <summary>
		/// Set when an ml message arrives before the game has ended; HandleEndGamePopup then posts
		/// wonByQuit, and OnHowToPlayClosed skips the waiting panel.
		/// </summary>
		bool 							opponentLeft;
		
		/// <summary>
		/// Balloon IDs reported popped by score messages, each waiting for one NetworkPopped query;
		/// only the keys are used.
		/// </summary>
		Dictionary<int, int>			_networkPoppedIDs;
		
		/// <summary>
		/// Determine if round is actively counting down (not in the beginning reading the howto or doing the "get-ready" bit)
		/// </summary>
		/// <returns></returns>
		public bool IsRoundActive()
		{
			return _gameState == GameState.GameState_RoundActive;
		}
		
		/// <summary>
		/// Determine which balloon type belongs to the local player
		/// </summary>
		/// <returns></returns>
		public BalloonType GetMyBalloonType()
		{
			if (_myPlayerIndex == 0)
			{
				return BalloonType.Yellow;
			}
			else
			{
				return BalloonType.Purple;
			}
		}
		
		/// <summary>
		/// Reports a local pop and returns whether the round is active; it never changes a score
		/// itself. Each message carries a code, the configured value and the balloon ID: own-colour
		/// ScorePoint sends 1 with scoreValue, own-colour RemoveIt sends -1 with scoreValue,
		/// other-colour ScorePoint sends 2, Negative sends -1 with scoreValueBad, and Positive
		/// sends 3 with scoreValueBonus. Any other combination sends nothing but still returns true
		/// while the round is active.
		/// </summary>
		public bool OnBalloonPopped(BalloonType inType, PoppedType poppedType, int inBalloonID)
		{
			
			if (_gameState == GameState.GameState_RoundActive)
			{
				// yellowBalloon holds the local player's colour and purpleBalloon the opponent's,
				// so slot 1 swaps them.
				BalloonType yellowBalloon, purpleBalloon;
				if (_myPlayerIndex == 0)
				{
					yellowBalloon = BalloonType.Yellow;
					purpleBalloon = BalloonType.Purple;
				}
				else
				{
					yellowBalloon = BalloonType.Purple;
					purpleBalloon = BalloonType.Yellow;
				}
				
				if (inType == yellowBalloon)
				{
					if (poppedType == PoppedType.ScorePoint)
					{
						MinigameXtHandler.SendMessage(miniGameID, "score", "1", balloons.balloonInfo.scoreValue.ToString(), inBalloonID.ToString());
					}
					else if (poppedType == PoppedType.RemoveIt)
					{
						MinigameXtHandler.SendMessage(miniGameID, "score", "-1", balloons.balloonInfo.scoreValue.ToString(), inBalloonID.ToString()); // remove it
					}
				}
				else if (inType == purpleBalloon)
				{
					if (poppedType == PoppedType.ScorePoint)
					{
						MinigameXtHandler.SendMessage(miniGameID, "score", "2", balloons.balloonInfo.scoreValue.ToString(), inBalloonID.ToString());
					}
				}
				else if (inType == BalloonType.Negative)
				{
					if (poppedType == PoppedType.ScorePoint)
					{
						MinigameXtHandler.SendMessage(miniGameID, "score", "-1", balloons.balloonInfo.scoreValueBad.ToString(), inBalloonID.ToString());
					}				
				}
				else if (inType == BalloonType.Positive)
				{
					if (poppedType == PoppedType.ScorePoint)
					{
						MinigameXtHandler.SendMessage(miniGameID, "score", "3", balloons.balloonInfo.scoreValueBonus.ToString(), inBalloonID.ToString());
					}				
				}
				
				return true;
			}
			return false;
		}
		
		// UnityEngine hooks
		// ----------------------------------------------------------------------------		
		public override void MStart()
		{
			base.MStart();
			
			_gameState = GameState.GameState_WaitForStart;		
			
			// Both the match messages and the leave message go to one handler, which switches on
			// the first element. They are registered before Init starts GameFlow, so the reply to
			// "init" has a listener waiting, and ExitGame removes both.
			MessageDispatcher.AddListener("Network.mm", OnMinigameMessage);
			MessageDispatcher.AddListener("Network.ml", OnMinigameMessage);
			Init();
		}
		
		public override void MUpdate()
		{
			base.MUpdate();
			
			// Counts down only while positive. PlayGame arms it and OnHowToPlayClosed sets it to
			// -1, so it fires at most once per PlayGame. Example: with autoStartTime 10, the panel
			// closes about ten seconds into PlayGame, and that close also sends ready.
			if (_autoCloseHowToPlayTimer > 0.0f)
			{
				_autoCloseHowToPlayTimer -= Time.deltaTime;
				if (_autoCloseHowToPlayTimer <= 0.0f)
				{
					if (uiManager != null)
					{
						uiManager.BtnClicked_CloseHowToPlay();
					}
				}
			}
		}
		
		
		// game logic
		// ----------------------------------------------------------------------------
		void Init()
		{
			_gameTime = 0;
			_roundTimer = 0;
			_networkPoppedIDs = new Dictionary<int, int>();
				
				// Two slots, matching the two players that the init message fills.
				_playerData = new PopNPlayerData[2];
				for (int i = 0; i < 2; i++)
				{
					_playerData[i].score = 0;
				}		
			
				StartCoroutine(GameFlow());	
		}
		
		IEnumerator GameFlow()
		{
			// Polls each frame until the main scene, Core and the level report loaded, then until
			// the HUD instance exists, before any match message is sent.
			while (!LevelManager.mainSceneLoaded || !Core.loaded || !LevelManager.instance.levelLoaded)
			{
				yield return null;
			}
				
			while (UI_HUD.instance == null)
			{
				yield return null;
			}
	
			yield return new WaitForEndOfFrame();
			
			// Runs until ExitGame sets _gameFinished.
			yield return StartCoroutine(PlayGame());
			
			EndPlayGame();
			
			yield return new WaitForSeconds(0.5f);
		}
		
		IEnumerator PlayGame()
		{
			_gameFinished = false;
			
			// Opens the match handshake; the init reply with both players arrives through
			// OnMinigameMessage.
			MinigameXtHandler.SendMessage(miniGameID, "init");
			
			// Armed here when the match starts, not when the init reply shows the panel.
			_autoCloseHowToPlayTimer = autoStartTime;
			_gameTime = 0;		
			_loopingSound = SingletonManagerBase<AudioManager>.instance.PlaySound("28881");
			
			
			_loopingSound2 = SingletonManagerBase<AudioManager>.instance.PlaySound("1973");
			
			
			while (_gameFinished == false)
			{					
				// The >= 0 check stops the countdown once it goes negative, so gameover is sent
				// once. Example: with gameRoundTime 60, the timer reaches about -0.01 after
				// roughly 60 seconds of frames; UpdateClock then shows 0 and the state moves to
				// RoundEnding.
				if ( (_gameState == GameState.GameState_RoundActive) && (_roundTimer >= 0) )
				{
					_roundTimer -= Time.deltaTime;
					uiManager.UpdateClock(_roundTimer);
					if ( _roundTimer < 0.0f)
					{
						_gameState = GameState.GameState_RoundEnding;
						
						balloons.StopBalloons();
						
						// Ending here only stops local play; the results come from the gameover
						// message that later reaches OnMinigameMessage.
						MinigameXtHandler.SendMessage(miniGameID, "gameover");
						
					}															
				}
				
				// The loop keeps yielding after the round ends until ExitGame sets _gameFinished.
				yield return null;
			}
		}
		
		void EndPlayGame()
		{
		}
		
		public override void ExitGame()
		{
			// Remove message listeners
			MessageDispatcher.RemoveListener("Network.mm", OnMinigameMessage);
			MessageDispatcher.RemoveListener("Network.ml", OnMinigameMessage);
			
			// Ends the PlayGame loop, after which GameFlow calls EndPlayGame.
			_gameFinished = true;
			base.ExitGame();
		}
	
		
		// network communication & state mgmt
		// ----------------------------------------------------------------------------	
		void OnMinigameMessage(IMessage inMessage)
		{
			// message[0] is the command, ml or mm. For mm, element 1 is skipped and element 2 is
			// the action, with its arguments after it. Other shapes make the casts or int.Parse
			// throw.
			DictionaryMessage dict = (DictionaryMessage)inMessage;
			string[] message = (string[])dict["message"];
			string command = message[0];
			
			if (command == "ml")
			{
				// opponent has left the game
				if (_gameState != GameState.GameState_GameEnded) // we don't really care if they leave at the end of the game (i.e. on the leaderboard wait screen)
				{
					// Read later by HandleEndGamePopup to post wonByQuit and by OnHowToPlayClosed
					// to keep the waiting panel hidden.
					opponentLeft = true;
					// track win
					HandleEndGame(_myPlayerIndex, 2.5f);
		            string waringText = LocalizationChartData.GetString("20365");//the other player {0} has left the game			
					uiManager.PlayerLeft(string.Format(waringText, _playerData[_myPlayerIndex == 0?1:0].displayName));
				}
			}
			else if (command == "mm")
			{						
				// Starts at 2 to skip element 1; each argument that is read advances it.
				int nextIndex = 2;
				string commandAction = message[nextIndex++];
				switch (commandAction)
				{
					case "init":
						// 0 and 1
						_playerData[0].playerId = int.Parse(message[nextIndex++]);
						_playerData[0].playerName = message[nextIndex++];
						_playerData[0].playerAvatarInvId = int.Parse(message[nextIndex++]);
						
						// 2 and 3
						_playerData[1].playerId = int.Parse(message[nextIndex++]);
						_playerData[1].playerName = message[nextIndex++];
						_playerData[1].playerAvatarInvId = int.Parse(message[nextIndex++]);
					
						// Any slot-0 id other than the local user's gives slot 1. Example: ids 7
						// and 9 with local id 9 give _myPlayerIndex 1, so the local balloons are
						// Purple.
						_myPlayerIndex = ( (_playerData[0].playerId == (int)UserInfo.Me.User.sfsUserId) ? 0 : 1);
						_otherPlayerIndex = (_myPlayerIndex == 0 ? 1 : 0);
						
						// The local HUD (player1Hud) shows the local colour, yellow for slot 0 and
						// pink for slot 1, and the instructions show the same colour.
						if (_myPlayerIndex == 0)
						{
							uiManager.player1Hud.yellowGraphic.SetActive(true);
							uiManager.player2Hud.pinkGraphic.SetActive(true);
									
							uiManager.yellowInstructionsGraphic.SetActive(true);
							uiManager.pinkInstructionsGraphic.SetActive(false);
						}
						else
						{
							uiManager.player1Hud.pinkGraphic.SetActive(true);
							uiManager.player2Hud.yellowGraphic.SetActive(true);
								
							uiManager.pinkInstructionsGraphic.SetActive(true);
							uiManager.yellowInstructionsGraphic.SetActive(false);
						}							
						
						if (uiManager)
						{
							uiManager.ShowHowToPlay();
						}
						
						// The local name comes from the local user; the opponent's comes from a
						// lookup by name and is empty when the lookup returns null.
						_playerData[_myPlayerIndex].displayName = UserInfo.Me.User.GetUserName(true);
						UserInfo info = UserInfo.GetByUserName(_playerData[_otherPlayerIndex].playerName);
						_playerData[_otherPlayerIndex].displayName = (info != null) ? info.GetUserName(true) : string.Empty;
						
						// Entry 0 is always the local player at player1 and entry 1 the opponent
						// at player2, whatever their server slots; SetAvatarAnimation slots in
						// HandleEndGame follow this order.
						MiniGameAvatarInfo[] playersInfo = new MiniGameAvatarInfo[2];						
						playersInfo[0].userName = _playerData[_myPlayerIndex].playerName;
						playersInfo[0].avatarInvId = _playerData[_myPlayerIndex].playerAvatarInvId;
						playersInfo[0].avatarTransform = player1.position;
						playersInfo[0].parentToTransform = true;
						playersInfo[0].avatarActorDefID = "22115";
						playersInfo[1].userName = _playerData[_otherPlayerIndex].playerName;
						playersInfo[1].avatarInvId = _playerData[_otherPlayerIndex].playerAvatarInvId;					
						playersInfo[1].avatarTransform = player2.position;
						playersInfo[1].avatarActorDefID = "22115";
						playersInfo[1].parentToTransform = true;
						
						SetUpAvatars(playersInfo);
						
						break;
						
					case "start":
						// The seed is applied before BeginGame starts the balloons after its 1.5
						// second delay.
						balloons.SetSeed(int.Parse(message[nextIndex++]));
						StartCoroutine(BeginGame());
						break;
						
					case "score":
						// scorePlayerOne belongs to playerInvolved and scorePlayerTwo to the other
						// player, so both branches put the local score on P1. Example: with local
						// id 9, the scores 5 and 3 give local 5 and opponent 3 when playerInvolved
						// is 9, and local 3 and opponent 5 otherwise.
						int playerInvolved = int.Parse(message[nextIndex++]);						
						int scorePlayerOne = int.Parse(message[nextIndex++]);
						int opponentPopped = int.Parse(message[nextIndex++]);
						int scorePlayerTwo = int.Parse(message[nextIndex++]);
						int networkPoppedID = int.Parse(message[nextIndex++]);
						if (playerInvolved == UserInfo.Me.User.sfsUserId)
						{
							_playerData[_myPlayerIndex].score = scorePlayerOne;
							_playerData[_otherPlayerIndex].score = scorePlayerTwo;
							uiManager.SetScoreP1(scorePlayerOne);
							uiManager.SetScoreP2(scorePlayerTwo);
						}
						else
						{
							_playerData[_myPlayerIndex].score = scorePlayerTwo;
							_playerData[_otherPlayerIndex].score = scorePlayerOne;
							uiManager.SetScoreP1(scorePlayerTwo);
							uiManager.SetScoreP2(scorePlayerOne);
						}
						// A negative ID means there is no balloon to record. Dictionary.Add throws
						// if the ID is already recorded, and entries leave only through
						// NetworkPopped.
						if (networkPoppedID >= 0)
						{
							_networkPoppedIDs.Add(networkPoppedID, 1);
						}
					break;
					
				case "gameover":
					// The argument is the winning server slot, or 2 for a tie, as HandleEndGame
					// reads it.
					HandleEndGame(int.Parse(message[nextIndex++]), 1.25f);
					break;						
				}
			}
		}
		
		/// <summary>
		/// Works once per match: the GameEnded check turns later calls from gameover or ml into
		/// no-ops. inPlayerThatWon is a server slot, with 2 meaning a tie. A loss keeps 20 gems and
		/// a tie gets 25 with a fixed 0.5 second delay instead of inSecondsToDelay; a win gets 50
		/// when _gameTime exceeds 15, otherwise 25.
		/// </summary>
		public void HandleEndGame(int inPlayerThatWon, float inSecondsToDelay)
		{
			if (_gameState != GameState.GameState_GameEnded)
			{
				// Stops the looping sound before the field is reused for the end sound.
				if (_loopingSound != null)
					_loopingSound.Stop(false);
				
				
				_loopingSound = SingletonManagerBase<AudioManager>.instance.PlaySound("28874");
				// Stops the balloons here as well, since the ml path ends the match without the
				// clock running out.
				balloons.StopBalloons();
				uiManager.HideCloseButton();
				_gameState = GameState.GameState_GameEnded;
						
				int gemsWon = 20;
				_myWinCondition = EWinCondition.FAILURE;
				if (inPlayerThatWon == 2)
				{
					// winnerFX, like the avatar animations, goes by local slot: player1 is the
					// local player.
					player1.winnerFX.SetActive(true);
					player2.winnerFX.SetActive(true);
					SetAvatarAnimation(0, "PVP_Celebrate", false, false);
					SetAvatarAnimation(1, "PVP_Celebrate", false, false);				
					gemsWon = 25;
					_myWinCondition = EWinCondition.TIE;
					
					StartCoroutine(HandleEndGamePopup(0.5f, gemsWon));
				}
				else
				{
					if (inPlayerThatWon == _myPlayerIndex)
					{
						player1.winnerFX.SetActive(true);						
					}
					else
					{
						player2.winnerFX.SetActive(true);
					}
					
					// A winner that is the local player maps to avatar slot 0, and the loser gets
					// the other slot. Example: _myPlayerIndex 1 with winner 0 plays Celebrate on
					// slot 1 and Fail on slot 0.
					SetAvatarAnimation((inPlayerThatWon == _myPlayerIndex) ? 0 : 1, "PVP_Celebrate", false, false);
					SetAvatarAnimation((inPlayerThatWon != _myPlayerIndex) ? 0 : 1, "PVP_Fail", false, false);				
					if (inPlayerThatWon == _myPlayerIndex)
					{
						// Example: a win with _gameTime 10 gives 25 gems; with 20 it gives 50.
						gemsWon = (_gameTime > 15) ? 50 : 25;
						_myWinCondition = EWinCondition.SUCCESS;
					}
					StartCoroutine(HandleEndGamePopup(inSecondsToDelay, gemsWon));
				}
			
			}
		}
				
		/// <summary>
		/// Shows the winner or loser text at once, then after the delay reports the outcome to the
		/// base game, grants the gems and shows the results. With no UI manager it exits instead of
		/// showing results. A TIE counts as winner here.
		/// </summary>
		public IEnumerator HandleEndGamePopup(float inSecondsToDelay, int inGemsWon)
		{
			bool winner = _myWinCondition != EWinCondition.FAILURE;
			
			if (uiManager)
		        uiManager.HandleEndGame(winner);
			
			yield return new WaitForSeconds(inSecondsToDelay);
			
			
			GameOver(_myWinCondition);
			_gameStarted = false;
			
			GiveGems(inGemsWon);
			
			if (uiManager)
			{
				// Shows the local player's score as set by the last score message.
				uiManager.ShowResults(inGemsWon, _playerData[_myPlayerIndex].score);
			}
			else
			{
				// automatically exit if there's no UI
				ExitGame();
			}
			
			// Ties count as a win here and are posted as won; wonByQuit applies only when the
			// local player won after the opponent left.
			PostPVPManager.PostPVPResult.PVPResult matchResult;
			if (winner)
				if (opponentLeft)
					matchResult = PostPVPManager.PostPVPResult.PVPResult.wonByQuit;
				else
					matchResult = PostPVPManager.PostPVPResult.PVPResult.won;
					else
						matchResult = PostPVPManager.PostPVPResult.PVPResult.lost;
			SingletonManagerBase<PostPVPManager>.instance.SetPostPVPResult(miniGameID,_playerData[_otherPlayerIndex].playerName,matchResult);
			
		}
		
		/// <summary>
		/// Clears the win condition and swaps the waiting panel for the ready text. After 1.5
		/// seconds it starts the clock and the balloons. The state becomes RoundActive before
		/// StartBalloons, so OnBalloonPopped accepts pops from the first balloons.
		/// </summary>
		IEnumerator BeginGame()
		{
			_myWinCondition = EWinCondition.NOT_AVAILABLE;
			
			if (uiManager)
		    {
				uiManager.HideWaitingForPlayer();
				uiManager.ShowReadyText();
		    }
			
			
			yield return new WaitForSeconds(1.5f);
			
			_gameStarted = true;
			_roundTimer = gameRoundTime;
			_gameState = GameState.GameState_RoundActive;
			
			balloons.StartBalloons();
		}
		
		/// <summary>
		/// Reached from the close button and from the auto-close timer through the UI manager. It
		/// tells the server this client is ready, turns off auto-close, and shows the waiting panel
		/// unless the opponent already left.
		/// </summary>
		public void OnHowToPlayClosed()
		{
			MinigameXtHandler.SendMessage(miniGameID, "ready");
			
			_autoCloseHowToPlayTimer = -1.0f;// i.e. disable auto-close behavior
			
			if (uiManager && !opponentLeft)
			{
				uiManager.ShowWaitingForPlayer();
			}
		}
		
		/// <summary>
		/// Consumes a recorded ID: the first query returns true and removes it, and any later query
		/// for the same ID returns false until a score message records it again.
		/// </summary>
		public bool NetworkPopped(int inBalloonID)
		{
			if (_networkPoppedIDs.ContainsKey(inBalloonID))
			{
				_networkPoppedIDs.Remove(inBalloonID);
				
				return true;
			}
			
			return false;
		}
		
		public void OnResultsClosed() {
			ExitGame();
		}
		
		public override void OnGamePaused() {
		}
		
		public override void OnGameUnPaused() {
		}
	}
}
