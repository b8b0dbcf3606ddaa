/*
 * Maps each sorting-game sound event to a chart-data key set in the inspector, and exposes static
 * play methods that pass the matching key to the base class's PlaySound, PlayMusic or looping
 * calls. Every method does nothing when no instance exists, so gameplay code can call them
 * unconditionally. A flag records music pauses so that a resume only restarts the track after a
 * pause. The conveyor hum is a looping sound whose handle is kept between the start and stop
 * calls.
 */
using UnityEngine;

namespace MiniGames.Sorting
{
/// <summary>
/// instance, PlaySound, PlayMusic, StopAllMusic and the looping-sound calls are not declared here,
/// so they come from MiniGameAudio&lt;SortingAudio&gt;.
/// </summary>
public class SortingAudio : MiniGameAudio<SortingAudio>
{
    /// <summary>
    /// Each string holds a key picked through RootSelector, and the second argument names the chart
    /// data it comes from: MusicChartData for the music and AudioChartData for every effect.
    /// </summary>
    [RootSelector("Music", "MusicChartData")]
    public string music;

    [RootSelector("Item Spawned", "AudioChartData")]
    public string itemSpawned;
    [RootSelector("Item Match", "AudioChartData")]
    public string itemMatch;
    [RootSelector("Item Miss", "AudioChartData")]
    public string itemMiss;

    [RootSelector("Item Incinerated", "AudioChartData")]
    public string itemIncinerated;

    /// <summary>
    /// PlayItemPickedUp chooses among these six keys by SortingItemType.
    /// </summary>
    [RootSelector("Item A Picked Up", "AudioChartData")]
    public string itemPickedUpA;
    [RootSelector("Item B Picked Up", "AudioChartData")]
    public string itemPickedUpB;
    [RootSelector("Item C Picked Up", "AudioChartData")]
    public string itemPickedUpC;

    [RootSelector("Bad Item A Picked Up", "AudioChartData")]
    public string badItemPickedUpA;
    [RootSelector("Bad Item B Picked Up", "AudioChartData")]
    public string badItemPickedUpB;
    [RootSelector("Bad Item C Picked Up", "AudioChartData")]
    public string badItemPickedUpC;

    
    [RootSelector("Wave Complete Popup", "AudioChartData")]
    public string waveComplete;
    [RootSelector("Wave Complete Stinger", "AudioChartData")]
    public string waveCompleteStinger;
    [RootSelector("Game Over Popup", "AudioChartData")]
    public string gameOver;
    [RootSelector("Game Over Stinger", "AudioChartData")]
    public string gameOverStinger;

    [RootSelector("UI Heart Lost", "AudioChartData")]
    public string uiHeartLoss;
    [RootSelector("UI Hearts Restored", "AudioChartData")]
    public string uiHeartsRestored;

    /// <summary>
    /// The collision keys follow the same A/B/C and bad split and are chosen in PlayItemCollide.
    /// </summary>
    [RootSelector("Item Collision A", "AudioChartData")]
    public string itemCollisionA;
    [RootSelector("Item Collision B", "AudioChartData")]
    public string itemCollisionB;
    [RootSelector("Item Collision C", "AudioChartData")]
    public string itemCollisionC;

    [RootSelector("Bad Item Collision A", "AudioChartData")]
    public string badItemCollisionA;
    [RootSelector("Bad Item Collision B", "AudioChartData")]
    public string badItemCollisionB;
    [RootSelector("Bad Item Collision C", "AudioChartData")]
    public string badItemCollisionC;


    [RootSelector("Conveyor Start", "AudioChartData")]
    public string conveyorStart;
    [RootSelector("Conveyor Loop", "AudioChartData")]
    public string conveyorLoop;
    [RootSelector("Conveyor Stop", "AudioChartData")]
    public string conveyorEnd;


    /// <summary>
    /// Handle of the running conveyor loop. PlayStartConveyors sets it, PlayStopConveyors clears
    /// it, and it is null while no loop is recorded.
    /// </summary>
    private RuntimeAudioObject _conveyorLoopSfx;
    /// <summary>
    /// True only between PauseMusicTrack and the next ResumeMusicTrack, so a resume never starts
    /// music that was not paused.
    /// </summary>
    private bool _pauseCalled = false;
    
    /// <summary>
    /// Stops all music, not only the sorting track, and records the pause.
    /// </summary>
    public static void PauseMusicTrack()
    {
        if(instance)
        {
            StopAllMusic();
            instance._pauseCalled = true;
        }
    }

    /// <summary>
    /// Plays the music key again through PlayMusic. Without a prior pause this does nothing, so the
    /// first StartGame does not start the track through it.
    /// </summary>
    public static void ResumeMusicTrack()
    {
        if (instance && instance._pauseCalled)
        {
            PlayMusic(instance.music);
            instance._pauseCalled = false;
        }
    }

    public static void PlayItemSpawned()
    {
        if(instance)
        {
            PlaySound(instance.itemSpawned);
        }
    }
    public static void PlayItemMatch()
    {
        if (instance)
        {
            PlaySound(instance.itemMatch);
        }
    }
    public static void PlayItemMiss()
    {
        if (instance)
        {
            PlaySound(instance.itemMiss);
        }
    }
    public static void PlayItemIncinerated()
    {
        if (instance)
        {
            PlaySound(instance.itemIncinerated);
        }
    }
    public static void PlayUIHeartLost()
    {
        if (instance)
        {
            PlaySound(instance.uiHeartLoss);
        }
    }

    public static void PlayUIHeartsRestored()
    {
        if (instance)
        {
            PlaySound(instance.uiHeartsRestored);
        }
    }

    /// <summary>
    /// Picks the pickup key by item type. A SortingItemType value outside the six cases leaves the
    /// key null, and that null is still passed to PlaySound.
    /// </summary>
    public static void PlayItemPickedUp(SortingItemType inItemType)
    {
        if (instance)
        {
            string itemPickupSound = null;
            switch(inItemType)
            {
                case SortingItemType.A:
                    itemPickupSound = instance.itemPickedUpA;
                    break;
                case SortingItemType.B:
                    itemPickupSound = instance.itemPickedUpB;
                    break;
                case SortingItemType.C:
                    itemPickupSound = instance.itemPickedUpC;
                    break;
                case SortingItemType.BadA:
                    itemPickupSound = instance.badItemPickedUpA;
                    break;
                case SortingItemType.BadB:
                    itemPickupSound = instance.badItemPickedUpB;
                    break;
                case SortingItemType.BadC:
                    itemPickupSound = instance.badItemPickedUpC;
                    break;
            }

            PlaySound(itemPickupSound);
        }
    }

    /// <summary>
    /// Uses the same selection as PlayItemPickedUp, but over the collision keys. SortingItem calls
    /// it on collisions.
    /// </summary>
    public static void PlayItemCollide(SortingItemType inItemType)
    {
        if (instance)
        {
            string itemCollide = null;
            switch(inItemType)
            {
                case SortingItemType.A:
                    itemCollide = instance.itemCollisionA;
                    break;
                case SortingItemType.B:
                    itemCollide = instance.itemCollisionB;
                    break;
                case SortingItemType.C:
                    itemCollide = instance.itemCollisionC;
                    break;
                case SortingItemType.BadA:
                    itemCollide = instance.badItemCollisionA;
                    break;
                case SortingItemType.BadB:
                    itemCollide = instance.badItemCollisionB;
                    break;
                case SortingItemType.BadC:
                    itemCollide = instance.badItemCollisionC;
                    break;
            }

            PlaySound(itemCollide);
        }
    }

    public static void PlayStartConveyors()
    {
        if(instance)
        {
            // The one-shot start sound and the loop begin together, so they overlap. The loop
            // handle is stored on the instance for PlayStopConveyors.
            var audio = PlaySound(instance.conveyorStart);
            instance._conveyorLoopSfx = PlayLoopingSound(instance.conveyorLoop, Vector3.zero, null, .5f);
        }
    }

    public static void PlayStopConveyors()
    {
        if(instance)
        {
            // The loop is stopped and its handle nulled only if a handle exists, so a stop without
            // a prior start just plays the stop sound.
            if (instance._conveyorLoopSfx != null)
            {
                StopLoopingSound(instance._conveyorLoopSfx);
                instance._conveyorLoopSfx = null;
            }
            PlaySound(instance.conveyorEnd);
        }
    }
    
    public static void PlayGameOver()
    {
        if(instance)
        {
            PlaySound(instance.gameOver);
        }
    }

    public static void PlayGameOverStinger()
    {
        if(instance)
        {
            PlaySound(instance.gameOverStinger);
        }
    }

    public static void PlayWaveComplete()
    {
        if (instance)
        {
            PlaySound(instance.waveComplete);
        }
    }

    public static void PlayWaveCompleteStinger()
    {
        if (instance)
        {
            PlaySound(instance.waveCompleteStinger);
        }
    }
}
}
