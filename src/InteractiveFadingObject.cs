using UnityEngine;

/// <summary>
/// Level art that fades out while it stands between the camera and the local player (the camera
/// calls FadeOut each frame it does) and fades back in once it no longer does.
/// </summary>
public class InteractiveFadingObject : MonoBehaviour
{
	public float fadedAlpha = 0.3f;
	public float fadeSpeed = 3f;

	private float _alpha = 1f;
	private int _lastFadeOutFrame = -2;

	public void FadeOut()
	{
		_lastFadeOutFrame = Time.frameCount;
	}

	void Update()
	{
		// FadeOut comes in the camera's LateUpdate, so a call in the frame before counts.
		float target = _lastFadeOutFrame >= Time.frameCount - 1 ? fadedAlpha : 1f;
		if (_alpha == target)
		{
			return;
		}
		_alpha = Mathf.MoveTowards(_alpha, target, fadeSpeed * Time.deltaTime);
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			Color color = renderer.material.color;
			color.a = _alpha;
			renderer.material.color = color;
		}
	}
}
