using UnityEngine;

namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// The FollowTarget class moves this object toward a target, either fixed to it or at a limited speed
/// </summary>
public class FollowTarget : MonoBehaviour
{
	public	Transform	target;
	public	bool		fixedToTarget;
	public	Vector3		offset;
	public	float		maxfollowSpeed = 1.0f;
	
	void Update()
	{
		if (target != null)
		{
			if (fixedToTarget)
			{
				transform.position = target.position + offset;
			}
			else
			{
				// Calculate the absolute maximum amount the object can move per frame
				float maxMove = maxfollowSpeed * Time.deltaTime;
				
				// Calculate the distance between the ideal position and the actual position
				Vector3 distance = ( target.position + offset ) - transform.position;
				
				// If we better than max speed, clamp to max speed
				if ( distance.magnitude > maxMove )
					distance = distance.normalized * maxMove;
				
				// Move
				transform.position = transform.position + distance;
			}
		}
	}
}
}
