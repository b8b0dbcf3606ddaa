using UnityEngine;

/// <summary>
/// A camera shake placed in a level: while it is enabled the player camera shakes at intensity for
/// time seconds, then waits delayBetweenShakes before the next shake in its queue.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public float time = 0.5f;
	public float intensity = 0.25f;
	public float delayBetweenShakes;

	void OnEnable()
	{
		if (PlayerCamera.instance != null && !PlayerCamera.instance.ShakeCameraInQueue(this))
		{
			PlayerCamera.instance.ShakeCamera(this);
		}
	}

	void OnDisable()
	{
		if (PlayerCamera.instance != null && PlayerCamera.instance.ShakeCameraInQueue(this))
		{
			PlayerCamera.instance.RemoveShake(this);
		}
	}
}
