/*
 * Runs the sorting mini-game as a loop of waves. Setup waits for loading and shows how-to-play;
 * StartGame resets counters and builds wave 0; MUpdate then drives conveyor speeds and spawner
 * timing while a wave is live. Reaching the wave's match goal starts a coroutine that stops the
 * belts, awards gems, shows results and builds the next wave, while reaching maxMismatches runs
 * EndGame instead. The _gameStarted and _betweenWaves flags gate both the per-frame updates and
 * the scoring.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.Sorting
{
	public class SortingGameManager : MiniGameBase<SortingGameManager>
	{
		public Camera gameCamera;
		public SortingUIManager uiManager;
		public MinigamePhysicsInteractor inputManager;
		public GameObjectPoolManager poolManager;
		public Transform sortingItemParent;
    
		[Space(8)]
		public int maxMismatches = 3;
    
		[Header("Waves")]
		public float timeBetweenWaves = 2f;
		/// <summary>
		/// Waves are listed in play order. Indices past the last entry reuse it with a raised goal
		/// (see SetupWave).
		/// </summary>
		public WaveInfo[] waves;
		public int additionalWaveGoal = 10;
    
		[System.Serializable]
		public class WaveInfo
		{
			public int matchGoal;
			public ConveyorInfo[] conveyors;
		}

		[System.Serializable]
		public class ConveyorInfo
		{
			public ConveyorPosition position;
			public float speed;
			public float spawnStartTime;
			public float spawnInterval;
		}

		/// <summary>
		/// These values also index the spawners and conveyors arrays, so both scene arrays must be
		/// ordered Top, Middle, Bottom.
		/// </summary>
		public enum ConveyorPosition
		{
			Top = 0,
			Middle = 1,
			Bottom = 2
		}

		[Header("Conveyor & Spawner Scene Objects")] 
		public SortingItemSpawner[] spawners;
		public ConveyorBelt[] conveyors;

		/// <summary>
		/// The index is clamped, so any index past the end returns the last wave.
		/// </summary>
		public WaveInfo CurrentWave => waves[Mathf.Clamp(_currentWave, 0, waves.Length - 1)];
		
		private int _currentWave;
		private float _waveTimer;

		private int _waveMatchGoal;
		private int _sortingMatches;
		private int _sortingMismatches;
		
		private bool _gameStarted = false;
		private bool _betweenWaves = false;

		private int _overallGemsAwarded = 0;
		
		public override void MStart()
		{
			base.MStart();

			StartCoroutine(SetupGame());
		}

		private IEnumerator SetupGame()
		{
			SetConveyorSpeeds(0);
			DisableInput();

			// The load wait runs only when a LevelBase instance exists; otherwise the how-to-play
			// is shown at once.
			if (LevelBase.instance != null)
			{
				while (!LevelManager.mainSceneLoaded
					|| !Core.loaded
					|| !LevelManager.instance.levelLoaded
					|| !LevelBase.instance.loaded)
				{
					yield return null;
				}
			}

			if (uiManager)
			{
				uiManager.SetupFlashupPool();
				uiManager.ShowHowToPlay();
			}
		}


		public override void StartGame()
		{
			base.StartGame();

			_overallGemsAwarded = 0;
			_sortingMismatches = 0;
			_currentWave = 0;
			
			SetupWave(_currentWave);
			EnableInput();

			_gameStarted = true;
			_betweenWaves = false;
			
			// Restarts music only if an earlier wave end or EndGame paused it.
			SortingAudio.ResumeMusicTrack();
		}

		public override void MUpdate()
		{
			base.MUpdate();
			// Speeds are reapplied every frame, so any speed set on a listed belt elsewhere is
			// overwritten during a live wave.
			if (_gameStarted && CurrentWave != null && !_betweenWaves)
			{
				SetConveyorSpeeds(CurrentWave);
				_waveTimer += Time.deltaTime;
				UpdateSpawners(CurrentWave, _waveTimer);
			}
		}
		
		private void SetupWave(int inWaveIndex)
		{
			// Example: with 3 waves and additionalWaveGoal 10, index 5 clamps to 2, and the goal
			// becomes waves[2].matchGoal + (5 - 2) * 10, that is matchGoal + 30.
			var waveIndex = Mathf.Clamp(inWaveIndex, 0, waves.Length - 1);
			var wave = waves[waveIndex];
			if (wave == null)
			{
				return;
			}

			var waveGoalIncrease = 0;
			if (inWaveIndex > waveIndex)
			{
				waveGoalIncrease = (inWaveIndex - waveIndex) * additionalWaveGoal;
			}
			
			_waveTimer = 0;
			_waveMatchGoal = wave.matchGoal + waveGoalIncrease;
			_sortingMatches = 0;
			_sortingMismatches = 0;
			
			SetConveyorSpeeds(wave);
			UpdateSpawners(wave, 0f);

			UpdateWaveCountUI();
			UpdateMatchCountUI();
			UpdateMissCountUI();
			SortingAudio.PlayStartConveyors();
		}

		private void SetConveyorSpeeds(WaveInfo wave)
		{
			if (wave == null)
			{
				return;
			}

			for (var i = 0; i < wave.conveyors.Length; i++)
			{
				// Only conveyors listed in the wave are set; the others keep their last speed.
				var conveyor = conveyors[(int)wave.conveyors[i].position];
				if (conveyor)
				{
					conveyor.conveyorSpeed = wave.conveyors[i].speed;
				}
			}
		}
		
		private void SetConveyorSpeeds(float inSpeed)
		{
			for (var i = 0; i < conveyors.Length; i++)
			{
				conveyors[i].conveyorSpeed = inSpeed;
			}
		}

		private void UpdateSpawners(WaveInfo wave, float waveTime)
		{
			if (wave == null)
			{
				return;
			}
			
			for (var i = 0; i < wave.conveyors.Length; i++)
			{
				var spawner = spawners[(int)wave.conveyors[i].position];
				if (spawner != null)
				{
					spawner.spawnInterval = wave.conveyors[i].spawnInterval;
					spawner.spawnItemParent = sortingItemParent;
					var time = wave.conveyors[i].spawnStartTime;
					// A spawner turns on once the wave timer reaches its start time and is turned
					// off while the timer is below it. A negative start time keeps it off for the
					// whole wave. With a start time of 1.5, it stays off for the first 1.5
					// seconds. Enabling it also resets the spawner's own timer in its OnEnable.
					if (time >= 0f)
					{
						if (!spawner.enabled && time <= waveTime)
						{
							spawner.enabled = true;
						}
						else if(spawner.enabled && time > waveTime)
						{
							spawner.enabled = false;
						}
					}
					else
					{
						spawner.enabled = false;
					}
				}
			}
		}
		
		private void UpdateMatchCountUI()
		{
			if (uiManager)
			{
				uiManager.SetMatchCount(_sortingMatches, _waveMatchGoal);
			}
		}

		private void UpdateMissCountUI()
		{
			if (uiManager)
			{
				uiManager.SetMissCount(_sortingMismatches);
			}
		}

		private void UpdateWaveCountUI()
		{
			if (uiManager)
			{
				uiManager.SetWaveCount(_currentWave + 1);
			}
		}

		private void ShowMatchFlashup(Vector3 inWorldPos)
		{
			if (uiManager)
			{
				uiManager.ShowMatchFlashup(inWorldPos);
			}
		}

		private void ShowMissFlashup(Vector3 inWorldPos)
		{
			if (uiManager)
			{
				uiManager.ShowMissFlashup(inWorldPos);
			}
		}
		
		public void OnSortingMatch(Vector3 inMatchPosition)
		{
			if (_betweenWaves)
			{
				return;
			}
			
			_sortingMatches++;
			SortingAudio.PlayItemMatch();
			UpdateMatchCountUI();
			ShowMatchFlashup(inMatchPosition);
			
			// StartCoroutine runs WaitAndSetupNextWave up to its first yield, which sets
			// _betweenWaves, so any later matches are ignored.
			if (_sortingMatches >= _waveMatchGoal)
			{
				OnWaveComplete();
			}
		}

		public void OnSortingMismatch(Vector3 inMismatchPosition)
		{
			if (_betweenWaves || !_gameStarted)
			{
				return;
			}
			
			_sortingMismatches++;
			UpdateMissCountUI();
			ShowMissFlashup(inMismatchPosition);
			SortingAudio.PlayItemMiss();
			
			// EndGame clears _gameStarted before its first yield, so further misses are dropped
			// and the end runs once.
			if (_sortingMismatches >= maxMismatches)
			{
				StartCoroutine(EndGame());
			}
		}

		public void OnWaveComplete()
		{
			_currentWave++;
			
			StartCoroutine(WaitAndSetupNextWave(_currentWave));
		}

		private void RemoveAllSortingItems()
		{
			if (poolManager)
			{
				poolManager.ResetAllPools();
			}
		}

		private void EnableInput()
		{
			if (inputManager)
			{
				inputManager.enabled = true;
			}
		}

		private void DisableInput()
		{
			if (inputManager)
			{
				inputManager.enabled = false;
			}
		}
		
		private IEnumerator WaitAndSetupNextWave(int inWaveIndex)
		{
			_betweenWaves = true;
			DisableInput();
			
			yield return StartCoroutine(EndWave());

			// Hearts left is maxMismatches minus misses. The bonus is entry 28802's Int times
			// hearts left, and entry 28801's Float times matches is rounded and added. Example: 3
			// max, 1 miss, Int 5, Float 0.4 and 7 matches give a bonus of 10 and a total of 13. A
			// missing entry adds 0.
			var heartsLeft = maxMismatches - _sortingMismatches;
			var bonusGems = 0;
			var bonusGemBalanceDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28802");
			if (bonusGemBalanceDef != null)
			{
				bonusGems = bonusGemBalanceDef.Int * heartsLeft;
			}
			
			var totalGems = bonusGems;
			var gemsBalanceDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28801");
			if (gemsBalanceDef  != null)
			{
				totalGems += Mathf.RoundToInt(gemsBalanceDef.Float * _sortingMatches);
			}
			
			GiveGems(totalGems);
			_overallGemsAwarded += totalGems;

			if (uiManager)
			{
				yield return StartCoroutine(uiManager.ShowWaveResultsAndWait(heartsLeft, bonusGems, totalGems));
			}
			
			SortingAudio.ResumeMusicTrack();
			
			yield return new WaitForSeconds(1f);

			SetupWave(inWaveIndex);
			EnableInput();
			
			_betweenWaves = false;
		}

		/// <summary>
		/// Used by both wave end and game end. Spawners stop, belts halt, the conveyor loop stops
		/// and music pauses; leftover items go back to the pool only after timeBetweenWaves.
		/// </summary>
		private IEnumerator EndWave()
		{
			for (int i = 0; i < spawners.Length; ++i)
			{
				spawners[i].enabled = false;
			}

			SetConveyorSpeeds(0f);
			SortingAudio.PlayStopConveyors();
			SortingAudio.PauseMusicTrack();
			
			yield return new WaitForSeconds(timeBetweenWaves);
			RemoveAllSortingItems();
		}
		
		public IEnumerator EndGame()
		{
			_gameStarted = false;
			DisableInput();

			yield return StartCoroutine(EndWave());

			// The final award counts only this wave's matches, with no heart bonus. The screen
			// then shows the total summed over all waves.
			var gems = 0;
			var gemsBalanceDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28801");
			if (gemsBalanceDef  != null)
			{
				gems += Mathf.RoundToInt(gemsBalanceDef.Float * _sortingMatches);
			}
			GiveGems(gems);
			_overallGemsAwarded += gems;
			
			if (uiManager)
			{
				uiManager.ShowEndGameScreen(_overallGemsAwarded);
			}
		}

		/// <summary>
		/// Only looping sounds such as the conveyor hum follow pause and unpause; music is not
		/// touched here.
		/// </summary>
		public override void OnGamePaused()
		{
			base.OnGamePaused();
			DisableInput();

			SortingAudio.PauseLoopingSounds();
		}

		public override void OnGameUnPaused()
		{
			base.OnGameUnPaused();
			EnableInput();

			SortingAudio.ResumeLoopingSounds();
		}
	}
}
