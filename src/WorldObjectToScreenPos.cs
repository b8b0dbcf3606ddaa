/*
 * Each frame, while a target is set, moves this object over it on screen. The target's viewport
 * position from the game camera is turned back into a world point by the UI camera.
 */
using UnityEngine;

public class WorldObjectToScreenPos : MonoBehaviour {

	public Transform objPos;
	public Camera gameCam;
	public Camera uiCam;

	public void SetTargetObject(Transform inObject)
	{
		objPos = inObject;
	}

	// Update is called once per frame
	void Update () {

		if(objPos != null)
		{
			Vector3 screenPos = gameCam.WorldToViewportPoint(objPos.position);

			Vector3 nguiWorldPos = uiCam.ViewportToWorldPoint(screenPos);

			transform.position =  nguiWorldPos;
		}

	}
}
