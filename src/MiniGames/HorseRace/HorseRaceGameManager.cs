using System;
using System.Collections.Generic;
using System.Collections;
using MiniGames.HorseRace;
using UnityEngine;

namespace MiniGames.HorseRace
{
    public class HorseRaceGameManager : MiniGameBase<HorseRaceGameManager>
    {
        /// <summary>
        /// Phases in declared order; setGameState performs each phase's entry work, and the frame
        /// loop in PlayGame decides per phase what to update.
        /// </summary>
        public enum GameState
        {
			LOADING_ASSETS = 0,
			LOADING_ITEMLISTS,
			WAITING_FOR_START,
			RACE_INTRO,
			WAITING_FOR_INTRO_COMPLETE,
			RACING,
			RACE_RESULTS
        }

        public Camera gameCamera;
		public HorseRaceUIManager uiManager;
		public HorseRaceInputHandler input;
		public GameObject HorseRace_Obstacle1;

		/// <summary>
		/// Starts in LOADING_ASSETS and leaves it only once an "ms" message has set _myPlayer.
		/// </summary>
		public GameState _gameState = GameState.LOADING_ASSETS;
		/// <summary>
		/// Set from "ms"; the value 1 selects the pro track set in resetGame, any other value the
		/// beginner set.
		/// </summary>
		private int _proMode;
		private HorseRaceData _horseRaceData;
		private HorseRacePlayer[] _aiplayers;
		/// <summary>
		/// Human players indexed by server slot id 0 to MAX_PLAYERS - 1; null means the slot is
		/// empty.
		/// </summary>
		private HorseRacePlayer[] _players;
		public HorseRacePlayer _myPlayer;
		/// <summary>
		/// Set to 1.5 by the "cs" message and run down only while in WAITING_FOR_INTRO_COMPLETE.
		/// </summary>
		private float _countdownTimer;
        /// <summary>
        /// Index into _theHurdles of the next hurdle updateTrack has not placed yet; resetGame sets
        /// it back to 0.
        /// </summary>
        private int _nextHurdleIndex;
		private int _numPlayers;
        /// <summary>
        /// Start line x read from "ms" and passed to every prepareForStart call.
        /// </summary>
        private int _startingLineX;
		public GameObject playerPositions;

        const int MAX_PLAYERS = 6;

        /// <summary>
        /// Created anew by each "ri" message; its draws happen in a fixed order (AI seeds, then the
        /// track choice and obstacle draws in resetGame), so clients given the same seed make the
        /// same draws in the same order.
        /// </summary>
        private System.Random _raceRandomizer;
        /// <summary>
        /// Seeded from the seed field of the "ms" message.
        /// </summary>
        private System.Random _gameRandomizer;

        /// <summary>
        /// Preset AI profiles; MAwake arranges them by slot into _aiProfiles, medium for slots 0, 1
        /// and 3, hard for 2 and 5, easy for 4.
        /// </summary>
        public HorseRaceAIProfile _aiProfileHard = new HorseRaceAIProfile(90, 0.5f, 50);
        public HorseRaceAIProfile _aiProfileMed = new HorseRaceAIProfile(75, 1, 100);
        public HorseRaceAIProfile _aiProfileEasy = new HorseRaceAIProfile(60, 1.0f, 150);
		
		public GameObject  _layerHurdles;
		public GameObject  _layerLaneTextures;
        public GameObject _layerPlayer;

		/// <summary>
		/// Hurdle positions for the current track, read in order by updateTrack; resetGame replaces
		/// it with an empty list.
		/// </summary>
		public List<GameObject> _theHurdles;
		/// <summary>
		/// Pool of inactive, unparented hurdle objects: resetGame and updateTrack add to it, and
		/// updateTrack takes from its front before instantiating new ones.
		/// </summary>
		public List<GameObject> _hurdleClones;
		public HorseRaceTileManager _trackTiles;
		/// <summary>
		/// The lane scenery that _trackTiles lays along the track.
		/// </summary>
		public GameObject laneTexturePrefab;
		public HorseRaceAIProfile[] _aiProfiles;
		/// <summary>
		/// Set by resetGame to 1000 plus the summed coin values (the finish line) plus another
		/// 1000.
		/// </summary>
		public int _trackLength;

		public bool _gameFinished = false;
		/// <summary>
		/// Holds the server's results delay plus one; counted down to a floor of 1.0 while in
		/// RACE_RESULTS.
		/// </summary>
		private float _raceResultsTimer = 0f;
		private bool _newPlayersJoined = false;
		/// <summary>
		/// Local user's id, compared with each player's _sfsId in "ms" to find _myPlayer.
		/// </summary>
		private int _mySfsId;

        /// <summary>
        /// Registers the "ms" setup listener at awake time, earlier than the "mm" and "ml"
        /// listeners added in MStart, and sizes both player arrays to MAX_PLAYERS.
        /// </summary>
        public override void MAwake()
        {
 			base.MAwake();
            MessageDispatcher.AddListener("Network.ms", OnMinigameMessage);
            _aiplayers = new HorseRacePlayer[MAX_PLAYERS];
            _players = new HorseRacePlayer[MAX_PLAYERS];
            _aiProfiles = new HorseRaceAIProfile[]{_aiProfileMed, _aiProfileMed, _aiProfileHard, _aiProfileMed, _aiProfileEasy, _aiProfileHard};
      }

        public override void MStart()
        {
 			base.MStart();
            MessageDispatcher.AddListener("Network.mm", OnMinigameMessage);
            MessageDispatcher.AddListener("Network.ml", OnMinigameMessage);
            Init();
        }

        /// <summary>
        /// Input stays disabled here; GameFlow starts last so the race data and tile manager exist
        /// before the loop uses them.
        /// </summary>
        private void Init()
        {
            ExitGameIfFocusChange = true;
			input.enabled = false;
			_horseRaceData = new HorseRaceData();
			_trackTiles = new HorseRaceTileManager(laneTexturePrefab, 0, 8, 150, 100);
			
			StartCoroutine(GameFlow());		
		}

		/// <summary>
		/// Polls once per frame until the level, core and HUD report ready, waits for the end of
		/// that frame, then runs PlayGame to completion and pauses half a second.
		/// </summary>
		IEnumerator GameFlow()
		{
			while (!LevelManager.mainSceneLoaded || !Core.loaded || !LevelManager.instance.levelLoaded)
			{
				yield return null;
			}
			
			while(UI_HUD.instance == null)
			{
				yield return null;
			}
			
			yield return new WaitForEndOfFrame();
			
			yield return StartCoroutine(PlayGame());

			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Each iteration first initialises any players flagged by messages, then handles the
		/// current phase, then yields one frame; the loop ends when _gameFinished is set, which
		/// ExitGame does.
		/// </summary>
		IEnumerator PlayGame()
        {
			_gameFinished = false;
            while (!_gameFinished)
            {
                if (_newPlayersJoined)//can't init any players until the track is updated
                {
                    for (int i = 0; i < _players.Length; i++)
                    {
                        // Only players without an avatar are initialised, so slots already set up
                        // are skipped on later joins.
                        if (_players[i] != null && _players[i]._avatar == null)
                        {
                            _players[i].init(i);
                            // Players joining during the results screen get no start position
                            // here; "ri" calls prepareForStart for them when the next race begins.
                            if (_gameState != GameState.RACE_RESULTS)                           
                                _players[i].prepareForStart(_startingLineX);
                        }
                    }
                    for (int i = 0; i < MAX_PLAYERS; i++)
                    {
                        if (_aiplayers[i]._avatar == null)
                            _aiplayers[i].init(i);
                    }
					
                    _newPlayersJoined = false;
                }

                switch (_gameState)
                {
                    case GameState.LOADING_ASSETS:
                        // _myPlayer is assigned only by "ms", so the game waits here until setup
                        // arrives.
                        if (_myPlayer != null)
                        {
                            setGameState(GameState.LOADING_ITEMLISTS);
                        }
                        break;
                    // Passing through LOADING_ITEMLISTS lets setGameState run resetGame(false)
                    // before entering WAITING_FOR_START sends "ready".
                    case GameState.LOADING_ITEMLISTS:
                        setGameState(GameState.WAITING_FOR_START);
                        break;
                    // Both phases move horses toward the start line, but only RACE_INTRO advances,
                    // once every active horse reports arrival; with two humans and one active AI,
                    // all three heartbeatIntro calls must return true in the same frame.
                    case GameState.RACE_INTRO:
                    case GameState.WAITING_FOR_START:
                        bool allHorsesAtStartLine = true;
                        for (int i = 0; i < _players.Length; i++)
                        {
                            if (_players[i] != null && _players[i]._avatar != null)
                            {
                                HorseRacePlayer player = _players[i];
                                if (player.heartbeatIntro(Time.deltaTime) == false)//didn't make it to startling start position yet
                                    allHorsesAtStartLine = false;
                            }
                        }
                        for (int i = 0; i < _aiplayers.Length; i++)
                        {
                            // Only AI whose track layer is active take part.
                            if (_aiplayers[i]._trackLayer.activeSelf)
                            {
                                if (_aiplayers[i].heartbeatIntro(Time.deltaTime) == false)//didn't make it to startling start position yet
                                    allHorsesAtStartLine = false;
                            }
                        }

                        if (_gameState == GameState.RACE_INTRO && allHorsesAtStartLine)
                        {
                            setGameState(GameState.WAITING_FOR_INTRO_COMPLETE);
                        }
                        break;
                    case GameState.WAITING_FOR_INTRO_COMPLETE:
						
						// Only counts down; leaving this phase depends on the "rs" message, not on
						// the timer reaching zero.
						if (_countdownTimer > 0.0f)
						{
							_countdownTimer -= Time.deltaTime;
						}
                        break;
                    case GameState.RACING:

                        for (int i = 0; i < _players.Length; i++)
                        {
                            if (_players[i] != null && _players[i]._avatar != null)
                            {
                                HorseRacePlayer player = _players[i];
                                player.heartbeat(Time.deltaTime);
                            }
                        }
                        for (int i = 0; i < MAX_PLAYERS; i++)
                        {
                            if (_aiplayers[i]._trackLayer.activeSelf == true)
                            {
                                _aiplayers[i].heartbeat(Time.deltaTime);
                            }
                        }

						// The local player's _trackX is the offset, or 0 when there is none, which
						// still recycles and spawns hurdles without moving the layers.
						updateTrack(_myPlayer != null ? _myPlayer._trackX : 0.0f);
						
                        break;
                    case GameState.RACE_RESULTS:
			            // Counts down to 1.0 and stops there; a server delay of 3 gives 4.0, which
			            // reaches 1.0 after three seconds.
			            if (_raceResultsTimer > 1.0f)
			            {
				            _raceResultsTimer -= Time.deltaTime;
				            if (_raceResultsTimer <= 1.0f)
				            {
					            _raceResultsTimer = 1.0f;
				            }
			            }
                        break;
                }
				
                yield return null;
            }
		    input.enabled = false;
		}
		
		/// <summary>
		/// Guarded by _gameFinished so the listeners are removed and base.ExitGame runs once;
		/// setting the flag also ends the PlayGame loop at its next check.
		/// </summary>
		public override void ExitGame()
		{
            if (!_gameFinished)
            {
                MessageDispatcher.RemoveListener("Network.ms", OnMinigameMessage);
                MessageDispatcher.RemoveListener("Network.mm", OnMinigameMessage);
                MessageDispatcher.RemoveListener("Network.ml", OnMinigameMessage);
                _gameFinished = true;
          
                base.ExitGame();
            }
		}

        /// <summary>
        /// Every message is a string array under "message": cmds[0] names it and arguments begin at
        /// index 2, with cmds[1] not read here. Numeric fields go through int.Parse, which throws
        /// on non-numeric text and stops handling of that message.
        /// </summary>
        void OnMinigameMessage(IMessage inMessage)
        {
            DictionaryMessage dictMessage = (DictionaryMessage)inMessage;
            string[] cmds = (string[])dictMessage["message"];
            string cmd = cmds[0];
            int ind = 2;
			int i;
            switch (cmd)
            {
                case "ml"://minigame leave
                    // Leaving during intro or race hands the slot's horse to its AI; in any other
                    // phase the player is just removed before the slot is emptied.
                    int position = int.Parse(cmds[2]);
                    if (position >= 0 && position < MAX_PLAYERS && _players[position] != null)
                    {
                        if (_gameState == GameState.RACE_INTRO || _gameState == GameState.WAITING_FOR_INTRO_COMPLETE || _gameState == GameState.RACING)
                        {
                            playerLeftGame(position);
                        }
                        else
                            _players[position].remove();
                        _players[position] = null;
                    }
                    _numPlayers--;
                    break;
                case "ms":
                    int j = 0;

                    // Layout from index 2: player count, pro mode, seed, start line x, then per
                    // player a slot id, user id and setup string, then the AI count; two players
                    // put the AI count at index 12.
                    _numPlayers = int.Parse(cmds[ind++]);
				    _proMode = int.Parse(cmds[ind++]);
                    int seed = int.Parse(cmds[ind++]);
                    _startingLineX = int.Parse(cmds[ind++]);


                    _mySfsId = UserInfo.Me.User.sfsUserId;

                    _gameRandomizer = new System.Random(seed);
                    for (j = 0; j < _numPlayers; j++)
                    {
                        int pid = int.Parse(cmds[ind++]);
                        // An out-of-range slot skips its user id and setup string so later fields
                        // stay aligned.
                        if (pid < 0 || pid >= MAX_PLAYERS)
                        {
                            ind += 2;
                            continue;
                        }
                        _players[pid] = new HorseRacePlayer();
                        _players[pid]._pId = pid;
                        _players[pid]._sfsId = int.Parse(cmds[ind++]);
                        bool isMe = _players[pid]._sfsId == _mySfsId;

                        // The player whose user id matches the local user becomes _myPlayer, which
                        // lets the loop leave LOADING_ASSETS.
                        if (isMe)
                            _myPlayer = _players[pid];
                        _players[pid].setupHumanPlayer(isMe, _startingLineX, cmds[ind++]);
                    }
                    _newPlayersJoined = true;
                    int numAIs = int.Parse(cmds[ind++]);
                    // At most MAX_PLAYERS AI objects are created; slots at or past numAIs keep
                    // whatever they held before.
                    for (j = 0; j < numAIs && j < MAX_PLAYERS; j++)
                    {
                            _aiplayers[j] = new HorseRacePlayer();
                    }
                    break;
                case "mm"://mass message
                    string mmCmd = cmds[ind++];
                    switch (mmCmd)
                    {
                        case "ex":
                            break;
                        // Creates bare player objects only in empty valid slots; the flag makes
                        // the frame loop call init on them, and occupied slots are left untouched.
                        case "uj":
                            _numPlayers = int.Parse(cmds[ind++]);
                            for (i = 0; i < _numPlayers; i++)
                            {
                                int pid = int.Parse(cmds[ind++]);
                                if (pid >= 0 && pid < MAX_PLAYERS && _players[pid] == null)
                                {
                                    _players[pid] = new HorseRacePlayer();
                                    _newPlayersJoined = true;
                                }
                            }
                            break;
                        case "boo":
                            int bpid = int.Parse(cmds[ind++]);
                            if (bpid >= 0 && bpid < MAX_PLAYERS && _players[bpid] != null)
                            {
                                _players[bpid].boost(true);
                            }
                            break;
                        case "jump":
                            int jumpPid = int.Parse(cmds[ind++]);
                            if (jumpPid >= 0 && jumpPid < MAX_PLAYERS && _players[jumpPid] != null)
                            {
							    _players[jumpPid].jump();
                            }
                            break;
                        case "pos":
                            int posPid = int.Parse(cmds[ind++]);
                            if (posPid >= 0 && posPid < MAX_PLAYERS && _players[posPid] != null)
                            {
                                // Passes the next three integers, in message order, to
                                // receivePositionData.
                                _players[posPid].receivePositionData(int.Parse(cmds[ind++]), int.Parse(cmds[ind++]), int.Parse(cmds[ind++]));
                            }
                            break;
                        case "cs"://countdown start
                            // 1.5 seconds, run down in WAITING_FOR_INTRO_COMPLETE.
                            _countdownTimer = 1.5f;
                        break;
						case "em":
						if (_myPlayer != null && (int.Parse(cmds[4]) != _myPlayer._pId))
						{
							for (int k = 0; k < _players.Length; k++)
							{
								if (_players[k] != null && _players[k]._pId == int.Parse(cmds[4]))
								{
									break;
								}
							}
						}
						break;
                        case "ri"://race intro
                            // Layout from index 3: race seed, racer count, then that many slot
                            // ids.
                            int raceSeed = int.Parse(cmds[ind++]);
                            int numRacers = int.Parse(cmds[ind++]);
                            _raceRandomizer = new System.Random(raceSeed);

                            // Each AI gets a seed drawn from the race randomizer and starts
                            // hidden; the track index drawn later in resetGame follows these
                            // draws, so changing their count changes which track a seed selects.
                            for (i = 0; i < _aiplayers.Length; i++)
                            {
                                _aiplayers[i].setAIRaceRandomizer(_raceRandomizer.Next(9999999));
                                SharedUtils.SetActive(_aiplayers[i]._trackLayer, false);
                            }

                            int laneIndex = 2;
                            for (i = 0; i < numRacers; i++)
                            {
                                int index = int.Parse(cmds[ind++]);
                                if (index >= 0 && index < MAX_PLAYERS && _players[index] != null)
                                {
                                    
                                    if (_gameState == GameState.RACE_RESULTS)
                                        _players[index].prepareForStart(_startingLineX);
                                    // The local player always takes lane marker 1; other listed
                                    // humans take 2, 3 and onward in message order.
                                    _players[index]._laneMarkerIndex = (_players[index] == _myPlayer) ? 1 : laneIndex++;
                                    
                                }
                            }

                            // Remaining lanes go to AI in slots whose human is missing or off the
                            // track, continuing the count; with humans on the track in slots 0
                            // (local) and 2, lanes 1 and 2 are taken and the AI in slots 1, 3, 4
                            // and 5 get lanes 3 to 6.
                            for (i = 0; i < _aiplayers.Length; i++)
                            {
                                if (_players[i] == null || _players[i]._trackLayer == null || _players[i]._trackLayer.activeSelf == false)
                                {
                                    _aiplayers[i].prepareForStart(_startingLineX);
                                    _aiplayers[i]._laneMarkerIndex = laneIndex++;
                                }
                            }
                            // Entering RACE_INTRO after the randomizer exists lets resetGame draw
                            // the track.
                            setGameState(GameState.RACE_INTRO);
                            break;
                        case "rs"://race start
                            // Every non-null human is started, but only AI with an active track
                            // layer.
                            for (i = 0; i < _players.Length; i++)
                            {
                                if (_players[i] != null)
                                {
                                    _players[i].start();
                                }
                            }
                            for (i = 0; i < _aiplayers.Length; i++)
                            {
                                if (_aiplayers[i]._trackLayer.activeSelf == true)
                                {
                                    _aiplayers[i].start();
                                }
                            }
                            setGameState(GameState.RACING);
                            break;
                        case "rr"://race results
                            // Layout from index 3: delay, score count, then exactly MAX_PLAYERS
                            // slot and place pairs for AI, then score-count pairs for humans;
                            // places outside 1 to MAX_PLAYERS become MAX_PLAYERS, so 0 or 9
                            // becomes 6.
                            _raceResultsTimer = float.Parse(cmds[ind++]);
                            _raceResultsTimer += 1;
                            int numScores = int.Parse(cmds[ind++]);
                            for (i = 0; i < MAX_PLAYERS; i++)
                            {
                                int pid = int.Parse(cmds[ind++]);
                                int aiPlace = int.Parse(cmds[ind++]);
                                // Both fields are consumed before the range check, so an invalid
                                // slot keeps the read position aligned.
                                if (pid < 0 || pid >= MAX_PLAYERS)
                                    continue;
                                _aiplayers[pid]._finishPlace = aiPlace;
                                if (_aiplayers[pid]._finishPlace < 1 || _aiplayers[pid]._finishPlace > MAX_PLAYERS)
                                {
                                    _aiplayers[pid]._finishPlace = MAX_PLAYERS;
                                }
                            }
                            for (i = 0; i < numScores; i++)
                            {
                                int pid = int.Parse(cmds[ind++]);
                                int placing = int.Parse(cmds[ind++]);
                                if (pid >= 0 && pid < MAX_PLAYERS && _players[pid] != null)
                                {
                                    _players[pid]._finishPlace = placing;
                                    if (_players[pid]._finishPlace < 1 || _players[pid]._finishPlace > MAX_PLAYERS)
                                    {
                                        _players[pid]._finishPlace = MAX_PLAYERS;
                                    }
                                }
                            }
                            setGameState(GameState.RACE_RESULTS);
                            break;
                    }
                    break;
            }
		}

		/// <summary>
		/// Does nothing when the state is unchanged; otherwise runs the entry work for the new
		/// state before storing it, so the RACE_INTRO case can still see whether it came from
		/// RACE_RESULTS.
		/// </summary>
		private void setGameState(GameState newState)
		{
			if (_gameState != newState)
			{
				switch(newState)
				{
					case GameState.LOADING_ITEMLISTS:
						resetGame(false);
					break;
					case GameState.WAITING_FOR_START:
						MinigameXtHandler.SendMessage(miniGameID, new string[]{"ready"});
					break;
					case GameState.RACE_INTRO:
						// Only a race that follows a results screen also resets the tile manager.
						if (_gameState == GameState.RACE_RESULTS)
						{
							resetGame(true);
						}
						else resetGame(false);
					break;
					case GameState.WAITING_FOR_INTRO_COMPLETE:
						MinigameXtHandler.SendMessage(miniGameID, new string[]{"intro"});
					break;
					case GameState.RACING:
					break;
                    case GameState.RACE_RESULTS:

                        // Collects per slot the human with an avatar or else the active AI, then
                        // sorts by descending _finishPlace (y compared with x), so place 6 comes
                        // before place 1.
                        List<HorseRacePlayer> players = new List<HorseRacePlayer>();
                        for (int i = 0; i < _players.Length; i++)
                        {
                            if (_players[i] != null && _players[i]._avatar != null)
                            {
                                players.Add(_players[i]);
                            }
                            else if (_aiplayers[i]._trackLayer.activeSelf == true)
                                players.Add(_aiplayers[i]);
                        }
                        HorseRacePlayer[] sortPlayers = players.ToArray();
                        Array.Sort(sortPlayers, delegate(HorseRacePlayer x, HorseRacePlayer y)
                        {
                            return y._finishPlace.CompareTo(x._finishPlace);
                        });
                        break;
                }
				_gameState = newState;
			}
		}

        /// <summary>
        /// The slot's AI takes over from the departing human; the caller then empties the human
        /// slot.
        /// </summary>
        private void playerLeftGame(int positionIndex)
        {
            _aiplayers[positionIndex].replacePlayer(_players[positionIndex]);
        }

        /// <summary>
        /// Clears timers and hurdle state, picks a track from the pro or beginner set with the race
        /// randomizer, and computes _trackLength from its tiles.
        /// </summary>
        public void resetGame(bool resetTrack)
        {
			_countdownTimer = 0.0f;
			_gameTime = 0.0f;
			_nextHurdleIndex = 0;
			_theHurdles = new List<GameObject>();
            // Each pass unparents the first child, which lowers childCount, so the loop ends with
            // every hurdle moved to the pool.
            while(_layerHurdles.transform.childCount > 0)
            {
                GameObject go = _layerHurdles.transform.GetChild(0).gameObject;
                SharedUtils.SetActive(go, false);
                go.transform.parent = null;
                _hurdleClones.Add(go);
            }
            int finishLine = 1000;
			GameObject theHurdle = (GameObject)SharedUtils.Instance(HorseRace_Obstacle1) as GameObject; 
            int[][] tracks;
            if (_proMode == 1)
            {
                tracks = _horseRaceData.proTracks;
            }
            else
            {
                tracks = _horseRaceData.beginnerTracks;
            }

            // Before the first race intro ("ri") there is no seed: the track is drawn then.
            if (_raceRandomizer == null)
            {
                // Leaves _trackLength and the tile manager as they were.
                return;
            }
            int trackIndex = _raceRandomizer.Next(tracks.Length);

            // A track is a list of ids into _horseRaceData.tiles; within a tile, entries of 5 or
            // less count as obstacles and larger ones add to the finish line, so entries 3, 200
            // and 150 give a finish line of 1350 and a track length of 2350.
            for (int tileIndex = 0; tileIndex < tracks[trackIndex].Length; tileIndex++)
            {
                int[] tile = _horseRaceData.tiles[tracks[trackIndex][tileIndex]];
                for (int i = 0; i < tile.Length; i++)
                {
                    if (tile[i] <= 5)//obstacle
                    {
                        // Each obstacle advances the race randomizer by one draw.
                        int obstacleType = _raceRandomizer.Next(4);
                    }
                    else//coin
                    {
                        finishLine += tile[i];
                    }
                }
            }

            _trackLength = finishLine + 1000;
            // Only after a results screen are the tiles reset and laid out again, with
            // updateTrack(0) leaving layer positions unchanged.
            if (resetTrack)
            {
                _trackTiles.reset();
                updateTrack(0.0f);
            }
		}

        /// <summary>
        /// Sends the given strings to the server under this minigame's id.
        /// </summary>
        public void messageServer(string[] msg)
        {
            MinigameXtHandler.SendMessage(miniGameID, msg);
        }

		/// <summary>
		/// Scrolls the lane, hurdle and player layers left by moveOffset, returns hurdles that have
		/// left the view to the pool, and places pooled or new hurdles as they come within range.
		/// </summary>
		public void updateTrack(float moveOffset)
       	{
            // Walks children from last to first because unparenting removes a child from the list;
            // the test adds the layer's x, so a hurdle at local x 300 on a layer at -1400 sits at
            // -1100 and is pooled.
            int i = _layerHurdles.transform.childCount;
			while (i > 0)
			{
				i--;
				GameObject ho = _layerHurdles.transform.GetChild(i).gameObject;
                if (ho.transform.localPosition.x + _layerHurdles.transform.localPosition.x < -1000)
                {
					ho.SetActive(false);
                    ho.transform.parent = null;
                    _hurdleClones.Add(ho);
                }
			}
							
			Vector3 p;
			
            p = _layerLaneTextures.transform.localPosition;
            p.x -= moveOffset;
            _layerLaneTextures.transform.localPosition = p;
			
            p = _layerHurdles.transform.localPosition;
            p.x -= moveOffset;
            _layerHurdles.transform.localPosition = p;
            
			p = _layerPlayer.transform.localPosition;
            p.x -= moveOffset;
            _layerPlayer.transform.localPosition = p;

			
			GameObject hurdle;
            // Hurdles are placed in list order and the loop stops at the first one still 1000 or
            // more ahead, so _theHurdles must be sorted by ascending x; layer x -500 and hurdle x
            // 1400 give 900, so that hurdle is placed.
            while (_nextHurdleIndex < _theHurdles.Count)
            {
                if (_theHurdles[_nextHurdleIndex].transform.localPosition.x + _layerHurdles.transform.localPosition.x < 1000)
                {
                    if (_hurdleClones.Count > 0)
                    {
                        // Reuses the oldest pooled object first; a new one is instantiated only
                        // when the pool is empty.
                        hurdle = _hurdleClones[0];
                        _hurdleClones.RemoveAt(0);
                        SharedUtils.SetActive(hurdle, true);
                    }
                    else
                    {
					    hurdle = (GameObject)SharedUtils.Instance(HorseRace_Obstacle1) as GameObject; 
                    }

					// Only x is copied from the hurdle record; a reused object keeps its own y and
					// z.
					p = hurdle.transform.localPosition;
					p.x = _theHurdles[_nextHurdleIndex].transform.localPosition.x;
                    hurdle.transform.localPosition = p;
					hurdle.transform.parent = _layerHurdles.transform;
                    _nextHurdleIndex++;
                }
                else
                    break;
            }
			// The tile manager is updated with the lane layer after the layer has moved.
			_trackTiles.heartbeat(_layerLaneTextures);
        }

        #region Sound
        /// <summary>
        /// Play This Minigame's Music
        /// </summary>
        public void PlayMusic()
        {
            // Skipped when no AudioManager instance exists.
            if(AudioManager.instance != null)
                AudioManager.instance.PlayMusic("19926", 0, null);
        }

        /// <summary>
        /// Stops Music By Killing All Active Music Objects.
        /// </summary>
        public void StopMusic()
        {
            // Skipped when no AudioManager instance exists.
            if(AudioManager.instance != null)
                AudioManager.instance.KillAllActiveMusicObjects(false);
        }
        #endregion
    }
}
