/*
 * Spawns the balloons of the popping mini-game from three coroutines: one for yellow and purple
 * pairs, one for negative balloons and one for positive ones. SetSeed must run before
 * StartBalloons. It fills a fixed table of random values for each kind and resets the ID counters.
 * StartBalloons caches the game manager and starts the coroutines. Every choice of prefab, spawn
 * point, yaw, wait and sway phase is read from these tables in a fixed order, so the same seed
 * yields the same sequence of balloons and IDs.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.PopN {
    public class BalloonManager : MonoBehaviour
    {
        public GameObject[] yellowBalloons;
        public GameObject[] purpleBalloons;
        public GameObject[] positiveBalloons;
        public GameObject[] negativeBalloons;
        public Transform[] spawnPoints;
        public Transform[] spawnPointsBad;
        public Transform[] spawnPointsBonus;

        public Vector3 spawnValues;
        public BalloonInfo balloonInfo;

        /// <summary>
        /// Tuning shared by reference with every balloon spawned here. BalloonMover reads the
        /// frequency, magnitude and timing offset to build its sideways sway.
        /// </summary>
        [System.Serializable] public class BalloonInfo {
            public float 		balloonFrequency;
            public float 		balloonMagnitude;
            public float    	balloonTimingOffset;
            public int 		    scoreValue;
            public int 		    scoreValueBonus;
            public int          scoreValueBad;
        }

        /// <summary>
        /// Checked at the top of each spawn loop. Start clears it so nothing spawns before
        /// StartBalloons.
        /// </summary>
        public bool         balloonsActive;

        /// <summary>
        /// There is one table per balloon kind, so one coroutine's draws never shift the values
        /// another coroutine receives, whatever the timing between them.
        /// </summary>
        float[]             _randomGeneratorGood;
        float[]             _randomGeneratorBad;
        float[]             _randomGeneratorBonus;
        int                 _randomGeneratorIndexGood;
        int                 _randomGeneratorIndexBad;
        int                 _randomGeneratorIndexBonus;

        /// <summary>
        /// Next ID for each kind. SetSeed starts them at 0, 20000 and 40000 so the kinds get
        /// separate ranges.
        /// </summary>
        int                 _balloonID_Good;
        int                 _balloonID_Bad;
        int                 _balloonID_Bonus;

        PopNGameManager     game            = null;

        // Use this for initialization
        void Start ()
        {
            balloonsActive = false;
        }

        /// <summary>
        /// Resets the IDs and read positions and regenerates all three tables, so calling it again
        /// with the same seed restarts the identical sequence.
        /// </summary>
        public void SetSeed(int inSeed) {
            _balloonID_Good = 0;
            _balloonID_Bad = 20000;
            _balloonID_Bonus = 40000;

            // The tables are filled right away, so later use of the global generator elsewhere
            // cannot change them.
            Random.seed                 = inSeed;
            _randomGeneratorIndexGood   = 0;
            _randomGeneratorIndexBad    = 0;
            _randomGeneratorIndexBonus  = 0;

            int     size                = 100;

            _randomGeneratorGood        = new float[size];
            _randomGeneratorBad         = new float[size];
            _randomGeneratorBonus       = new float[size];

            // Values are drawn good, bad, bonus for each index, so changing this order or the size
            // of 100 changes every table for a given seed.
            for (int idx = 0; idx < size; ++idx) {
                _randomGeneratorGood[idx] = Random.value;
                _randomGeneratorBad[idx] = Random.value;
                _randomGeneratorBonus[idx] = Random.value;
            }
        }

        /// <summary>
        /// Only clears the flag. Each coroutine stops when it next reaches its loop check, so one
        /// that is already waiting still finishes its current pass.
        /// </summary>
        public void StopBalloons() {
            balloonsActive = false;
        }

        /// <summary>
        /// Needs SetSeed first, because the coroutines read the tables at once. Each call starts
        /// another set of three coroutines.
        /// </summary>
        public void StartBalloons(){
            game = PopNGameManager.instance;

            balloonsActive = true;
            StartCoroutine(SpawnBadBalloons());
            StartCoroutine(SpawnBalloons());
            StartCoroutine(BonusBalloons());
        }

        /// <summary>
        /// Returns the next stored value for the kind and advances that kind's index, wrapping to 0
        /// at the end, so values repeat every 100 draws. Bonus and any other value share the
        /// default branch.
        /// </summary>
        public float GetNextBalloonRandomValue(BalloonRandomType inType) {

            float   retVal;

            switch(inType) {
                case BalloonRandomType.Good: {
                    retVal = _randomGeneratorGood[_randomGeneratorIndexGood++];
                    if (_randomGeneratorIndexGood >= _randomGeneratorGood.Length)
                        _randomGeneratorIndexGood = 0;
                }
                break;

                case BalloonRandomType.Bad: {
                    retVal = _randomGeneratorBad[_randomGeneratorIndexBad++];
                    if (_randomGeneratorIndexBad >= _randomGeneratorBad.Length)
                        _randomGeneratorIndexBad = 0;
                }
                break;

                default: {
                    retVal = _randomGeneratorBonus[_randomGeneratorIndexBonus++];
                    if (_randomGeneratorIndexBonus >= _randomGeneratorBonus.Length)
                        _randomGeneratorIndexBonus = 0;
                }
                break;
            }

            return retVal;
        }

        /// <summary>
        /// Picks index (int)(draw × (Length - 1)), which reaches the last slot only on a draw of
        /// 1.0. It then swaps the chosen point into that slot, so it is unlikely to be picked next
        /// time. With 5 points and a draw of 0.6 the index is (int)2.4 = 2, points 2 and 4 swap,
        /// and the old point 2's position is returned.
        /// </summary>
        public Vector3 GetNextSpawnPoint() {

            int     vIndex      = (int)(GetNextBalloonRandomValue(BalloonRandomType.Good) * (spawnPoints.Length - 1));
            Transform tempTrans = spawnPoints[vIndex];

            spawnPoints[vIndex] = spawnPoints[ spawnPoints.Length - 1 ];
            spawnPoints[spawnPoints.Length - 1] = tempTrans;

            return tempTrans.position;
        }

        /// <summary>
        /// Same swap-to-end choice, over spawnPointsBad and the Bad table.
        /// </summary>
        public Vector3 GetNextSpawnPointBad() {

            int     vIndex      = (int)(GetNextBalloonRandomValue(BalloonRandomType.Bad) * (spawnPointsBad.Length - 1));
            Transform tempTrans = spawnPointsBad[vIndex];

            spawnPointsBad[vIndex] = spawnPointsBad[ spawnPointsBad.Length - 1 ];
            spawnPointsBad[spawnPointsBad.Length - 1] = tempTrans;

            return tempTrans.position;
        }

        /// <summary>
        /// Same choice, over spawnPointsBonus and the Bonus table.
        /// </summary>
        public Vector3 GetNextSpawnPointBonus() {

            int     vIndex      = (int)(GetNextBalloonRandomValue(BalloonRandomType.Bonus) * (spawnPointsBonus.Length - 1));
            Transform tempTrans = spawnPointsBonus[vIndex];

            spawnPointsBonus[vIndex] = spawnPointsBonus[ spawnPointsBonus.Length - 1 ];
            spawnPointsBonus[spawnPointsBonus.Length - 1] = tempTrans;

            return tempTrans.position;
        }

        /// <summary>
        /// Each pass spawns one yellow and one purple balloon that share one yaw, then waits a
        /// random time.
        /// </summary>
        IEnumerator SpawnBalloons ()
        {
            float                   spawnMin        = 0.5f;
            float                   spawnMax        = 2.0f;
            // Balance chart entries, when present, replace the default range of 0.5 to 2.0
            // seconds.
            MiniGameBalanceDef      mgbDef          = MiniGameBalanceChartData.GetDefWithDefID("28775", true);
            if (mgbDef != null) spawnMax = mgbDef.Float;
            mgbDef      = MiniGameBalanceChartData.GetDefWithDefID("28773", true);
            if (mgbDef != null) spawnMin = mgbDef.Float;

            while (balloonsActive)
            {
                // Yaw is -20 + draw × 40, so between -20 and 20 degrees. A draw of 0.25 gives -10.
                Quaternion spawnRotation = Quaternion.Euler (new Vector3(0.0f, -20.0f + GetNextBalloonRandomValue(BalloonRandomType.Good) * 40.0f, 0.0f));

                // Both IDs are taken even when a balloon is skipped, which keeps the ID count in
                // step with the draws.
                int     balloonID1      = _balloonID_Good++;
                int     balloonID2      = _balloonID_Good++;

                // A balloon already popped elsewhere is not created, but its random draws are
                // still made.
                GameObject  balloonsY   = yellowBalloons[(int)(GetNextBalloonRandomValue(BalloonRandomType.Good) * yellowBalloons.Length)];
                Vector3     spawnPosY   = GetNextSpawnPoint ();
                float       randomY     = GetNextBalloonRandomValue(BalloonRandomType.Good);
                if (game.NetworkPopped(balloonID1) == false) {
                    GameObject balloonMoverY = SharedUtils.Instance(balloonsY, spawnPosY, spawnRotation) as GameObject;
                    BalloonMover        bY  = balloonMoverY.GetComponent<BalloonMover> ();
                    bY.Setup(balloonInfo, balloonID1, randomY);
                }

                GameObject  balloonsP   = purpleBalloons[(int)(GetNextBalloonRandomValue(BalloonRandomType.Good) * purpleBalloons.Length)];
                Vector3     spawnPosP   = GetNextSpawnPoint ();
                float       randomP     = GetNextBalloonRandomValue(BalloonRandomType.Good);
                if (game.NetworkPopped(balloonID2) == false) {
                    GameObject balloonMoverP = SharedUtils.Instance(balloonsP, spawnPosP, spawnRotation) as GameObject;
                    BalloonMover        bP  = balloonMoverP.GetComponent<BalloonMover> ();
                    bP.Setup (balloonInfo, balloonID2, randomP);
                }

                // Waits spawnMin + draw × (spawnMax - spawnMin). With the defaults, a draw of 0.5
                // gives 1.25 seconds.
                yield return new WaitForSeconds (spawnMin + GetNextBalloonRandomValue(BalloonRandomType.Good) * (spawnMax - spawnMin));
            }
        }

        /// <summary>
        /// Waits before each spawn, so the first negative balloon appears after at least spawnMin
        /// seconds, 8 by default.
        /// </summary>
        IEnumerator SpawnBadBalloons ()
        {
            float                   spawnMin        = 8.0f;
            float                   spawnMax        = 15.0f;
            MiniGameBalanceDef      mgbDef          = MiniGameBalanceChartData.GetDefWithDefID("28778", true);
            if (mgbDef != null) spawnMax = mgbDef.Float;
            mgbDef      = MiniGameBalanceChartData.GetDefWithDefID("28780", true);
            if (mgbDef != null) spawnMin = mgbDef.Float;

            while (balloonsActive)
            {
                yield return new WaitForSeconds (spawnMin + GetNextBalloonRandomValue(BalloonRandomType.Bad) * (spawnMax - spawnMin));

                Quaternion spawnRotation = Quaternion.Euler (new Vector3(0.0f, -20.0f + GetNextBalloonRandomValue(BalloonRandomType.Bad) * 40.0f, 0.0f));

                // Each pass draws in a fixed order: wait, yaw, prefab, spawn point, sway phase.
                // Reordering these calls changes which value each one gets for a seed.
                GameObject  balloonsN   = negativeBalloons[(int)(GetNextBalloonRandomValue(BalloonRandomType.Bad) * negativeBalloons.Length)];
                GameObject balloonMoverN = SharedUtils.Instance(balloonsN, GetNextSpawnPointBad (), spawnRotation) as GameObject;
                BalloonMover        bN  = balloonMoverN.GetComponent<BalloonMover> ();
                bN.Setup(balloonInfo, _balloonID_Bad++, GetNextBalloonRandomValue(BalloonRandomType.Bad));
            }
        }

        /// <summary>
        /// Mirrors SpawnBadBalloons for positive balloons, using the Bonus table, the bonus spawn
        /// points and a default wait of 10 to 15 seconds.
        /// </summary>
        IEnumerator BonusBalloons ()
        {
            float                   spawnMin        = 10.0f;
            float                   spawnMax        = 15.0f;
            MiniGameBalanceDef      mgbDef          = MiniGameBalanceChartData.GetDefWithDefID("28779", true);
            if (mgbDef != null) spawnMax = mgbDef.Float;
            mgbDef          = MiniGameBalanceChartData.GetDefWithDefID("28777", true);
            if (mgbDef != null) spawnMin = mgbDef.Float;

            while (balloonsActive)
            {
                yield return new WaitForSeconds (spawnMin + GetNextBalloonRandomValue(BalloonRandomType.Bonus) * (spawnMax - spawnMin));

                Quaternion spawnRotation = Quaternion.Euler (new Vector3(0.0f, -20.0f + GetNextBalloonRandomValue(BalloonRandomType.Bonus) * 40.0f, 0.0f));

                GameObject  balloonsB   = positiveBalloons[(int)(GetNextBalloonRandomValue(BalloonRandomType.Bonus) * positiveBalloons.Length)];
                GameObject balloonMoverB = SharedUtils.Instance(balloonsB, GetNextSpawnPointBonus (), spawnRotation) as GameObject;
                BalloonMover        bB  = balloonMoverB.GetComponent<BalloonMover> ();
                bB.Setup(balloonInfo, _balloonID_Bonus++, GetNextBalloonRandomValue(BalloonRandomType.Bonus));
            }
        }
    }
}
