/*
 * Runs the mini-game's level loop. Awake saves the screen orientation and forces landscape, which
 * ExitGame restores. Start waits until every listed loaded flag is true, when a LevelBase exists,
 * and then loads level 0. Each LoadLevel spawns the level, places the player at its start, and
 * resets the camera. It then runs a three-second countdown that holds the ball kinematic and
 * recalibrates gravity and input every frame, before releasing the ball and starting the run
 * recorder. Each update restarts the level when the ball drops below the level's fail height, and
 * shows the ball's rounded speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastGameManager : MiniGameBase<PhantomBlastGameManager>
	{
		[Space(8f)]
		public GravityController gravityController;
		public PhantomBlastInput inputManager;
		public PhantomBlastLevelManager levelManager;

		public GameObject player;
		public PlayerBall playerBall;
		public PhantomBlastCameraRig playerCameraRig;
		public TempPlayer tempPlayer;

		public PhantomBlastRunRecorder runRecorder;

		[Header("Temp UI")]
		public UILabel levelNameText;
		public UILabel readyText;
		public UILabel speedText;

		[Header("Debugging Values")]
		[SerializeField]
		private int _currentLevel;

		private ScreenOrientation _savedOrientation;


		public override void MAwake()
		{
			base.MAwake();

			_savedOrientation = Screen.orientation;
			// Only a device held LandscapeLeft keeps that side; every other reading, including
			// flat or unknown, gets LandscapeRight.
			if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
			{
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
			else
			{
				Screen.orientation = ScreenOrientation.LandscapeRight;
			}
		}

		public override void MStart()
		{
			base.MStart();

			StartCoroutine(SetupGame());
		}

		IEnumerator SetupGame()
		{
			if(player) player.SetActive(false);
			readyText.gameObject.SetActive(false);

			if (LevelBase.instance != null)
			{
				while (LevelManager.mainSceneLoaded == false || Core.loaded == false || SingletonManagerBase<LevelManager>.instance.levelLoaded == false || LevelBase.instance.loaded == false)
				{
					yield return null;
				}
			}

			StartGame();
		}

		public override void StartGame()
		{
			LoadLevel(0);
		}

		public override void ExitGame()
		{
			base.ExitGame();
			Screen.orientation = _savedOrientation;
		}

		public override void MUpdate()
		{
			base.MUpdate();

			if (levelManager != null && levelManager.currentLevel != null && playerBall)
			{
				if(playerBall.transform.position.y <= levelManager.currentLevel.failBelowHeight)
				{
					OnLevelFailed();
				}
			}

			if(playerBall != null)
			{
				// Speed
				float speed = playerBall.Speed;
				if(speedText)
				{
					speedText.text = Mathf.RoundToInt(speed).ToString() + "m/s";
				}
			}
		}

		private void LoadLevel(int inLevel)
		{
			// Stopping coroutines cancels any countdown still running from an earlier load, so
			// only one countdown drives the ball and ready text.
			StopAllCoroutines();
			if (levelManager == null) return;

			// Reloading the same index counts as a restart for the recorder, while switching
			// levels clears its stored replays.
			if(inLevel == _currentLevel)
			{
				runRecorder.OnLevelRestarted();
			}
			else
			{
				runRecorder.ClearReplays();
			}
			_currentLevel = inLevel;

			levelManager.LoadLevel(_currentLevel);

			if (player)
			{
				player.transform.position = levelManager.levelStart.position;
				player.transform.rotation = levelManager.levelStart.rotation;
				player.SetActive(true);
			}

			if (playerBall)
			{
				// Zeroing the ball's local position and rotation re-seats it at its parent's
				// origin.
				playerBall.transform.localPosition = Vector3.zero;
				playerBall.transform.localRotation = Quaternion.identity;
			}

			if(tempPlayer)
			{
				tempPlayer.ResetCameraPosition();
			}

			if(playerCameraRig)
			{
				playerCameraRig.ResetCamera();
			}
			
			if(levelNameText)
			{
				levelNameText.text = levelManager.currentLevel.gameObject.name;
			}

			StartCoroutine(LevelCountdown());
		}

		IEnumerator LevelCountdown()
		{
			tempPlayer.UseLevelStartFollowSpeed = true;
			yield return new WaitForEndOfFrame();

			if (playerBall)
			{
				playerBall.SetKinematic(true);
			}
			readyText.gameObject.SetActive(true);

			gravityController.SetCalibrateDirection();
			inputManager.SetCalibrateDirection();
			float timer = 3f;
			// The text reads "Ready?" while the floored timer is 2 and stays that way at 1, then
			// shows "Go!" at 0. Calibration repeats every frame, so the tilt held when the
			// countdown ends becomes neutral.
			while (timer > 0f)
			{
				string oldDbgText = string.Empty;

				if (Mathf.FloorToInt(timer) == 2)
				{
					readyText.text = "Ready?";
				}
				else if(Mathf.FloorToInt(timer) == 0)
				{
					readyText.text = "Go!";
				}
				Dbg.Log(oldDbgText);

				yield return null;
				gravityController.SetCalibrateDirection();
				inputManager.SetCalibrateDirection();
				timer -= Time.deltaTime;

			}

			if (playerBall)
			{
				playerBall.SetKinematic(false);
			}
			tempPlayer.UseLevelStartFollowSpeed = false;
			readyText.gameObject.SetActive(false);
			
			runRecorder.StartRun();
		}

		public void OnLevelFinished()
		{
			// Wraps to the first level after the last; with 5 levels, finishing level 4 loads (4 +
			// 1) % 5 = 0.
			LoadLevel((_currentLevel + 1) % totalLevels);
		}

		public void OnLevelFailed()
		{
			LoadLevel(_currentLevel);
		}
		public int totalLevels
		{
			get
			{
				if (levelManager)
				{
					return levelManager.levelList.Length;
				}
				return 0;
			}
		}

		public void BtnClicked_NextLevel()
		{
			LoadLevel((_currentLevel + 1) % totalLevels);
		}

		public void BtnClicked_PrevLevel()
		{
			// Adding totalLevels keeps the left operand non-negative, because C# % keeps the sign;
			// from level 0 of 5 this gives (0 - 1 + 5) % 5 = 4.
			LoadLevel((_currentLevel - 1 + totalLevels) % totalLevels);
		}

		public void BtnClicked_Close()
		{
			ExitGame();
		}
	}
}
