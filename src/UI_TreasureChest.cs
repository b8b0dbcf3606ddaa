/*
 * A chest button that idles closed and, when touched, plays its open animation with a gem effect,
 * then after the open clip's length disables its button and switches to the open idle. The wait
 * runs on GCR.instance, and the animation and button are each optional.
 */
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_TreasureChest : ManagedBehaviour 
{
	private UIButton _button;
	private Animation _animation;
	
	public GameObject FXGems;
	
	public bool hasBeenClicked;

	public override void MStart()
	{
		base.MStart();
		_animation = base.gameObject.GetComponentInChildren<Animation>();
		_button = base.gameObject.GetComponent<UIButton>();
		
		if(_animation)
		{
			_animation.Play("CloseedIdle");
		}
	}

	public void TouchStart(Touchable t)
	{
		// 0.5 s is used without an Animation; with one, the length of its "Open" clip is used.
		float openAnimTime = 0.5f;
		if(_animation != null)
		{
			AnimationClip clip =  _animation.GetClip("Open");
			openAnimTime = clip.length;
		}

		// Set before the coroutine starts; nothing in this class reads it.
		hasBeenClicked = true;
		GCR.instance.StartCoroutine(OpenChest(openAnimTime));
	}

	IEnumerator OpenChest(float inOpenAnimTime)
	{
		if(_animation)
		{
			_animation.Play("Open");
		}
		SharedUtils.SetActiveUI(FXGems, true);
		// The button is disabled only after this wait, once the open clip has had time to play.
		yield return new WaitForSeconds(inOpenAnimTime);
		if(_button)
		{
			_button.isEnabled = false;
		}
		if(_animation)
		{
			_animation.Play("OpenIdle");
		}

	}

	/// <summary>
	/// Hides the whole object; a coroutine already running on GCR.instance isn't stopped by this.
	/// </summary>
	public void Disable()
	{
		SharedUtils.SetActiveUI(base.gameObject, false);
	}

}
