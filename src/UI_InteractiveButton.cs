/*
 * Drives a world-space button that scales in while the local avatar moves in the world within
 * activationDistance and no more than 5 units above it, and scales out otherwise. Each frame it
 * also turns the button toward the UI3D camera. Subclasses add show conditions through
 * AllowButtonTween and the click action through BtnClicked.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_InteractiveButton : ManagedBehaviour{
	public GameObject button;
	public float activationDistance = 3f;
	
	EventDelegate _buttonTweenEvent;

	UICamera _uiCam;

	/// <summary>
	/// Starting true with the button hidden means the first MUpdate plays exactly one tween, in or
	/// out.
	/// </summary>
	bool _isShown = true; // start true and tween/reset accordingly

	/// <summary>
	/// Editor preview: draws the box collider as a translucent cube and a wire cube, plus a sphere
	/// of radius twice activationDistance.
	/// </summary>
	private void OnDrawGizmosSelected() {
		BoxCollider collider = GetComponent<Collider>() as BoxCollider;
		
		if (collider != null) {
			Gizmos.color = new Color(0.4f, 0.4f, 1, 0.4f);
			Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
			Gizmos.DrawCube(collider.center, collider.size);
			
			Gizmos.color = new Color(0.6f, 0.6f, 1, 0.8f);
			Gizmos.DrawWireCube(collider.center, collider.size);
			
			Gizmos.matrix = Matrix4x4.identity;
		}
		
		Gizmos.color = new Color(0.3f, 0.3f, 0.3f, 0.5f);
		Gizmos.DrawSphere(transform.position, activationDistance * 2);
	}
	
	/// <summary>
	/// Looked up once and cached; it stays null, and the lookup repeats, while no camera serves the
	/// UI3D layer.
	/// </summary>
	UICamera uiCam{
		get{
			if(_uiCam == null) {
				_uiCam = UICamera.FindCameraForLayer(GetLayer.UI3D(false));
			}
			return _uiCam;
		}
	}
	
	public override void MStart(){
		base.MStart();

		// force layer so that collider always enabled
		SharedUtils.SetLayer(gameObject, GetLayer.PlayerInteract(false), false);

		// Expects the first child to be the visual part, which is moved to the UI3D layer.
		Transform buttonChild = gameObject.transform.GetChild(0);

		SharedUtils.SetLayer(buttonChild.gameObject, GetLayer.UI3D(false), true);
		
		SharedUtils.SetActiveUI(button, false);
	}
	
	
	public override void MUpdate() {
		base.MUpdate();
		
		if (PlayerCamera.instance.cachedCamera == null || Avatar_Local.instance == null) {
			return;
		}

		Vector3 positionToChange = gameObject.transform.position;
		if (uiCam != null) {
			// Copying the camera's x into the position zeroes the x of the look vector, so the
			// button turns only within the y-z plane.
			positionToChange.x = uiCam.transform.position.x;
			
			// billboard on Y only toward our camera
			Vector3 lookTowardCam = uiCam.transform.position - positionToChange;
			button.transform.rotation = Quaternion.LookRotation(lookTowardCam);
		}
		
		// shrink if we're outside an arbitrary play volume
		Vector3 buttonPosition = transform.position;
		Vector3 avatarPosition = Avatar_Local.instance.transform.position;
		float distance = Vector3.Distance(buttonPosition, avatarPosition);
		
		// if we're too far or too high, don't trigger
		float halfSize = 5f;
		// Positive when the avatar is above the button, and only more than 5 units above blocks
		// showing. Example: with the button at y 0, an avatar at y 7 gives 7 and is hidden, while
		// one at y -20 gives -20 and is allowed.
		float verticalDistance = avatarPosition.y - buttonPosition.y;

		bool showButton = AllowButtonTween() && 
						  Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld && 
						  verticalDistance <= halfSize && 
						  distance <= activationDistance;

		if (showButton) {
			ButtonTweenIn();
		}
		else {
			ButtonTweenOut();
		}
	}
	
	/// <summary>
	/// Override to add conditions for showing the button.
	/// </summary>
	public virtual bool AllowButtonTween() {
		return true;
	}
	
	public void ButtonTweenIn(){
		// Skips only when already shown and active, so a button hidden elsewhere, such as by
		// DisableButton, is shown again.
		if(_isShown && button.activeInHierarchy){
			return;
		}
		
		// always ensure retrigger
		SharedUtils.SetActiveUI(button, false);
		SharedUtils.SetActiveUI(button, true);
		
		_isShown = true;
		UIUtils.PlayTweenGroup(gameObject, (int)UIUtils.TweenType.ScaleIn, true, true);
	}

	/// <summary>
	/// Plays the scale tween in reverse, once per hide.
	/// </summary>
	public void ButtonTweenOut(){
		if(!_isShown){
			return;
		}
		
		_isShown = false;
		UIUtils.PlayTweenGroup(gameObject, (int)UIUtils.TweenType.ScaleIn, false, true);
	}

	/// <summary>
	/// Hides the button and resets its scale without changing _isShown.
	/// </summary>
	public void DisableButton(){
		SharedUtils.SetActiveUI(button, false);
		button.transform.localScale = SharedUtils.One;
	}

	/// <summary>
	/// Override for the click action.
	/// </summary>
	public virtual void BtnClicked(){
	}
}
