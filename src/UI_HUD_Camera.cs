/*
 * Exposes the attached Camera through a static field only while enabled.
 */
using UnityEngine;

public class UI_HUD_Camera : MonoBehaviour {

	public static Camera cam;

	void OnEnable(){
		cam = GetComponent<Camera>();
	}
	void OnDisable(){
		cam = null;
	}
}
