using UnityEngine;

/// <summary>
/// The spiral shown over an actor or den item while its model loads.
/// </summary>
public class UI_Actor_LoadingSpiral : MonoBehaviour
{
	public void SetLoadingSpiralActive(bool inActive)
	{
		gameObject.SetActive(inActive);
	}
}
