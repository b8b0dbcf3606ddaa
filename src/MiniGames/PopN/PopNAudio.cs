/*
 * Holds inspector-set audio IDs for the balloon game and offers static helpers that play them
 * through the shared AudioManager. Awake registers the newest instance as the static one; if
 * another is already registered it logs an error but still replaces it. Each helper does nothing
 * when no instance exists.
 */
using UnityEngine;

namespace MiniGames.PopN
{
    public class PopNAudio : MonoBehaviour
    {

        [RootSelector("Correct Balloon","AudioChartData")]
        public string correctBalloon = null;

        [RootSelector("Incorrect Balloon","AudioChartData")]
        public string incorrectBalloon = null;

        [RootSelector("Bonus Balloon","AudioChartData")]
        public string bonusBalloon = null;

        [RootSelector("Bomb Balloon","AudioChartData")]
        public string bombBalloon = null;

        [RootSelector("Pop Balloon","AudioChartData")]
        public string popBalloon = null;

        [RootSelector("How To Play","AudioChartData")]
        public string howToPlay = null;

        [RootSelector("How To Play Popup","AudioChartData")]
        public string howToPlayPopup = null;

        [RootSelector("First Place","AudioChartData")]
        public string firstPlace = null;

        [RootSelector("Second Place","AudioChartData")]
        public string secondPlace = null;

        [RootSelector("Ready","AudioChartData")]
        public string ready = null;

        /// <summary>
        /// Set in Awake and read by every static helper.
        /// </summary>
        private static PopNAudio _instance;
        public static PopNAudio instance { get { return _instance; } }

        private void Awake()
        {
            if (_instance != null)
            {
                //complain
                Dbg.LogError("Multiple Instances of ScoopedAudio!");
            }

            _instance = this;
        }

		/// <summary>
		/// Returns null without playing when there is no AudioManager or the ID is null or empty,
		/// so an unset field is skipped.
		/// </summary>
		public static RuntimeAudioObject PlaySound(string inAudioId)
		{
			if(SingletonManagerBase<AudioManager>.instance == null || string.IsNullOrEmpty(inAudioId))
			{
				return null;
			}

			return SingletonManagerBase<AudioManager>.instance.PlaySound(inAudioId);
		}

        public static void PlayCorrectBalloon()
        {
            // Unity's bool conversion also treats a destroyed instance as missing.
            if (instance) PlaySound(instance.correctBalloon);
        }

        public static void PlayInCorrectBalloon()
        {
            if (instance) PlaySound(instance.incorrectBalloon);
        }

        public static void PlayBonusBalloon()
        {
            if (instance) PlaySound(instance.bonusBalloon);
        }

        public static void PlayBombBalloon()
        {
            if (instance) PlaySound(instance.bombBalloon);
        }

        public static void PlayPopBalloon()
        {
            if (instance) PlaySound(instance.popBalloon);
        }

        /// <summary>
        /// The only helper that returns the playing sound, so the caller can stop it. It returns
        /// null when nothing plays.
        /// </summary>
        public static RuntimeAudioObject PlayHowToPlay()
        {
            RuntimeAudioObject retVal = null;
            if (instance) retVal = PlaySound(instance.howToPlay);
            return retVal;
        }

        public static void PlayHowToPlayPopup()
        {
            if (instance) PlaySound(instance.howToPlayPopup);
        }

        public static void PlayFirstPlace()
        {
            if (instance) PlaySound(instance.firstPlace);
        }

        public static void PlaySecondPlace()
        {
            if (instance) PlaySound(instance.secondPlace);
        }

        public static void PlayReady()
        {
            if (instance) PlaySound(instance.ready);
        }
    }
}
