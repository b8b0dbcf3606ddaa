/*
 * Shows one Achievement as a notification item. Setup fills the label, works out the bar's start
 * and end fractions, puts the bar at the start value and plays tween group 10.
 * StartProgressionBarAnim runs tweenProgressBar from the start value to the end value. While
 * _barAnimating is set, MUpdate copies widgetProgressBar.alpha into the bar. OnProgressBarComplete
 * snaps the bar to the end value and marks the item completed if the achievement is.
 */
using UnityEngine;

namespace FENSANOR.UI
{
    [ManagedBehaviourManager("WindowManager")]
    public class UI_AchievementItem : ManagedBehaviour
    {
        public UILabel label;
        public UIProgressBar progressBar;
        public UIWidget widgetProgressBar;
        public TweenAlpha tweenProgressBar;
        private Achievement _achievement;

        [Header("ProgressBar")]
        private float _progressBarTime = 2f;

        private float _barStartValue;
        private float _barEndValue;
        private bool _barAnimating;

        public GameObject groupCompleted;


        public void Setup(Achievement inAchievement)
        {
            label.text = inAchievement.text;
            _achievement = inAchievement;

            // The float casts avoid integer division: prevProgress 3, progress 7 and target 10
            // give 0.3 and 0.7, where plain ints would give 0 for both; a target of 0 gives an
            // infinite or NaN fraction rather than an exception.
            _barStartValue = (float) inAchievement.prevProgress/(float) inAchievement.progressTarget; //calc achievement startvalue
            _barEndValue = (float) inAchievement.progress/(float) inAchievement.progressTarget; //calc achievement end value

            progressBar.value = _barStartValue;

            Dbg.Log("Achievement Name = " + inAchievement.text);
            Dbg.Log("Achievement start value = " + _barStartValue);
            Dbg.Log("Achievement end value = " + _barEndValue);

            StartNotification();
        }

        public void BtnClicked_OpenAchievementWindow()
        {
        }


        public override void MUpdate()
        {
            base.MUpdate();
            if (_barAnimating)
            {
                // Reads the widget's alpha each frame as the bar value, so the alpha tween sets
                // the bar's motion.
                progressBar.value = widgetProgressBar.alpha;
            }
        }

        /// <summary>
        /// tween in item
        /// </summary>
        private void StartNotification()
        {
            UIUtils.PlayTweenGroup(gameObject, 10);
        }

        /// <summary>
        /// tween in bar
        /// </summary>
        public void StartProgressionBarAnim()
        {
            _barAnimating = true;
            tweenProgressBar.duration = _progressBarTime;
            tweenProgressBar.from = _barStartValue;
            tweenProgressBar.to = _barEndValue;
            // Rewinding before Play makes a repeated call start again at _barStartValue instead of
            // where the last run stopped.
            tweenProgressBar.ResetToBeginning();
            tweenProgressBar.Play(true);
        }

        /// <summary>
        /// Triggered from inspector tween callback, to tell the bar its finished
        /// </summary>
        public void OnProgressBarComplete()
        {
            // Snaps to the exact end value in case the last per-frame copy stopped short of it.
            progressBar.value = _barEndValue;
            if (_achievement.status == Achievement.EStatus.COMPLETED)
            {
                MarkCompleted();
            }
            _barAnimating = false;
        }

        public void MarkCompleted()
        {
            //adding extra time to change to star item sprite
            SharedUtils.SetActiveUI(groupCompleted, true);

            var achievementPopup =
                (UI_Popup_Achievement_Notification) WindowManager.GetWindow("UI_Popup_Achievement_Notification");
            // Extends the notification popup's timer by 2 seconds; the cast throws if that window
            // is of another type.
            achievementPopup.AddToTimer(2f);
        }

        public void TweenOut()
        {
            UIUtils.PlayTweenGroup(gameObject, 11);
        }

        public void DestroyItem()
        {
            Destroy(gameObject);
        }
    }
}
