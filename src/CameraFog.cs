using UnityEngine;


/// <summary>
/// Control when Player Camera has Fog
/// </summary>
public class CameraFog : MonoBehaviour
{

	/// <summary>
	/// Controls whether or not the camera has fog when rendered
	/// </summary>
	/// <remarks>
	/// This will only control the Fog for one frame -- after the camera renders, the scene fog will be restored to its
	/// state previous frame state
	/// </remarks>
	public bool fogEnabled = true;
	
	private bool previousFogEnabled;
	

	/// <summary>
	/// Runs only on a Camera's GameObject; the scene fog is set for this camera and restored in
	/// OnPostRender.
	/// </summary>
	void OnPreRender()
	{
		// Store the scene fog state and apply this camera's fog setting
		this.previousFogEnabled = RenderSettings.fog;
		RenderSettings.fog = this.fogEnabled;
	}
	
	
	void OnPostRender()
	{
		// Restore Scene fog state
		RenderSettings.fog = this.previousFogEnabled;
	}
}
