/*
 * Opens the item editor window on start. Five seconds after being enabled, it finds the parent
 * UICamera and lowers its mouse click and drag thresholds to 10 and 4. On disable, it sets all
 * four thresholds back to 40. Touch thresholds are 40 in both states.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_ItemEditor : ManagedBehaviour
{
	UICamera _uiCam;
	public override void MStart()
	{
		WindowManager.OpenWindow("UI_Window_ItemEditor", null);
	}
	
	public override void MOnEnable()
	{
		base.MOnEnable();
		
		// Invoke looks the method up by its name string, so renaming GetCameraAndChangeThreshold
		// silently stops the change.
		Invoke("GetCameraAndChangeThreshold", 5.0f);
	}
	
	public override void MOnDisable()
	{
		base.MOnDisable();
		
		// If the delayed call has not run yet, _uiCam is still unset and nothing is restored.
		if (_uiCam)
		{
			Dbg.Log("Changed Threshold Values Back");
			_uiCam.mouseClickThreshold = 40;
			_uiCam.mouseDragThreshold = 40;
			_uiCam.touchDragThreshold = 40;
			_uiCam.touchClickThreshold = 40;
		}
	}
	
	void GetCameraAndChangeThreshold()
	{
		_uiCam = GetComponentInParent<UICamera>();
		
		if (_uiCam)
		{
			Dbg.Log("Changed Threshold Values");
			_uiCam.mouseClickThreshold = 10;
			_uiCam.mouseDragThreshold = 4;
			_uiCam.touchDragThreshold = 40;
			_uiCam.touchClickThreshold = 40;
		}
	}
}
