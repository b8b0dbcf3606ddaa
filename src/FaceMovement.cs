/*
 * Turns the object each frame to face the direction it moved since the previous frame, using
 * upVector as up.
 */
using UnityEngine;

public class FaceMovement : MonoBehaviour
{
	private Vector3 _lastPos;
	public  Vector3 upVector = Vector3.up;

	void Start()
	{
		_lastPos = transform.position;
	}

	void Update()
	{
		Vector3 direction = 
			transform.position + 
			(transform.position - _lastPos);
		transform.LookAt( direction, upVector );
		_lastPos = transform.position;
	}
}
