/*
 * Button that plays a MoviePlayer's movie and a sound when clicked. Each frame after Setup it
 * rotates to face the UI camera for its layer.
 */
using UnityEngine;
[ManagedBehaviourManager("WindowManager")]

public class UI_MoviePlayer : ManagedBehaviour 
{
	private MoviePlayer _moviePlayer;
	
	public void Setup( MoviePlayer inMoviePlayer )
	{
		_moviePlayer = inMoviePlayer;
	}

	public override void MUpdate()
	{
		base.MUpdate();

		// Returns early until Setup has supplied a player and the player camera is present,
		// although the rotation below uses the UI camera.
		if( _moviePlayer == null || PlayerCamera.instance.cachedCamera == null)
		{
			return;
		}
		
		UICamera cam = UICamera.FindCameraForLayer(gameObject.layer);
		Vector3 targetPos = gameObject.transform.position;
		// Replacing x with the camera's x makes the direction (0, dy, dz), so the object pitches
		// about the X axis only.
		targetPos.x = cam.transform.position.x;

		Vector3 direction = cam.transform.position - targetPos;
		gameObject.transform.rotation = Quaternion.LookRotation(direction);
	}

	public void BtnClicked_MoviePlayer()
	{
		_moviePlayer.PlayMovie();
		SingletonManagerBase<AudioManager>.instance.PlaySound("1979");
	}

}// class UI_MoviePlayer
