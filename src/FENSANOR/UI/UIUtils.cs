/*
 * Plays or stops NGUI tweens by their integer tweenGroup. Each helper collects the UITweener
 * components that GetComponentsInChildren finds on a GameObject and keeps those whose tweenGroup
 * matches. PlayTweenGroup either restarts each match from the start of the chosen direction or
 * plays it on from where it stands. StopTweenGroup can rewind each match and then disables it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FENSANOR.UI
{
    public static class UIUtils
    {
        /// <summary>
        /// Tween group numbers that the buttons share.
        /// </summary>
        public enum TweenType
        {
            ScaleIn
        }

        public static void PlayTweenGroup(UITweener tween, bool forward = true, bool startOver = true,
            float delay = -1, bool logVerbose = false)
        {
            // Searches from the tween's own GameObject, so every tween in that group on it or its
            // children plays too; random durations cannot be passed through this overload.
            PlayTweenGroup(tween.gameObject, tween.tweenGroup, forward, startOver, delay, logVerbose);
        }

        /// <summary>
        /// this is to get around the things disable by default and re-enable only when you play the group
        /// </summary>
        public static void PlayTweenGroup(GameObject gameObject, int tweenGroup, bool forward = true,
            bool startOver = true, float delay = -1, bool logVerbose = false,
            float randMin = -1, float randMax = -1)
        {
            var tweensInGroup = new List<UITweener>();
            foreach (UITweener iTween in gameObject.GetComponentsInChildren<UITweener>())
            {
                if (iTween.tweenGroup == tweenGroup)
                {
                    tweensInGroup.Add(iTween);
                }
            }

            // An empty group is only reported when logVerbose is set; the loops below then do
            // nothing.
            if (tweensInGroup.Count == 0 && logVerbose)
            {
                Dbg.LogWarning("Could not play tween group " + tweenGroup + " because no tweens were found");
            }
            if (startOver)
            {
                // Restarting sets tweenFactor to 0 when going forward or 1 when going backward, so
                // each tween runs its full length; a negative delay such as the default -1 keeps
                // each tween's own delay.
                var factor = 0f;
                if (!forward)
                {
                    factor = 1f;
                }

                for (var iTween = 0; iTween < tweensInGroup.Count; iTween++)
                {
                    var tween = tweensInGroup[iTween];
                    if (delay >= 0)
                    {
                        tween.delay = delay;
                    }
                    tween.tweenFactor = factor;
                    tween.Play(forward);
                }
            }
            else
            {
                for (var iTween = 0; iTween < tweensInGroup.Count; iTween++)
                {
                    var tween = tweensInGroup[iTween];
                    tween.Play(forward);
                    // A random duration is used only when neither bound is -1, e.g. 0.5 and 1.5
                    // give a duration in that range; it is set after Play.
                    if (randMin != -1f && randMax != -1)
                    {
                        tween.duration = Random.Range(randMin, randMax);
                    }
                }
            }
        }

        public static void StopTweenGroup(GameObject gameObject, int tweenGroup, bool resetToFrom)
        {
            var tweensInGroup = new List<UITweener>();
            foreach (UITweener iTween in gameObject.GetComponentsInChildren<UITweener>())
            {
                if (iTween.tweenGroup == tweenGroup)
                {
                    tweensInGroup.Add(iTween);
                }
            }

            for (var iTween = 0; iTween < tweensInGroup.Count; iTween++)
            {
                var tween = tweensInGroup[iTween];
                if (resetToFrom)
                {
                    tween.ResetToBeginning();
                }
                // Disabling the component stops the tween; without resetToFrom it keeps its
                // current value.
                tween.enabled = false;
            }
        }
    }
}
