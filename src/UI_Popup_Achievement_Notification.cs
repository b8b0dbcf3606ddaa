/*
 * Shows achievement notifications one at a time from a queue, inside a grid. MUpdate spawns the
 * head of the queue only when the grid has no children and starts a display countdown. When the
 * countdown runs out, the oldest shown item is tweened out. AddToDisplayQueue feeds the queue, and
 * AddToTimer sets how long later items stay up.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using FENSANOR.NGUI;

public class UI_Popup_Achievement_Notification : UIWindow
{
    public UIGrid grid;
    public UI_AchievementItem achievementItem;

    private Achievement _achievement;

    private float _displayTimer;
    /// <summary>
    /// Seconds each notification stays before being tweened out, copied into _displayTimer at each
    /// spawn.
    /// </summary>
    private float _displayTime = 3;

    private List<UI_AchievementItem> _displayedAchievements = new List<UI_AchievementItem>();
    private List<Achievement> _achievementDisplayQueue = new List<Achievement>();
    public List<Achievement> AchievementDisplayQueue { get { return _achievementDisplayQueue; } }

    public override void MUpdate()
    {
        base.MUpdate();

        if(_achievementDisplayQueue.Count > 0)
        {
            // The next achievement waits until the grid is empty, so a shown item must leave the
            // grid before another spawns.
            if (grid.transform.childCount == 0)
            {
                SpawnNotification(_achievementDisplayQueue[0]);
                _achievementDisplayQueue.RemoveAt(0);
                _displayTimer = _displayTime;
            }
        }

        if(_displayTimer > 0)
        {
            _displayTimer -= Time.deltaTime;

            if(_displayTimer <= 0)
            {
                // The oldest tracked item is told to tween out and is dropped from tracking; its
                // removal from the grid is what lets the queue advance.
                _displayedAchievements[0].TweenOut();
                _displayedAchievements.RemoveAt(0);
            }
        }
    }

    public void AddToDisplayQueue(Achievement inAchievement)
    {
        _achievementDisplayQueue.Add(inAchievement);
    }

    void SpawnNotification(Achievement inAchievement)
    {
        UI_AchievementItem item = UnityEngine.Object.Instantiate(achievementItem) as UI_AchievementItem;
        item.transform.parent = grid.transform;
        item.transform.localScale = SharedUtils.One;
        item.transform.localPosition = SharedUtils.Zero;
        item.transform.localRotation = Quaternion.identity;
        item.name = inAchievement.text;
        item.Setup(inAchievement);

        _displayedAchievements.Add(item);
    }

    public void AddToTimer(float inTime)
    {
        // This replaces the time rather than adding to it, and it applies from the next spawned
        // notification on.
        _displayTime = inTime;
    }

}
