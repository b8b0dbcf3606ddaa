/*
 * Drags a target transform with NGUI press and drag events. A press records the touch point, and
 * each drag moves target by the scaled offset of the current touch, flattens it to z 0 and clamps
 * its local offset to radius.
 */
using UnityEngine;

namespace MiniGames.ClawMachine
{

public class TouchHandler : MonoBehaviour
{
	//===========================================================================================================================
	// Variables
	//===========================================================================================================================
	
	public Camera cam;
	
	private Vector3 scale = Vector3.one;
	
	private ClawGameManager gameManager;
	
	public Transform target;
	private Vector3 userInitTouchPos;
	private bool _gameStart;
	
	// ---------------------
	private bool normalize = false;
	private float radius = 1f;
	private Vector3 position = Vector3.zero;
	private float deadZone = 0f;
	
	//===========================================================================================================================
	// Functions
	//===========================================================================================================================
	
	private void OnPress ( bool inPressed )
	{
        if (inPressed) 
		{
            userInitTouchPos = UICamera.lastTouchPosition;
		}
	}
	
	private void OnDrag ( Vector2 delta )
	{
		Ray ray = cam.ScreenPointToRay( UICamera.lastTouchPosition );
		float distance = 0.0f;
		// GetPoint at distance 0 is the ray's origin, the touch's world position on the camera's
		// near plane.
		Vector3 touchInitPos = ray.GetPoint( distance );
		
		Vector3 direction = touchInitPos - userInitTouchPos;
		
		if( direction.x != 0 || direction.y != 0 )
        {
			// The offset is scaled per axis in the target's own space and converted back, and then
			// its z is zeroed.
			direction = target.InverseTransformDirection(direction);
        	direction.Scale(scale);
			direction = target.TransformDirection(direction);
			direction.z = 0;
		}
		
		target.position = userInitTouchPos + direction;
		
		Vector3 pos = target.position;
		pos.z = 0;
		target.position = pos;
		
		//adjust location via the limit
        float len = target.localPosition.magnitude;
        if (len > radius)
		{
            // Clamp example: with radius 1, a local offset of (3, 4, 0), length 5, becomes (0.6,
            // 0.8, 0).
            target.localPosition = Vector3.ClampMagnitude(target.localPosition, radius);
		}
		
		
        // position keeps the clamped local offset.
        position = target.localPosition;
		
        // Normalize if needed
        if (normalize)
		{
			position = position / radius * Mathf.InverseLerp(radius, deadZone, 1);
		}
	}
}
}
