using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Makes a world object answer touches. TouchManager finds it under the finger and calls the
/// Touch* methods, each of which sends the message of its name (with this Touchable) to the
/// object's other scripts: TouchStart, TouchHoverStart, TouchTap, TouchRelease, TouchHold,
/// TouchSelect, TouchDeselect, TouchDragStart, TouchDrag, TouchDragRelease, TouchRotateStart,
/// TouchRotate and TouchRotateRelease.
/// </summary>
public class Touchable : MonoBehaviour
{
	public bool isSelectable;
	public bool isDraggable;
	public bool isRotatable;

	/// <summary>
	/// Seconds the touch must be held on the selected object before dragging moves it.
	/// </summary>
	public float timeBeforeDrag = 0.25f;

	/// <summary>
	/// When the object is not being dragged, a drag that starts on it moves the player or camera.
	/// </summary>
	public bool passThroughToWorldOnDrag;

	/// <summary>
	/// The touchable layer it is on; the active layer mode of TouchManager says which layers answer.
	/// </summary>
	public string usesTouchLayerName = "Default";

	[NonSerialized] public Vector2 currentTouchPos;

	/// <summary>
	/// Degrees turned by the current two-finger rotation.
	/// </summary>
	[NonSerialized] public float currentRotation;

	public void TouchStart() { Send("TouchStart"); }
	public void TouchHoverStart() { Send("TouchHoverStart"); }
	public void TouchTap() { Send("TouchTap"); }
	public void TouchRelease() { Send("TouchRelease"); }
	public void TouchHold() { Send("TouchHold"); }
	public void TouchSelect() { Send("TouchSelect"); }
	public void TouchDeselect() { Send("TouchDeselect"); }
	public void TouchDragStart() { Send("TouchDragStart"); }
	public void TouchDrag() { Send("TouchDrag"); }
	public void TouchDragRelease() { Send("TouchDragRelease"); }
	public void TouchRotateStart() { Send("TouchRotateStart"); }
	public void TouchRotate() { Send("TouchRotate"); }
	public void TouchRotateRelease() { Send("TouchRotateRelease"); }

	/// <summary>
	/// Calls inMessage(Touchable) on the object's other enabled scripts. SendMessage is not used,
	/// as it would also reach the same-named methods here.
	/// </summary>
	private void Send(string inMessage)
	{
		foreach (MonoBehaviour receiver in GetComponents<MonoBehaviour>())
		{
			if (receiver == this || !receiver.enabled)
			{
				continue;
			}
			MethodInfo method = receiver.GetType().GetMethod(inMessage, new Type[] { typeof(Touchable) });
			if (method != null)
			{
				method.Invoke(receiver, new object[] { this });
			}
		}
	}
}
