// Replacement for the NGUI library's UICenterOnChild: written from the game's calls, not from the
// library's source. CenterOn() makes a child the centred one and tells onCenter; nothing scrolls.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	/// <summary>Called with the newly centred object.</summary>
	public OnCenterCallback onCenter;

	public GameObject centeredObject { get; private set; }

	public void CenterOn(Transform target)
	{
		centeredObject = target != null ? target.gameObject : null;
		if (onCenter != null) onCenter(centeredObject);
	}
}
