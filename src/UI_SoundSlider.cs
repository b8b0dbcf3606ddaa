/*
 * Shows and edits the volume of one audio definition through a slider and a value label: the sound
 * audioDef, or audioMusicDef when audioDef is null. MStart calls Setup, so one of the two defs
 * must be assigned before then. Slider and label edits write the volume back, flag the def as
 * changed at runtime, then refresh both controls from the def.
 */
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_SoundSlider : ManagedBehaviour
{
    /// <summary>
    /// Takes precedence over audioMusicDef in every method when both are set.
    /// </summary>
    [System.NonSerialized]
    public AudioDef audioDef;

    [System.NonSerialized]
    public AudioMusicDef audioMusicDef;

    public UILabel labelSliderName;
    public UILabel labelSliderValue;
    public UISlider slider;
    public UIInput input;

    // Monohehaviour

    public override void MStart()
    {
        base.MStart();
        Setup();
    }

    // Custom Methods

    public void Setup()
    {
        if (audioDef != null)
            labelSliderName.text = audioDef.defName;
        else
            labelSliderName.text = audioMusicDef.defName;

        UpdateSliderAndValue();
    }

    /// <summary>
    /// Reads the volume from the def rather than from the controls, so both controls show the value
    /// actually stored.
    /// </summary>
    void UpdateSliderAndValue()
    {
        if (audioDef != null)
        {
            labelSliderValue.text = audioDef.volume.ToString();
            slider.value = audioDef.volume;
        }
        else
        {
            labelSliderValue.text = audioMusicDef.volume.ToString();
            slider.value = audioMusicDef.volume;
        }
    }

    // UI Callback Methods

    public void OnSliderChangedValue()
    {
        if (audioDef != null)
        {
            audioDef.volume = slider.value;
            audioDef.runtimeModifiedByTool = true;
        }
        else
        {
            audioMusicDef.volume = slider.value;
            audioMusicDef.runtimeModifiedByTool = true;
        }
        UpdateSliderAndValue();
    }

    public void OnValueLabelChangedValue()
    {
        // The label text is parsed into the chosen def's volume, and the controls are then synced
        // again from that def.
        if (audioDef != null)
        {
            // Parse valid floats only
            float newVal = slider.value;
            float.TryParse(labelSliderValue.text, out newVal);
            audioDef.volume = newVal;
            audioDef.runtimeModifiedByTool = true;
        }
        else
        {
            // Parse valid floats only
            float newVal = slider.value;
            float.TryParse(labelSliderValue.text, out newVal);
            audioMusicDef.volume = newVal;
            audioMusicDef.runtimeModifiedByTool = true;
        }
        UpdateSliderAndValue();
    }

    public void BtnClicked_Play()
    {
        if (audioDef != null)
        {
            // Sounds play at the world point under the centre of the player camera's viewport, at
            // depth 0.
            Vector3 v = PlayerCamera.instance.cachedCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0.0f));
            SingletonManagerBase<AudioManager>.instance.PlaySound(audioDef.defID, v, null);
        }
        else
        {
            SingletonManagerBase<AudioManager>.instance.PlayMusic(audioMusicDef.defID);
        }
    }

    public void BtnClicked_Stop()
    {
        if (audioDef != null)
        {
            // Stops every active instance with this defID, not only one started by the Play
            // button.
            List<RuntimeAudioObject> activeAudioObjects = SingletonManagerBase<AudioManager>.instance.GetActiveAudioObjectsWithDefID(audioDef.defID);
            for (int index = 0; index < activeAudioObjects.Count; index++)
                activeAudioObjects[index].Stop(false);
        }
        else
        {
            List<RuntimeMusicObject> activeAudioObjects = SingletonManagerBase<AudioManager>.instance.GetActiveMusicObjectsWithDefID(audioMusicDef.defID);
            for (int index = 0; index < activeAudioObjects.Count; index++)
                activeAudioObjects[index].Stop(true,null);
        }
    }
}
