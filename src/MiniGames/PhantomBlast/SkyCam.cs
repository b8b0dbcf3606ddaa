/*
 * Runs after each frame's updates and sets this object's local yaw to the game camera's world yaw,
 * or to zero with no camera. Local pitch and roll stay as they are.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class SkyCam : MonoBehaviour {
		
		public Transform gameCamera;


		void LateUpdate()
		{
			float heading = 0f; 
			if(gameCamera)
			{
				heading = gameCamera.rotation.eulerAngles.y;
			}
			Vector3 newRotation = transform.localRotation.eulerAngles;
			newRotation.y = heading;
			transform.localRotation = Quaternion.Euler(newRotation);
		}
	}
}
