// Replacement for the NGUI library's UITweener: written from the game's calls, not from the
// library's source. A tween moves a factor from 0 to 1 (or back) over its duration, after its
// delay, while it is enabled; each frame the eased factor is applied by OnUpdate. A Once tween
// that reaches its end disables itself, runs onFinished and sends callWhenFinished to its object.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	/// <summary>The tween whose onFinished delegates are running.</summary>
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	/// <summary>A number that groups tweens played together.</summary>
	public int tweenGroup;
	/// <summary>A message sent to the tween's own object when it finishes.</summary>
	public string callWhenFinished;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float _factor;
	float _direction = 1f;
	bool _started;
	float _startTime;

	/// <summary>How far the tween is, from 0 (from) to 1 (to), before easing.</summary>
	public float tweenFactor { get { return _factor; } set { _factor = Mathf.Clamp01(value); } }

	protected virtual void Start() { Sample(_factor, false); }

	protected virtual void Update()
	{
		float now = ignoreTimeScale ? Time.unscaledTime : Time.time;
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!_started)
		{
			_started = true;
			_startTime = now + delay;
		}
		if (now < _startTime) return;
		// Only the time after the delay counts (none on the frame that starts the tween).
		dt = Mathf.Min(dt, now - _startTime);
		float step = duration > 0f ? dt / duration : 1f;
		_factor += step * _direction;

		if (style == Style.Loop)
		{
			if (_factor > 1f) _factor -= Mathf.Floor(_factor);
			else if (_factor < 0f) _factor -= Mathf.Floor(_factor);
		}
		else if (style == Style.PingPong)
		{
			if (_factor > 1f) { _factor = 1f - (_factor - Mathf.Floor(_factor)); _direction = -_direction; }
			else if (_factor < 0f) { _factor = -_factor; _factor -= Mathf.Floor(_factor); _direction = -_direction; }
		}

		if (style == Style.Once && (_direction > 0f ? _factor >= 1f : _factor <= 0f))
		{
			_factor = Mathf.Clamp01(_factor);
			Sample(_factor, true);
			Finish();
		}
		else Sample(_factor, false);
	}

	void Finish()
	{
		enabled = false;
		_started = false;
		UITweener previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
			if (!string.IsNullOrEmpty(callWhenFinished))
				gameObject.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
		finally { current = previous; }
	}

	/// <summary>Applies the tween at the given factor, eased by the method.</summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Ease(Mathf.Clamp01(factor)), isFinished);
	}

	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return 1f - Mathf.Cos(f * Mathf.PI * 0.5f);
			case Method.EaseOut: return Mathf.Sin(f * Mathf.PI * 0.5f);
			case Method.EaseInOut: return (1f - Mathf.Cos(f * Mathf.PI)) * 0.5f;
			case Method.BounceIn: return 1f - Bounce(1f - f);
			case Method.BounceOut: return Bounce(f);
			default: return f;
		}
	}

	/// <summary>A ball dropped at 0 that lands at 1 and bounces three times, smaller each time.</summary>
	static float Bounce(float f)
	{
		const float k = 7.5625f;
		if (f < 1f / 2.75f) return k * f * f;
		if (f < 2f / 2.75f) { f -= 1.5f / 2.75f; return k * f * f + 0.75f; }
		if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return k * f * f + 0.9375f; }
		f -= 2.625f / 2.75f;
		return k * f * f + 0.984375f;
	}

	/// <summary>Applies the eased factor to the tweened value.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Plays towards to (forward) or towards from, from the current factor.</summary>
	public void Play(bool forward)
	{
		_direction = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Puts the tween back at its from value (factor 0), applies it, and waits its delay again.</summary>
	public void ResetToBeginning()
	{
		_started = false;
		_factor = 0f;
		Sample(_factor, false);
	}
}
