using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music from the audio charts. A sound is a GameObject carrying a
/// RuntimeAudioObject and an AudioSource, tracked while it lives; a music track is a
/// RuntimeMusicObject, tracked until it is stopped (a paused track stays). One track plays at a
/// time. The sound and music volumes are the player's settings, kept in the local save.
/// </summary>
public class AudioManager : SingletonManagerBase<AudioManager>
{
	private const string _soundVolumeKey = "SoundVolume";
	private const string _musicVolumeKey = "MusicVolume";

	private float _soundVolume = 1f;
	private float _musicVolume = 1f;
	private readonly List<RuntimeAudioObject> _activeAudioObjects = new List<RuntimeAudioObject>();
	private readonly List<RuntimeMusicObject> _activeMusicObjects = new List<RuntimeMusicObject>();

	#region Volume

	/// <summary>
	/// The player's sound effect volume, 0 to 1; playing sounds follow a change at once.
	/// </summary>
	public float SoundVolume
	{
		get { return _soundVolume; }
		set { _soundVolume = SaveVolume(_soundVolumeKey, _soundVolume, value); }
	}

	/// <summary>
	/// The player's music volume, 0 to 1; playing music follows a change at once.
	/// </summary>
	public float MusicVolume
	{
		get { return _musicVolume; }
		set { _musicVolume = SaveVolume(_musicVolumeKey, _musicVolume, value); }
	}

	private static float LoadVolume(string inKey)
	{
		float volume;
		return float.TryParse(LocalSaveManager.GetString(inKey), NumberStyles.Float, CultureInfo.InvariantCulture, out volume) ? volume : 1f;
	}

	private static float SaveVolume(string inKey, float inOldVolume, float inNewVolume)
	{
		if (inNewVolume != inOldVolume)
		{
			LocalSaveManager.SetString(inKey, inNewVolume.ToString("R", CultureInfo.InvariantCulture));
			LocalSaveManager.Save();
		}
		return inNewVolume;
	}

	#endregion

	#region Setup

	public override void Awake()
	{
		base.Awake();
		_soundVolume = LoadVolume(_soundVolumeKey);
		_musicVolume = LoadVolume(_musicVolumeKey);
	}

	/// <summary>
	/// Lists each category's sounds; a sound without a category goes in the default one ("-1").
	/// </summary>
	public override IEnumerator Init()
	{
		AudioCategoryDef defaultCategory = AudioCategoryChartData.GetDefWithDefID("-1", false);
		foreach (AudioCategoryDef category in AudioCategoryChartData.instance.defList)
		{
			category.runtimeAudioDefs = new List<AudioDef>();
		}
		foreach (AudioDef def in AudioChartData.instance.defList)
		{
			if (def.runtimeCategoryDef == null)
			{
				def.runtimeCategoryDef = defaultCategory;
			}
			if (def.runtimeCategoryDef != null)
			{
				def.runtimeCategoryDef.runtimeAudioDefs.Add(def);
			}
		}
		yield break;
	}

	#endregion

	#region Sounds

	/// <summary>
	/// Plays the sound inDefID at inPosition (local to inParent when one is given) after its def's
	/// delay plus inDelay, and returns it, or null when the def is missing, the sound was played
	/// less than its minimum time ago, or it is at its instance limit. inCustomSource is played on
	/// in place, or copied into the sound's own source when cloneAudioSource; inCustomClip replaces
	/// the def's clip.
	/// </summary>
	public RuntimeAudioObject PlaySound(string inDefID,
										Vector3 inPosition = default(Vector3),
										Transform inParent = null,
										float inDelay = 0,
										bool inDestroyWhenFinished = true,
										AudioSource inCustomSource = null,
										AudioClip inCustomClip = null,
										bool cloneAudioSource = true)
	{
		AudioDef def = AudioChartData.GetDefWithDefID(inDefID, false);
		if (def == null)
		{
			LogError("No audio def " + inDefID);
			return null;
		}
		if (def.runtimeLastPlayedTime > 0f && Time.time - def.runtimeLastPlayedTime < def.minTimeBetweenPlay)
		{
			return null;
		}
		if (def.maxInstanceCount > 0 && def.runtimeInstanceCount >= def.maxInstanceCount)
		{
			if (def.instanceLimitMode == AudioInstanceLimitMode.IgnoreNew)
			{
				return null;
			}
			RuntimeAudioObject oldest = _activeAudioObjects.Find(o => o.audioDef == def);
			oldest.destroyWhenFinished = true;
			oldest.Stop(false);
			UnregisterAudioObject(oldest);
		}

		AudioClipDef clipDef = def.clipDefIDs.Count > 0 ? AudioClipChartData.GetDefWithDefID(def.clipDefIDs[PickClipIndex(def)], false) : null;

		GameObject go = new GameObject("Sound_" + def.defName);
		go.transform.parent = inParent != null ? inParent : transform;
		go.transform.localPosition = inPosition;

		AudioSource source = inCustomSource;
		if (source == null || cloneAudioSource)
		{
			source = go.AddComponent<AudioSource>();
			if (inCustomSource != null)
			{
				source.clip = inCustomSource.clip;
			}
		}

		RuntimeAudioObject audioObject = go.AddComponent<RuntimeAudioObject>();
		audioObject.destroyWhenFinished = inDestroyWhenFinished;
		audioObject.Setup(this, def, clipDef, source, inCustomClip, def.delay + inDelay);
		_activeAudioObjects.Add(audioObject);
		def.runtimeInstanceCount++;
		def.runtimeLastPlayedTime = Time.time;
		return audioObject;
	}

	/// <summary>
	/// Picks the index of the clip to play next, by the def's random mode.
	/// </summary>
	private static int PickClipIndex(AudioDef inDef)
	{
		int count = inDef.clipDefIDs.Count;
		int index;
		switch (inDef.randomMode)
		{
			case AudioRandomMode.Sequential:
				index = (inDef.runtimeLastPlayedClipIndex + 1) % count;
				break;
			case AudioRandomMode.Shuffle:
				if (inDef.runtimeAvailableRandomClips.Count == 0)
				{
					for (int i = 0; i < count; i++)
					{
						inDef.runtimeAvailableRandomClips.Add(i);
					}
				}
				int pick = Random.Range(0, inDef.runtimeAvailableRandomClips.Count);
				index = inDef.runtimeAvailableRandomClips[pick];
				inDef.runtimeAvailableRandomClips.RemoveAt(pick);
				break;
			default:
				index = Random.Range(0, count);
				break;
		}
		inDef.runtimeLastPlayedClipIndex = index;
		return index;
	}

	public List<RuntimeAudioObject> GetActiveAudioObjectsWithDefID(string inDefID)
	{
		return _activeAudioObjects.FindAll(o => o.audioDef.defID == inDefID);
	}

	/// <summary>
	/// Stops tracking a sound; called as it goes away, and safe to call twice.
	/// </summary>
	public void UnregisterAudioObject(RuntimeAudioObject inAudioObject)
	{
		if (_activeAudioObjects.Remove(inAudioObject))
		{
			inAudioObject.audioDef.runtimeInstanceCount--;
		}
	}

	#endregion

	#region Music

	/// <summary>
	/// Plays the music track inDefID, fading in over inFadeIn seconds (the def's fade-in time when
	/// null), and fades out any other track that is playing; a paused track is left paused. A track
	/// already present is resumed rather than started twice. Returns null when the def is missing.
	/// inStartTime is not applied: the engine stand-in's AudioSource has no play position.
	/// </summary>
	public RuntimeMusicObject PlayMusic(string inDefID, float? inFadeIn = null, float? inStartTime = null)
	{
		AudioMusicDef def = AudioMusicChartData.GetDefWithDefID(inDefID, false);
		if (def == null)
		{
			LogError("No music def " + inDefID);
			return null;
		}

		RuntimeMusicObject music = null;
		foreach (RuntimeMusicObject active in new List<RuntimeMusicObject>(_activeMusicObjects))
		{
			if (active.musicDef == def)
			{
				music = active;
			}
			else if (!active.isPaused)
			{
				active.Stop(true, null);
			}
		}
		if (music != null)
		{
			music.Resume(inFadeIn);
			return music;
		}

		GameObject go = new GameObject("Music_" + def.defName);
		go.transform.parent = transform;
		music = go.AddComponent<RuntimeMusicObject>();
		music.Setup(this, def, inFadeIn);
		_activeMusicObjects.Add(music);
		return music;
	}

	public List<RuntimeMusicObject> GetActiveMusicObjectsWithDefID(string inDefID)
	{
		return _activeMusicObjects.FindAll(m => m.musicDef.defID == inDefID);
	}

	public void PauseMusicWithDefID(string inDefID, float? inFadeOut = null)
	{
		foreach (RuntimeMusicObject music in GetActiveMusicObjectsWithDefID(inDefID))
		{
			music.Pause(inFadeOut);
		}
	}

	public void ResumeMusicWithDefID(string inDefID, float? inFadeIn = null)
	{
		foreach (RuntimeMusicObject music in GetActiveMusicObjectsWithDefID(inDefID))
		{
			music.Resume(inFadeIn);
		}
	}

	/// <summary>
	/// Stops every music track, paused ones too; inFadeOut fades each out over its def's time.
	/// </summary>
	public void KillAllActiveMusicObjects(bool inFadeOut)
	{
		foreach (RuntimeMusicObject music in new List<RuntimeMusicObject>(_activeMusicObjects))
		{
			music.Stop(inFadeOut, null);
		}
	}

	public void UnregisterMusicObject(RuntimeMusicObject inMusicObject)
	{
		_activeMusicObjects.Remove(inMusicObject);
	}

	#endregion
}
