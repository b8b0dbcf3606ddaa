using System.Collections;
using UnityEngine;

/// <summary>
/// One music track: a looping AudioSource whose clip is loaded from the track's bundle, kept at the
/// def's volume x the player's music volume (x any fade). It fades in, fades out to pause or to
/// stop; a paused track stays until resumed or stopped, a stopped one is destroyed.
/// </summary>
public class RuntimeMusicObject : MonoBehaviour
{
	public AudioMusicDef musicDef;
	public bool isPaused;

	private AudioManager _manager;
	private AudioSource _audioSource;
	private bool _loading;
	private bool _playPending;
	private bool _stopping;
	private float _fade;
	private float _fadeTarget;
	private float _fadeSpeed;

	/// <summary>
	/// Called by AudioManager right after the component is added; starts the track, fading in
	/// over inFadeIn seconds (the def's fade-in time when null).
	/// </summary>
	public void Setup(AudioManager inManager, AudioMusicDef inDef, float? inFadeIn)
	{
		_manager = inManager;
		musicDef = inDef;
		_audioSource = gameObject.AddComponent<AudioSource>();
		_audioSource.loop = true;
		if (SingletonManagerBase<BundleManager>.instance != null)
		{
			_loading = true;
			StartCoroutine(LoadClip());
		}
		Resume(inFadeIn);
	}

	private IEnumerator LoadClip()
	{
		yield return StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<AudioClip>(musicDef.fullBundleID, delegate(AudioClip inClip) { _audioSource.clip = inClip; }));
		_loading = false;
	}

	/// <summary>
	/// Plays the track again after a pause (from its start: the engine stand-in's AudioSource keeps
	/// no play position), fading in over inFadeIn seconds (the def's fade-in time when null). Also
	/// takes back a pause or stop that is still fading out.
	/// </summary>
	public void Resume(float? inFadeIn)
	{
		isPaused = false;
		_stopping = false;
		if (!_audioSource.isPlaying)
		{
			_playPending = true;
		}
		FadeTo(1f, inFadeIn ?? musicDef.fadeInTime);
	}

	/// <summary>
	/// Pauses the track after fading out over inFadeOut seconds (the def's fade-out time when null).
	/// </summary>
	public void Pause(float? inFadeOut)
	{
		isPaused = true;
		FadeTo(0f, inFadeOut ?? musicDef.fadeOutTime);
	}

	/// <summary>
	/// Stops the track for good; inFadeOut fades it out first over inFadeTime seconds (the def's
	/// fade-out time when null).
	/// </summary>
	public void Stop(bool inFadeOut, float? inFadeTime)
	{
		_stopping = true;
		_playPending = false;
		FadeTo(0f, inFadeOut ? inFadeTime ?? musicDef.fadeOutTime : 0f);
	}

	private void FadeTo(float inTarget, float inTime)
	{
		_fadeTarget = inTarget;
		_fadeSpeed = inTime > 0f ? 1f / inTime : 0f;
		if (_fadeSpeed == 0f || _fade == inTarget)
		{
			_fade = inTarget;
			if (inTarget == 0f)
			{
				FadedOut();
			}
		}
		UpdateVolume();
	}

	private void FadedOut()
	{
		_playPending = false;
		_audioSource.Stop();
		if (_stopping)
		{
			_manager.UnregisterMusicObject(this);
			Destroy(gameObject);
		}
	}

	void Update()
	{
		if (_playPending && !_loading)
		{
			_playPending = false;
			_audioSource.Play();
		}
		if (_fade != _fadeTarget)
		{
			_fade = Mathf.MoveTowards(_fade, _fadeTarget, _fadeSpeed * Time.deltaTime);
			if (_fadeTarget == 0f && _fade == 0f)
			{
				FadedOut();
			}
		}
		UpdateVolume();
	}

	private void UpdateVolume()
	{
		_audioSource.volume = musicDef.volume * _fade * _manager.MusicVolume;
	}

	void OnDestroy()
	{
		_manager.UnregisterMusicObject(this);
	}
}
