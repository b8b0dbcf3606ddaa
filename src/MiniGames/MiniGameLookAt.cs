using UnityEngine;

namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// Turns this object to face lookAtTarget every frame, in Update or (to override an animation)
/// in LateUpdate; flipOnY turns it the other way round about Y.
/// </summary>
public partial class MiniGameLookAt : MonoBehaviour
{
	public Transform lookAtTarget;
	public bool flipOnY;
	public bool lateUpdate;

	void Update()
	{
		if (!lateUpdate)
		{
			LookAtTarget();
		}
	}

	void LateUpdate()
	{
		if (lateUpdate)
		{
			LookAtTarget();
		}
	}

	private void LookAtTarget()
	{
		if (lookAtTarget == null)
		{
			return;
		}

		transform.LookAt(lookAtTarget.position);
		if (flipOnY)
		{
			transform.Rotate(0f, 180f, 0f);
		}
	}
}
}
