/*
 * Drives a ladybug Animator from taps and two timers. Each MUpdate first caches the current
 * base-layer state and clears the one-shot Buzz and Blink bools once those states settle, then
 * counts down the fly-away and blink timers. Taps while sitting idle buzz for the first two taps
 * and fly away on the third, playing tween group 88 and starting a timer after which tween group
 * 89 plays; Land clears Fly, the tap count and the rotation.
 */
using UnityEngine;
[ManagedBehaviourManager("WindowManager")]

public class UI_LadyBug : ManagedBehaviour 
{
	public Animator ladyBug;
	public int tapCount;
	public AnimatorStateInfo currentBaseState;
	private float flyTimer;
	private float blinkTimer;
	private float blinkTime;
	private float flyDuration = 3;
	
	//Animations
	static int buzzState = Animator.StringToHash("Base Layer.Bzzz");
	static int idleState = Animator.StringToHash("Base Layer.SitIdle");
	static int flyState = Animator.StringToHash("Base Layer.FlyIdle_A");
	static int blinkState = Animator.StringToHash("Base Layer.SitIdle_Blink");
	

	public override void MStart()
	{		
		base.MStart();
		tapCount = 0;
		
		// The int overload of Random.Range excludes the maximum, so the blink interval is a whole
		// number from 3 to 7 seconds, fixed for the component's life.
		blinkTime = UnityEngine.Random.Range(3, 8);
		blinkTimer = blinkTime;

	}

	public override void MUpdate()
	{
		base.MUpdate();
		
		LadyBugAnim();
		
		//Fly Timer to stay off
		if(flyTimer > 0)
		{
			flyTimer -= Time.deltaTime;
			
			if(flyTimer <= 0)
			{
				FlyBack();
			}
		}
		
		if(blinkTimer > 0)
		{
			blinkTimer -= Time.deltaTime;
			
			if(blinkTimer <= 0)
			{
				Blink();
			}
		}
	}
	
	public void LadyBugTap()
	{
		// currentBaseState is refreshed in LadyBugAnim on every MUpdate, so a tap is judged
		// against the state cached on the most recent update.
		if(currentBaseState.fullPathHash == idleState)
		{
			if(tapCount <= 1)
			{
				//Buzz
				ladyBug.SetBool("Buzz",true);
			}
			
			else
			{
				//Fly Away
				ladyBug.SetBool("Fly",true);
				UIUtils.PlayTweenGroup(gameObject, 88, true);
				StartFlyTimer();
			}
		}
		
		
		// Counts every tap, even ones outside the idle state, so taps during a buzz still move it
		// toward flying away.
		tapCount ++;
		
	}
	
	
	//Turn animations off
	private void LadyBugAnim()
	{
		currentBaseState = ladyBug.GetCurrentAnimatorStateInfo(0);
		
		if(currentBaseState.fullPathHash == buzzState && ladyBug.IsInTransition (0) == false)
		{
			ladyBug.SetBool("Buzz", false);
		}
		
		if(currentBaseState.fullPathHash == blinkState && ladyBug.IsInTransition (0) == false)
		{
			ladyBug.SetBool("Blink", false);
		}
	}
	
	//Off Screen Timer
	private void StartFlyTimer()
	{
		flyTimer = flyDuration;
	}
	
	private void FlyBack()
	{
		UIUtils.PlayTweenGroup(gameObject, 89, true);
	}
	
	public void Land()
	{
		ladyBug.SetBool("Fly", false);
		tapCount = 0;
		
		ladyBug.transform.localRotation = Quaternion.identity;
	}
	
	public void Blink()
	{
		if(currentBaseState.fullPathHash != buzzState && currentBaseState.fullPathHash != flyState)
		{
			if(ladyBug.IsInTransition (0) == false)
			{
				ladyBug.SetBool("Blink", true);
			}
		}
		
		// The timer is rearmed even when the blink is skipped during buzz, fly or a transition, so
		// blinks are attempted every blinkTime seconds.
		blinkTimer = blinkTime;
	}
	

}// class UI_LadyBug
