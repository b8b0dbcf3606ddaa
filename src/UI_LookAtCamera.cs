/*
 * Each frame turns the object toward the camera at its own height, so it turns only about the
 * vertical axis, then spins it 180 degrees so its forward axis points away from the camera.
 */
using UnityEngine;
[ManagedBehaviourManager("WindowManager")]

public class UI_LookAtCamera : ManagedBehaviour 
{
	public Camera	m_camera;

	public override void MUpdate()
	{
		base.MUpdate();

		Vector3 direction = m_camera.transform.position - transform.position;
		direction.x = direction.z = 0.0f;
		transform.LookAt(m_camera.transform.position - direction);
		transform.Rotate(0f, 180f, 0f);		
	}
}// class UI_LookAtCamera
