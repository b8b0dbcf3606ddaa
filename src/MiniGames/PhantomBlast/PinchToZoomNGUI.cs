/*
 * Declares fields only for a pinch zoom: the target camera, a zoom delta, current and previous
 * touch distances, the touch midpoint and a scroll speed.
 */
using UnityEngine;
using MiniGames.PhantomBlast;


namespace MiniGames.PhantomBlast
{
	public class PinchToZoomNGUI : MonoBehaviour 
	{
		public PhantomBlastCameraFollow gameCam;
		public float zoomDelta;
		public float currentTouchDistance;
		public float? previousTouchDistance = null;
		public Vector2 multiTouchCenter;
		
		public float zoomScrollSpeed = 30f;
	}

}
