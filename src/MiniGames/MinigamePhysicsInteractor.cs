using System.Reflection;
using UnityEngine;

namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// Touch input for physics mini-games: a touch picks up the rigidbody under the finger, drags it
/// with the finger and drops it on release. The components on this object hear of it through
/// OnMiniGameObjectTouched(Collider, Vector3, bool) and OnMiniGameObjectReleased(GameObject).
/// </summary>
public partial class MinigamePhysicsInteractor : MonoBehaviour
{
	public Camera gameCamera;
	public LayerMask touchLayers = -1;
	public float maxTouchDistance = 100f;

	private Rigidbody _heldBody;
	private float _heldDepth;

	void Update()
	{
		if (gameCamera == null)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = gameCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, maxTouchDistance, touchLayers))
			{
				bool pickedUp = hit.collider.attachedRigidbody != null;
				if (pickedUp)
				{
					_heldBody = hit.collider.attachedRigidbody;
					_heldDepth = hit.distance;
				}
				SendToListeners("OnMiniGameObjectTouched", hit.collider, hit.point, pickedUp);
			}
		}
		else if (_heldBody != null && Input.GetMouseButton(0))
		{
			Ray ray = gameCamera.ScreenPointToRay(Input.mousePosition);
			_heldBody.MovePosition(ray.GetPoint(_heldDepth));
		}
		else if (_heldBody != null)
		{
			Release();
		}
	}

	void OnDisable()
	{
		if (_heldBody != null)
		{
			Release();
		}
	}

	private void Release()
	{
		GameObject released = _heldBody.gameObject;
		_heldBody = null;
		SendToListeners("OnMiniGameObjectReleased", released);
	}

	/// <summary>
	/// Calls inMethod with inArgs on every component of this object that has it.
	/// </summary>
	private void SendToListeners(string inMethod, params object[] inArgs)
	{
		foreach (MonoBehaviour listener in GetComponents<MonoBehaviour>())
		{
			MethodInfo method = listener.GetType().GetMethod(inMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null && method.GetParameters().Length == inArgs.Length)
			{
				method.Invoke(listener, inArgs);
			}
		}
	}
}
}
