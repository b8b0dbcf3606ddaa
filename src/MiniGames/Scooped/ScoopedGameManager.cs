/*
 * Runs a two-player networked race to build a series of cones that are generated from a seed. The
 * local player places pieces with mouse clicks, and the opponent's pieces are replayed from
 * network messages. The ms message stores ids, avatar info and the seed. SetupGame waits for
 * loading, builds the cones and shows the instructions, and closing them sends ready. A start
 * message then runs BeginGame, which enables input. Every piece, local or mirrored from sc_click,
 * goes through OnSelected, then OnConeCompleted and PlayerFinished. The first side to send sc_done
 * wins, and only the local player's finish starts EndGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Scooped
{
    public class ScoopedGameManager : PVPGameBase<ScoopedGameManager>
    {
        /// <summary>
        /// This is the number of completed cones that ends a player's race. It also indexes each
        /// player's finishedCones, so that array needs at least this many entries.
        /// GenerateRandomCones builds five rows.
        /// </summary>
        public int coneCount = 5;
        public Camera gameCamera;
        /// <summary>
        /// Seconds the instructions stay up before MUpdate closes them through the UI's close
        /// handler.
        /// </summary>
        public float autoStartTime = 10f;
        public ScoopedUIManager uiManager;
        public Player player1;
        public Player player2;
        public IceCreamCone keyCone;
        public UVScroll winningLights;
        [System.Serializable]
        public class Player
        {
            public Transform position;
            public IceCreamCone cone;
            public Transform headTrackingBase;
            public FollowTarget headTracker;
            public GameObject winnerFX;
            public DisplayCone[] finishedCones;

            /// <summary>
            /// playerIndex is 0 for the local player and 1 for the opponent. playerInfoIndex is
            /// this seat's entry in _storedPlayerInfo, used for avatar animations.
            /// </summary>
            [System.NonSerialized]
            public int playerIndex;
            [System.NonSerialized]
            public int playerInfoIndex;
            /// <summary>
            /// currentCone is the row in _cones being built, and currentConeSelection is the next
            /// expected position in it. The position returns to 0 when a row completes or a piece
            /// mismatches.
            /// </summary>
            [System.NonSerialized]
            public int currentCone;
            [System.NonSerialized]
            public int currentConeSelection;
            [System.NonSerialized]
            public int completeCones;
            /// <summary>
            /// stackCount is the number of placed pieces whose delayed check in OnSelected has not
            /// run yet. failedStackCount is the number of those to discard after a mismatch.
            /// </summary>
            [System.NonSerialized]
            public int stackCount;
            [System.NonSerialized]
            public int failedStackCount;
            [System.NonSerialized]
            public MiniGameLookAt lookAtHeadTracking;
            [System.NonSerialized]
            public int playerId;
        }

        // Game State
        private EWinCondition _myWinCondition  = EWinCondition.NOT_AVAILABLE;
        private bool _gameStarted = false;
        private MiniGameAvatarInfo[] _storedPlayerInfo;
        private int _storedRandomSeed;
        /// <summary>
        /// Holds one list per cone in play order. Both players are checked against the same lists.
        /// </summary>
        private List<ScoopedSelectionType>[] _cones;
        private Player _me;
        private Player _opponent;
        /// <summary>
        /// Positive while the instructions countdown runs; OnHowToPlayClosed sets it to -1 to stop
        /// it.
        /// </summary>
        private float _autoCloseHowToPlayTimer; 

        // Achievement
        private static Dictionary<string, int> ach;

        public override void MAwake()
        {
            base.MAwake();

            // The ms listener is added in MAwake, before MStart adds the mm and ml listeners and
            // starts SetupGame. SetupGame later reads the ids, avatar info and seed that
            // OnMinigameStart stores.
            MessageDispatcher.AddListener("Network.ms", OnMinigameStart);
        }

        public override void MStart()
        {
            base.MStart();

            MessageDispatcher.AddListener("Network.mm", OnMinigameMessage);
            MessageDispatcher.AddListener("Network.ml", OnMinigameLeave);
            Init();
        }

        // Key Code: mm-gameid-id-message
        void OnMinigameMessage(IMessage inMessage)
        {
            // Entry 2 holds the action and entry 3 its argument when there is one. Unknown actions
            // are ignored.
            DictionaryMessage inDict = (DictionaryMessage)inMessage;
            string[] inMSG = (string[])inDict["message"];
            int stringIndex = 2; // skip long and short codes

            string actionKey = inMSG[stringIndex++];
            switch(actionKey)
            {
                case "start":
                {
                    Dbg.Log("Scooped: mm - start");
                    StartCoroutine(BeginGame());
                }
                break;

                case "sc_click":
                {
                    Dbg.Log("Scooped: mm - sc_click");
                    // For example, a fourth entry of 3 replays selection 3 on the opponent's cone
                    // through OnSelected, with the same delay and checks as a local click.
                    int selection = System.Int32.Parse(inMSG[stringIndex++]);
                    StartCoroutine(OnSelected(_opponent, (ScoopedSelectionType)selection));
                }
                break;

                case "sc_done":
                {
                    Dbg.Log("Scooped: mm - sc_done");
                    // Only the first result counts. Once the local finish has set SUCCESS, a later
                    // sc_done is ignored, and so is one that carries the local id. Setting FAILURE
                    // does not end the game; it only changes what PlayerFinished does when the
                    // local player completes the last cone.
                    if(_myWinCondition == EWinCondition.NOT_AVAILABLE)
                    {
                        int playerId = System.Int32.Parse(inMSG[3]);
                        if(_me.playerId != playerId)
                        {
                            // The opponent finished first, so we lose.
                            _myWinCondition = EWinCondition.FAILURE;
                        }
                    }
                }
                break;
            }
        }

        void OnMinigameStart(IMessage inMessage)
        {
            // The entries read are, at positions 3 through 9: two player ids, an inventory id and
            // a user name for each listed player, and the random seed.
            DictionaryMessage inDict = (DictionaryMessage)inMessage;
            string[] inMSG = (string[])inDict["message"];
            int stringIndex = 3; // skip long, short, and action codes
            Dbg.Log("Scooped: ms - Minigame Start Recieved");

            // Receive game info
            player1.playerId = int.Parse(inMSG[stringIndex++]);
            player2.playerId = int.Parse(inMSG[stringIndex++]);

            // _me and _opponent are bound before any swap, so the local player always uses the
            // object first configured as player1.
            _me = player1;
            _opponent = player2;
            
            int meInfoIndex = 0;
            int oppInfoIndex = 1;
            
            // The message lists players in a server order; if the first id is not the local user,
            // the seats are swapped so player1 is always the opponent's seat slot and player2 the
            // local one. _me and _opponent keep the objects they were given before the swap; the
            // ids go with the seats, so _me holds the local user's.
            if(player1.playerId != UserInfo.Me.User.sfsUserId)
            {
                Player swap = player1;
                player1 = player2;
                player2 = swap;
                int swapId = player1.playerId;
                player1.playerId = player2.playerId;
                player2.playerId = swapId;
                meInfoIndex = 1;
                oppInfoIndex = 0;
            }
            
            // playerIndex is fixed by role, while playerInfoIndex follows the message order: in
            // the swapped case the local avatar is info entry 1.
            _me.playerIndex = 0;
            _me.playerInfoIndex = meInfoIndex;
            _me.winnerFX.SetActive(false);

            _opponent.playerIndex = 1;
            _opponent.playerInfoIndex = oppInfoIndex;
            _opponent.winnerFX.SetActive(false);

            // Fields are written straight into the new array's elements, which relies on
            // MiniGameAvatarInfo being a value type. After the swap, player1 holds the first
            // listed id, so each avatar is parented to its owner's transform.
            _storedPlayerInfo = new MiniGameAvatarInfo[2];
            _storedPlayerInfo[0].avatarInvId = int.Parse(inMSG[stringIndex++]);
            _storedPlayerInfo[0].userName = inMSG[stringIndex++];
            _storedPlayerInfo[0].avatarTransform = player1.position;
            _storedPlayerInfo[0].parentToTransform = true;
            _storedPlayerInfo[0].avatarActorDefID = "27400";

            _storedPlayerInfo[1].avatarInvId = int.Parse(inMSG[stringIndex++]);
            _storedPlayerInfo[1].userName = inMSG[stringIndex++];
            _storedPlayerInfo[1].avatarTransform = player2.position;
            _storedPlayerInfo[1].parentToTransform = true;
            _storedPlayerInfo[1].avatarActorDefID = "27400";

            _storedRandomSeed = int.Parse(inMSG[stringIndex]);

            // The names will be used by the UI that will show up before the avatar loading is finished
            if(uiManager)
            {
                // Player 1's label always shows the local user. The opponent's label is set only
                // if UserInfo finds their name.
                uiManager.SetPlayer1Name(UserInfo.Me.User.GetUserName(true));
                UserInfo inUser = UserInfo.GetByUserName(_storedPlayerInfo[oppInfoIndex].userName);
                if(inUser != null)
                {
                    uiManager.SetPlayer2Name(inUser.GetUserName(true));
                }
            }
        }

        void OnMinigameLeave(IMessage inMessage)
        {
            // A leave counts only before the race starts and before any result; a leave during or
            // after play is ignored here.
            if(!_gameStarted && _myWinCondition == EWinCondition.NOT_AVAILABLE)
            {
                ExitGame();
            }
        }

        public override void ExitGame()
        {
            // All three listeners are removed before the base exit, so the dispatcher stops
            // calling these handlers.
            MessageDispatcher.RemoveListener("Network.ms", OnMinigameStart);
            MessageDispatcher.RemoveListener("Network.mm", OnMinigameMessage);
            MessageDispatcher.RemoveListener("Network.ml", OnMinigameLeave);

            base.ExitGame();
        }

        private void Init()
        {
            StartCoroutine(SetupGame());
        }

        // Wait for Avatars to finishing loading then setup Minigame stuff
        IEnumerator SetupGame()
        {
            // Wait for the level to load before we load the minigame
            if(LevelBase.instance != null)
            {
                // Polls every frame until the main scene, core, level manager and level all report
                // loaded. Without a LevelBase instance, this wait and the avatar loading are both
                // skipped.
                while(!LevelManager.mainSceneLoaded 
                      || !CoreBase<Core>.loaded 
                      || !SingletonManagerBase<LevelManager>.instance.levelLoaded 
                      || !LevelBase.instance.loaded)
                {
                    yield return null;
                }

                // Load Avatars First
                SetUpAvatars(_storedPlayerInfo);

                // The head lookup below searches under the seat transforms the avatars are
                // parented to, so it waits for every avatar to finish loading.
                while(!AllAvatarsFinishedLoading())
                {
                    yield return null;
                }
            }

            // Setup Head Tracker here
            Transform player1Head = player1.position.FindChildByName("Noggin", false);
            // A child named Noggin is preferred and Head is the fallback; if neither exists, no
            // look-at is added for this seat.
            if(player1Head == null)
            {
                player1Head = player1.position.FindChildByName("Head", false);
            }

            if(player1Head)
            {
                // Aims the head at headTracker, whose target OnSelected and OnConeCompleted move
                // between the newest piece and headTrackingBase.
                player1.lookAtHeadTracking = player1Head.gameObject.AddComponent<MiniGameLookAt>();
                if(player1.lookAtHeadTracking)
                {
                    player1.lookAtHeadTracking.lookAtTarget = player1.headTracker.transform;
                    player1.lookAtHeadTracking.flipOnY = false;
                    player1.lookAtHeadTracking.lateUpdate = true;
                }
            }
            
            Transform player2Head = player2.position.FindChildByName("Noggin", false);
            if(player2Head == null)
            {
                player2Head = player2.position.FindChildByName("Head", false);
            }

            if(player2Head)
            {
                player2.lookAtHeadTracking = player2Head.gameObject.AddComponent<MiniGameLookAt>();
                if(player2.lookAtHeadTracking)
                {
                    player2.lookAtHeadTracking.lookAtTarget = player2.headTracker.transform;
                    player2.lookAtHeadTracking.flipOnY = false;
                    player2.lookAtHeadTracking.lateUpdate = true;
                }
            }

            // Because the seed comes from the start message, any client given that seed builds the
            // same cones.
            GenerateRandomCones(_storedRandomSeed);

            _autoCloseHowToPlayTimer = autoStartTime;
            if(uiManager)
            {
                uiManager.SetupExclamationLists();
                uiManager.ShowHowToPlay();
            }
            yield return null;
        }

        void GenerateRandomCones(int inSeed)
        {
            // Unity's global Random seed is saved here and restored at the end, so this seeding
            // does not leave the shared generator changed for other code.
            _cones = new List<ScoopedSelectionType>[5];
            int stashRandomSeed = UnityEngine.Random.seed;
            UnityEngine.Random.seed = inSeed;
            // Random.Range with ints excludes its maximum, so selection types are 0 to 5. Toppings
            // use the bound maxEnumType + 1, so they are 6 to 8.
            int maxSelectionType = 6;
            int maxEnumType = 8;
            
            // First Row
            _cones[0] = new List<ScoopedSelectionType>();
            // Rows grow from 1 to 2 pieces, then 3, 4 and 5 selections each followed by a topping,
            // plus one inserted topping in the last row. That gives rows of 1, 2, 4, 5 and 7
            // pieces.
            _cones[0].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            
            // Second Row
            _cones[1] = new List<ScoopedSelectionType>();
            _cones[1].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[1].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
           
            // Third Row
            _cones[2] = new List<ScoopedSelectionType>();
            _cones[2].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[2].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[2].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[2].Add((ScoopedSelectionType)Random.Range(maxSelectionType, maxEnumType + 1)); // topping
           
            // Fourth Row
            _cones[3] = new List<ScoopedSelectionType>();
            _cones[3].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[3].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[3].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[3].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[3].Add((ScoopedSelectionType)Random.Range(maxSelectionType, maxEnumType + 1)); // topping
            // Make a topping repeat
            int duplicateSelectionForRow4 = Random.Range(0, 3);
            // The index is 0 to 2 and the entry after it is copied in, so two neighbours match and
            // the topping at index 4 is never touched. For example, index 2 copies entry 3 into
            // entry 2.
            _cones[3][duplicateSelectionForRow4] = _cones[3][duplicateSelectionForRow4 + 1];
           
            // Fifth Row
            _cones[4] = new List<ScoopedSelectionType>();
            _cones[4].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[4].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[4].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[4].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[4].Add((ScoopedSelectionType)Random.Range(0, maxSelectionType)); // selection type
            _cones[4].Add((ScoopedSelectionType)Random.Range(maxSelectionType, maxEnumType + 1)); // topping
            // Make one topping repeat
            int duplicateSelectionForRow5 = Random.Range(0, 4);
            // Index 0 to 3 copies the next entry in the same way, reaching at most entry 4 and
            // leaving the topping at index 5 alone.
            _cones[4][duplicateSelectionForRow5] = _cones[4]
                [duplicateSelectionForRow5 + 1];   
            // Add another topping somewhere before, after, of between the first two toppings
            int extraToppingInAGoodPlaceMakingItHardToCountHowManyTimesAToppingShowsUp = Random.Range(0,4) + 1; 
            // Inserts at position 1 to 4 a topping drawn with the exclusive bound maxEnumType, so
            // only 6 or 7. The first topping shifts to index 6.
            _cones[4].Insert(extraToppingInAGoodPlaceMakingItHardToCountHowManyTimesAToppingShowsUp, 
                (ScoopedSelectionType)Random.Range(maxSelectionType, maxEnumType));
           
            UnityEngine.Random.seed = stashRandomSeed;
        }

        IEnumerator BeginGame()
        {
            _myWinCondition = EWinCondition.NOT_AVAILABLE;
            player1.currentCone = 0;
            player1.currentConeSelection = 0;
            player1.completeCones = 0;

            player2.currentCone = 0;
            player2.currentConeSelection = 0;
            player2.completeCones = 0;

            if(uiManager)
            {
                uiManager.HideWaitingForPlayer();
                uiManager.ShowReadyText();
            }
            // _gameStarted is set only after this 1.5 second ready display, so clicks made during
            // it are ignored.
            yield return new WaitForSeconds(1.5f);
            
            _gameStarted = true;
            
            StartCoroutine(ShowConeKey(_me.currentCone));
        }

        IEnumerator EndGame()
        {
            if(uiManager)
            {
                uiManager.HideCloseButton();
            }
            if(winningLights)
            {
                winningLights.enabled = true;
            }
            // The outcome is read once here and decides both the text and the gem def below.
            bool winner = _myWinCondition == EWinCondition.SUCCESS;

            yield return new WaitForSeconds(0.5f);
            
            if(uiManager)
            {
                if(winner)
                {
                    uiManager.ShowWinnerText();
                }
                else
                {
                    uiManager.ShowLoserText();
                }
            }
            yield return new WaitForSeconds(1.5f);
    
            // This will save win/loss state, so call it before showing results
            GameOver(_myWinCondition);
    
            _gameStarted = false;

            // A missing def gives 0 gems, which is still passed to GiveGems and the results
            // screen.
            string gemDefID = winner ? "27301" : "27300";
            MiniGameBalanceDef gemDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID(gemDefID, true);
            int gemsWon = 0;
            if(gemDef != null)
            {
                gemsWon = gemDef.Int;
            }
            GiveGems(gemsWon);
    
            // With a UI, OnResultsClosed exits later; without one, the game exits at once.
            if(uiManager)
            {
                uiManager.ShowResults(gemsWon);
            }
            else
            {
                ExitGame();
            }
        }

        IEnumerator ShowConeKey(int inCone)
        {
            // One WaitForSeconds is reused, so pieces appear 0.15 seconds apart; the seven-piece
            // last cone takes about 1.05 seconds.
            WaitForSeconds waitTime = new WaitForSeconds(0.15f);
            keyCone.Clear(false, false);
            for(int s = 0; s < _cones[inCone].Count; ++s)
            {
                keyCone.SetNextSelection(_cones[inCone][s]);
                yield return waitTime;
            }
        }

        public override void MUpdate()
        {
            base.MUpdate();

            // Auto close on timer running out
            if(_autoCloseHowToPlayTimer > 0)
            {
                // When the timer crosses zero, the close handler fires once; at or below zero the
                // countdown stops.
                _autoCloseHowToPlayTimer -= Time.deltaTime;
                if(_autoCloseHowToPlayTimer <= 0 && uiManager != null)
                {
                    uiManager.BtnClicked_CloseHowToPlay();
                }
            }

            // Left clicks are taken only after BeginGame's delay and while not paused. The raycast
            // is limited to the MiniGame layer and the camera's far clip distance.
            if(_gameStarted && !IsPaused() && Input.GetMouseButtonDown(0))
            {
                Ray ray = gameCamera.ScreenPointToRay(Input.mousePosition);
                float distance = gameCamera.farClipPlane;
                int layerMask = LayerMask.GetMask("MiniGame");
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, distance, layerMask)) 
                {
                    // The effect and sound play on the click frame, but the check runs after
                    // OnSelected's delay.
                    ScoopedSelection sel = hit.collider.gameObject.GetComponent<ScoopedSelection>();
                    if(sel)
                    {
                        sel.Selected();
                        StartCoroutine(OnSelected(_me, sel.selectionType));
                        ScoopedAudio.PlayItemSelected();
                    }
                }

            }
        }

        IEnumerator OnSelected(Player inPlayer, ScoopedSelectionType inSelection)
        {
            // Caps pieces, checked or pending, at the row's length. For example, on the two-piece
            // row with none confirmed, one pending piece gives 0 + 1 < 2 and accepts a click. Two
            // pending pieces give 0 + 2, so later clicks are dropped. Clicks after the last row
            // are also dropped.
            if(inPlayer.currentCone >= _cones.Length || inPlayer.currentConeSelection + inPlayer.stackCount >= _cones[inPlayer.currentCone].Count)
            {
                // Can't select more, ignore it
                yield break;
            }

            if(inPlayer.cone)
            {
                inPlayer.cone.SetNextSelection(inSelection);
            }

            GameObject selectionObject = inPlayer.cone.GetLastSelectionObject();
            if(selectionObject)
            {
                inPlayer.headTracker.target = selectionObject.transform;
            }
            inPlayer.stackCount++;
            // Every piece waits the same 0.45 seconds plus the end of the frame, so checks run in
            // click order.
            yield return new WaitForSeconds(0.45f); 
            yield return new WaitForEndOfFrame();
           
            // Clean up stack count
            inPlayer.stackCount--;
            // Ignore anything stacked after a failure, player will have to clear the whole cone
            if(inPlayer.failedStackCount > 0 )
            {
                // These pieces were pending when an earlier piece mismatched. Each one only
                // decrements the count and is neither checked nor sent.
                inPlayer.failedStackCount--;
                yield break;
            }
            bool correctSelection = false;
            bool coneCompleted = false;
            List<ScoopedSelectionType> currentCone = _cones[inPlayer.currentCone];
            
            if(inSelection == currentCone[inPlayer.currentConeSelection])
            {
                correctSelection = true;
                inPlayer.currentConeSelection++;
                if(inPlayer.currentConeSelection >= currentCone.Count)
                {
                    inPlayer.currentCone++;
                    inPlayer.currentConeSelection = 0;
                    coneCompleted = true;
                }
            }

            if(inPlayer == _me)
            {
                // Only local checks are sent, after the delay. A wrong piece that follows correct
                // ones is sent because currentConeSelection is reset only further down, so the
                // opponent's mirrored cone hits the same mismatch and clears. A wrong first piece
                // is not sent.
                if(correctSelection || inPlayer.currentConeSelection != 0)
                {
                    MinigameXtHandler.SendMessage(miniGameID, "sc_click", ((int)inSelection).ToString());
                }
            }

            if(!correctSelection)
            {
                ScoopedAudio.PlayConeMismatched();
                inPlayer.cone.Clear(true, false);
                inPlayer.currentConeSelection = 0;
                inPlayer.headTracker.target = inPlayer.headTrackingBase;
                // Pieces still pending are marked for discard. For example, if A, B and C are
                // clicked quickly and A is wrong, stackCount is 2 after A's decrement, so B and C
                // are skipped.
                inPlayer.failedStackCount = inPlayer.stackCount;

                if(uiManager)
                {
                    uiManager.ShowNegativeExclamation(inPlayer.playerIndex);
                }
            }

            if(coneCompleted)
            {
                OnConeCompleted(inPlayer);
            }

            if(uiManager)
            {
                // The lead is compared by row index: -1 when level, 0 when the local player leads,
                // and 1 when the opponent leads.
                int leadPlayerIndex = -1;
                if(_me.currentCone != _opponent.currentCone)
                {
                    leadPlayerIndex = _me.currentCone > _opponent.currentCone ? 0 : 1;
                }
                uiManager.SetPlayerWinning(leadPlayerIndex);
            }
        }

        void OnConeCompleted(Player inPlayer)
        {
            ScoopedAudio.PlayConeMatched();
            inPlayer.cone.Clear(false, true);
            inPlayer.headTracker.target = inPlayer.headTrackingBase;
            
            // completeCones still equals the index of the row just finished, so the matching
            // display slot shows that row before the count rises.
            inPlayer.finishedCones[inPlayer.completeCones].ShowDisplayCone(_cones[inPlayer.completeCones].ToArray());

            inPlayer.completeCones++;

            if(uiManager)
            {
                uiManager.ShowConeComlete(inPlayer.playerIndex, inPlayer.completeCones);
                uiManager.ShowPositiveExclamation(inPlayer.playerIndex);
            }

            // Setup the scene for the next cone
            if(inPlayer.completeCones >= coneCount)
            {
                // Otherwise, only the local player gets the next row drawn on the key cone.
                PlayerFinished(inPlayer);
            }
            else if(inPlayer == _me)
            {
                StartCoroutine(ShowConeKey(inPlayer.currentCone));
            }
        }

        void PlayerFinished(Player inPlayer)
        {
            // The local result depends on whether the opponent's sc_done arrived first; if it did
            // not, this side sends sc_done and claims SUCCESS. Only this branch starts EndGame.
            if(inPlayer == _me)
            {
                if(_myWinCondition == EWinCondition.FAILURE)
                {
                    // Play Fail
                    SetAvatarAnimation(inPlayer.playerInfoIndex, "PVP_Fail", false, false);
                    
                }
                else
                {
                    MinigameXtHandler.SendMessage(miniGameID, "sc_done");
                    // Won - Play Cheer
                    SetAvatarAnimation(inPlayer.playerInfoIndex, "PVP_Celebrate", false, false);
                    inPlayer.winnerFX.SetActive(true);
                    _myWinCondition = EWinCondition.SUCCESS;
                }
                StartCoroutine(EndGame());
            }
            else
            {
                // The opponent's replayed finish never sets the result; it only picks their
                // animation.
                if(_myWinCondition != EWinCondition.SUCCESS)
                {
                    // Play Lose
                    SetAvatarAnimation(inPlayer.playerInfoIndex, "PVP_Celebrate", false, false);
                    inPlayer.winnerFX.SetActive(true);
                }
                else
                {
                    // Opponent Lost - Play Fail
                    SetAvatarAnimation(inPlayer.playerInfoIndex, "PVP_Fail", false, false);
                }
            }
            inPlayer.lookAtHeadTracking.enabled = false;
        }

        public void OnHowToPlayClosed()
        {
            // BeginGame hides the waiting display shown here when a start message arrives.
            MinigameXtHandler.SendMessage(miniGameID, "ready");
            _autoCloseHowToPlayTimer = -1;
            if(uiManager)
            {
                uiManager.ShowWaitingForPlayer();
            }
        }

        public void OnResultsClosed()
        {
            ExitGame();
        }

        /// <summary>
        /// Left empty; pausing affects this manager only through MUpdate's IsPaused check.
        /// </summary>
        public override void OnGamePaused()
        {
            
        }

        public override void OnGameUnPaused()
        {
            
        }
    }

    public class ScoopedSelection : MonoBehaviour
    {
        public ScoopedSelectionType selectionType;
        public ParticleSystem selectedFX;

        /// <summary>
        /// The first selection activates the effect's object; after that, each selection emits one
        /// particle.
        /// </summary>
        public void Selected()
        {
            Dbg.Log("Scooped: Selected " + selectionType.ToString());
            if(selectedFX)
            {
                if(selectedFX.gameObject.activeSelf)
                {
                    selectedFX.Emit(1);
                }
                else
                {
                    selectedFX.gameObject.SetActive(true);
                }
            }
        }
    }

    public class ScoopedUIActions : MiniGameUIActions
    {
        private ScoopedGameManager _game;

        void Start()
        {
            _game = ScoopedGameManager.instance;
        }

        void PopupClosed()
        {
            _game.UnPause();
        }

        /// <summary>
        /// Confirm unpauses and exits, and cancel only unpauses. The popup type is not used.
        /// </summary>
        public override void ButtonGreen(MiniGamePopupType inType)
        {
            PopupClosed();
            _game.ExitGame();
        }

        public override void ButtonRed(MiniGamePopupType inType)
        {
            PopupClosed();
        }
    }
}
