using UnityEngine;

/// <summary>
/// Sits on the jam cam's temporary camera and hands each rendered frame to the jam cam window,
/// which reads the picture's pixels from it while a capture is pending.
/// </summary>
public partial class JamCamCamera : MonoBehaviour
{
	void OnPostRender()
	{
		if (UI_Window_JamCam.instance != null)
		{
			UI_Window_JamCam.instance.PostRender();
		}
	}
}
