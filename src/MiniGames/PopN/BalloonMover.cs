/*
 * Drives one spawned balloon. Each frame it rises and sways sideways through its Rigidbody, and it
 * removes itself when popped. Setup must run first, passing the shared tuning, the balloon's ID
 * and a random sway-phase value; until then Update does nothing. PopBalloon is reached from a
 * local click, a pop reported elsewhere, the round ending or a boundary trigger, and the pop type
 * decides the sounds and burst effects.
 */
using UnityEngine;

namespace MiniGames.PopN
{
    public class BalloonMover : MonoBehaviour
    {
        /// <summary>
        /// Sway direction, fixed from the right vector at Setup, so later rotation does not change
        /// it.
        /// </summary>
        Vector3 _axis;

        Rigidbody _rb;

        public GameObject balloonBurstFX;
        public GameObject balloonBurstFXNegative;
        public GameObject balloonBurstWrongFX;
        [RootSelector("FGchannelSelect", "AudioChartData")]
        public string       _popSoundFX             = null;
        GameObject[] _currentSelection;

        public BalloonType balloonType;

        BalloonManager.BalloonInfo _balloonInfo;

        PopNGameManager game = null;
        float                   _timingOffset;
        /// <summary>
        /// Sound started by EnterScreen for negative balloons, kept so that ExitScreen or
        /// PopBalloon can stop it.
        /// </summary>
        RuntimeAudioObject      _loopingSound;

        /// <summary>
        /// Assigned by BalloonManager and checked with the game manager for pops made elsewhere.
        /// </summary>
        int                     _balloonID;

        public void Setup(BalloonManager.BalloonInfo inInfo, int inID, float inRandomValue)
        {
            _balloonInfo        = inInfo;
            _balloonID          = inID;

            _axis               = transform.right;

            // Phase shift in radians: offset × draw × π/2. An offset of 1 and a draw of 0.5 give
            // about 0.785.
            _timingOffset       = _balloonInfo.balloonTimingOffset * inRandomValue * Mathf.PI / 2.0f;

            _rb                 = gameObject.GetComponent<Rigidbody>();

            // Adds a Rigidbody if missing, with gravity off and Z frozen, so motion stays in the
            // screen plane.
            if (_rb == null)
                _rb = gameObject.AddComponent<Rigidbody>();

            _rb.useGravity = false;
            _rb.constraints = RigidbodyConstraints.FreezePositionZ;

            game = PopNGameManager.instance;
        }

        /// <summary>
        /// Removes the balloon when the round is inactive, pops it as NetworkedPlayer when the
        /// manager reports its ID popped, and otherwise moves it.
        /// </summary>
        void Update ()
        {
            if (_balloonInfo == null)
                return;

            if (game.IsRoundActive ()) {

                if (game.NetworkPopped (_balloonID) == false) {
                    // Rise speed is picked between moveMin and moveMax every frame, 4 units per
                    // second by default.
                    float                   moveMin         = 4.0f;
                    float                   moveMax         = 4.0f;
                    MiniGameBalanceDef      mgbDef          = MiniGameBalanceChartData.GetDefWithDefID("28774", true);
                    if (mgbDef != null) moveMax = mgbDef.Float;
                    mgbDef      = MiniGameBalanceChartData.GetDefWithDefID("28776", true);
                    if (mgbDef != null) moveMin = mgbDef.Float;

                    Vector3         moveAmount      = (gameObject.transform.position) + (transform.up * (Time.deltaTime * UnityEngine.Random.Range(moveMin, moveMax)));
                    // The sine of time × frequency + phase, times magnitude, is later scaled by
                    // deltaTime, so magnitude acts as the peak sideways speed.
                    Vector3         axisMove        = ((_axis) * (Mathf.Sin(Time.time * _balloonInfo.balloonFrequency + _timingOffset) * _balloonInfo.balloonMagnitude));
                    moveAmount += (axisMove * Time.deltaTime);

                    _rb.MovePosition (moveAmount);
                } else {
                    PopBalloon (PoppedType.NetworkedPlayer);
                }
            } else {
                PopBalloon (PoppedType.RemoveIt);
            }
        }

        /// <summary>
        /// Unity calls this when the balloon's collider is clicked.
        /// </summary>
        void OnMouseDown() {

            PopBalloon (PoppedType.LocalPlayer);
        }

        /// <summary>
        /// Plays the entry sound. Negative balloons also start a second sound that is held until
        /// exit or pop.
        /// </summary>
        public void EnterScreen() {
            SingletonManagerBase<AudioManager>.instance.PlaySound("28814");
            if (balloonType == BalloonType.Negative)
                _loopingSound = SingletonManagerBase<AudioManager>.instance.PlaySound("28818");
        }

        public void ExitScreen() {
            if (_loopingSound != null) {
                _loopingSound.Stop(false);
                _loopingSound = null;
            }
        }

        public void PopBalloon(PoppedType poppedType) {

            // OnBalloonPopped is always called. A local pop passes the ID and must get true back
            // or the balloon stays; other types pass -1 and proceed whatever it returns.
            if (game.OnBalloonPopped(balloonType, poppedType, (poppedType == PoppedType.LocalPlayer) ? _balloonID : -1) == true || poppedType != PoppedType.LocalPlayer) {

                // For yellow and purple, a match with the player's own type gives the normal
                // burst, and a mismatch gives an extra sound and the wrong burst.
                if (poppedType == PoppedType.LocalPlayer) {

                    SingletonManagerBase<AudioManager>.instance.PlaySound(_popSoundFX);

                    switch (balloonType) {
                        case BalloonType.Yellow: {

                                if (game.GetMyBalloonType() == balloonType) {
                                    Instantiate(balloonBurstFX, transform.position, transform.rotation);
                                } else {
                                    SingletonManagerBase<AudioManager>.instance.PlaySound("28869");
                                    Instantiate(balloonBurstWrongFX, transform.position, transform.rotation);
                                }
                            }
                        break;

                        case BalloonType.Purple: {
                                if (game.GetMyBalloonType() == balloonType) {
                                    Instantiate(balloonBurstFX, transform.position, transform.rotation);
                                } else {
                                    SingletonManagerBase<AudioManager>.instance.PlaySound("28869");
                                    Instantiate(balloonBurstWrongFX, transform.position, transform.rotation);
                                }
                            }
                        break;

                        case BalloonType.Negative: {
                                SingletonManagerBase<AudioManager>.instance.PlaySound("28870");
                                Instantiate(balloonBurstFXNegative, transform.position, transform.rotation);
                            }
                        break;

                        case BalloonType.Positive: {
                                Instantiate(balloonBurstFX, transform.position, transform.rotation);
                            }
                        break;
                    }
                } else if (poppedType == PoppedType.NetworkedPlayer) {

                    // No match check is made here. RemoveIt skips sound and effects entirely.
                    SingletonManagerBase<AudioManager>.instance.PlaySound(_popSoundFX);

                    switch (balloonType) {
                    case BalloonType.Yellow: {

                            Instantiate(balloonBurstFX, transform.position, transform.rotation);
                        }
                        break;

                    case BalloonType.Purple: {

                            Instantiate(balloonBurstFX, transform.position, transform.rotation);
                        }
                        break;

                    case BalloonType.Negative: {
                            Instantiate(balloonBurstFXNegative, transform.position, transform.rotation);
                        }
                        break;

                    case BalloonType.Positive: {
                            Instantiate(balloonBurstFX, transform.position, transform.rotation);
                        }
                        break;
                    }
                }

                // Stops the held sound before destroying the balloon, since ExitScreen may not
                // have run.
                if (_loopingSound != null) {
                    _loopingSound.Stop(false);
                    _loopingSound = null;
                }

                Destroy (this.gameObject);
            }
        }
    }
}
