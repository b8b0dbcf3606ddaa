/*
 * Gives the Scooped mini game a static call for each of its sound cues. Every call reads one
 * string field from the shared instance and passes it to the inherited PlaySound. A call does
 * nothing when no instance is set, so game code can fire sounds without holding a reference.
 */
namespace MiniGames.Scooped
{
    public class ScoopedAudio : MiniGameAudio<ScoopedAudio>
    {
        /// <summary>
        /// Each field holds a value picked through the RootSelector attribute from the
        /// AudioChartData chart. The matching static call below passes it unchanged to PlaySound,
        /// so a new cue needs both a field here and a call below.
        /// </summary>
        [RootSelector("Item Selected", "AudioChartData")]
        public string itemSelected;
        [RootSelector("Ice Cream Selected", "AudioChartData")]
        public string iceCreamSelected;
        [RootSelector("Chocolate Syrup Selected", "AudioChartData")]
        public string chocolateSyrupSelected;
        [RootSelector("Sprinkles Selected", "AudioChartData")]
        public string sprinklesSelected;
        [RootSelector("Chocolate Chips Selected", "AudioChartData")]
        public string chocolateChipsSelected;
        [RootSelector("Cone Matched", "AudioChartData")]
        public string coneMatched;
        [RootSelector("Cone Mismatched", "AudioChartData")]
        public string coneMismatched;
        [RootSelector("How To Play", "AudioChartData")]
        public string howToPlay;
        [RootSelector("How To Play Popup", "AudioChartData")]
        public string howToPlayPopup;
        [RootSelector("First Place", "AudioChartData")]
        public string firstPlace;
        [RootSelector("Second Place", "AudioChartData")]
        public string secondPlace;
        [RootSelector("Ready", "AudioChartData")]
        public string ready;

        public static void PlayItemSelected()
        {
            // The instance test turns the call into a silent no-op whenever the base's static
            // instance is unset.
            if(instance) PlaySound(instance.itemSelected);
        }

        public static void PlayIceCreamSelected()
        {
            if(instance) PlaySound(instance.iceCreamSelected);
        }

        public static void PlayChocolateSyrupSelected()
        {
            if(instance) PlaySound(instance.chocolateSyrupSelected);
        }

        public static void PlaySprinklesSelected()
        {
            if(instance) PlaySound(instance.sprinklesSelected);
        }

        public static void PlayChocolateChipsSelected()
        {
            if(instance) PlaySound(instance.chocolateChipsSelected);
        }

        public static void PlayConeMatched()
        {
            if(instance) PlaySound(instance.coneMatched);
        }

        public static void PlayConeMismatched()
        {
            if(instance) PlaySound(instance.coneMismatched);
        }

        /// <summary>
        /// Unlike the other calls, this one returns the RuntimeAudioObject that PlaySound gives
        /// back, so the caller can keep hold of the instructions audio. It returns null when no
        /// instance is set.
        /// </summary>
        public static RuntimeAudioObject PlayHowToPlay()
        {
            RuntimeAudioObject ao = null;
            if(instance)
            {
                ao = PlaySound(instance.howToPlay);
            }
            return ao;
        }

        public static void PlayHowToPlayPopup()
        {
            if(instance) PlaySound(instance.howToPlayPopup);
        }

        public static void PlayFirstPlace()
        {
            if(instance) PlaySound(instance.firstPlace);
        }

        public static void PlaySecondPlace()
        {
            if(instance) PlaySound(instance.secondPlace);
        }

        public static void PlayReady()
        {
            if(instance) PlaySound(instance.ready);
        }
    }
}
