using System.Collections;
using UnityEngine;

/// <summary>
/// One playing sound: wraps its AudioSource, loads its clip, starts it after its delay, keeps its
/// volume at def volume x clip volume x category volume x the player's sound volume (x any fade),
/// and when it ends or is stopped is destroyed if destroyWhenFinished, or else kept to play again.
/// One that AudioManager never set up (a blank placeholder in a prefab field) stays idle, and
/// stopping it only destroys it.
/// </summary>
public class RuntimeAudioObject : MonoBehaviour
{
	public AudioDef audioDef;
	public bool destroyWhenFinished = true;

	private AudioManager _manager;
	private AudioClipDef _clipDef;
	private AudioSource _audioSource;
	private bool _loading;
	private bool _started;
	private float _playAt = -1f;
	private float _fade = 1f;
	private float _fadeTarget = 1f;
	private float _fadeSpeed;

	/// <summary>
	/// Called by AudioManager right after the component is added: inCustomClip, when given, is
	/// played instead of the clip of inClipDef, which is otherwise loaded from its bundle.
	/// </summary>
	public void Setup(AudioManager inManager, AudioDef inDef, AudioClipDef inClipDef, AudioSource inSource, AudioClip inCustomClip, float inDelay)
	{
		_manager = inManager;
		audioDef = inDef;
		_clipDef = inClipDef;
		_audioSource = inSource;
		_audioSource.loop = inDef.looping;
		if (inCustomClip != null)
		{
			_audioSource.clip = inCustomClip;
		}
		else if (inClipDef != null && SingletonManagerBase<BundleManager>.instance != null)
		{
			_loading = true;
			StartCoroutine(LoadClip());
		}
		_playAt = Time.time + inDelay;
		UpdateVolume();
	}

	private IEnumerator LoadClip()
	{
		yield return StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<AudioClip>(_clipDef.localizedFullBundleID, delegate(AudioClip inClip) { _audioSource.clip = inClip; }));
		_loading = false;
	}

	/// <summary>
	/// Plays the sound from the start, at once.
	/// </summary>
	public void Play()
	{
		_playAt = Time.time;
		_fadeTarget = 1f;
	}

	/// <summary>
	/// Stops the sound; inFadeOut fades it out first over its clip's fade-out time.
	/// </summary>
	public void Stop(bool inFadeOut)
	{
		_playAt = -1f;
		if (inFadeOut && _started && _clipDef != null && _clipDef.fadeOutTime > 0f)
		{
			_fadeTarget = 0f;
			_fadeSpeed = 1f / _clipDef.fadeOutTime;
			return;
		}
		if (_audioSource != null)
		{
			_audioSource.Stop();
		}
		Finish();
	}

	void Update()
	{
		if (audioDef == null || _loading)
		{
			return;
		}
		if (_playAt >= 0f && Time.time >= _playAt)
		{
			_playAt = -1f;
			_started = true;
			_fade = _clipDef != null && _clipDef.fadeInTime > 0f ? 0f : 1f;
			_fadeTarget = 1f;
			_fadeSpeed = _clipDef != null && _clipDef.fadeInTime > 0f ? 1f / _clipDef.fadeInTime : 0f;
			_audioSource.Play();
		}
		if (_fade != _fadeTarget)
		{
			_fade = Mathf.MoveTowards(_fade, _fadeTarget, _fadeSpeed * Time.deltaTime);
			if (_fadeTarget == 0f && _fade == 0f)
			{
				_audioSource.Stop();
			}
		}
		UpdateVolume();
		if (_started && !_audioSource.isPlaying)
		{
			Finish();
		}
	}

	private void UpdateVolume()
	{
		float clipVolume = _clipDef != null ? _clipDef.volume : 1f;
		float categoryVolume = audioDef.runtimeCategoryDef != null ? audioDef.runtimeCategoryDef.runtimeVolume : 1f;
		_audioSource.volume = audioDef.volume * clipVolume * categoryVolume * _fade * _manager.SoundVolume;
	}

	private void Finish()
	{
		_started = false;
		if (destroyWhenFinished)
		{
			Unregister();
			Destroy(gameObject);
		}
	}

	private void Unregister()
	{
		if (_manager != null)
		{
			_manager.UnregisterAudioObject(this);
		}
	}

	void OnDestroy()
	{
		// A source of the caller's, played on in place, must not play on after its sound is gone.
		if (_audioSource != null)
		{
			_audioSource.Stop();
		}
		Unregister();
	}
}
