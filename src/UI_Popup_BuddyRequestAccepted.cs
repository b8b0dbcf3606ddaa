/*
 * Plays a timed celebration popup each time it opens. A sound and an in-tween group start first, a
 * particle burst follows after 0.3 seconds, an out-tween group plays 2 seconds later, and the
 * popup closes 0.5 seconds after that. MStart records the background emitters' rates so that Reset
 * can restore them on each open after TurnOffBGParticles has zeroed them. The timeline runs as a
 * coroutine on a shared runner, and each open stops the previous run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using FENSANOR.NGUI;

public class UI_Popup_BuddyRequestAccepted : UIPopup
{
	[Serializable]
	public struct AnimStuff
	{
		public GameObject 				groupBurstFX;
		
		public GameObject 				groupAll;
		public GameObject 				groupBackground;
		public GameObject 				groupIcon;
		
		public UISprite 				spriteBuddyIcon;
		
		/// <summary>
		/// Set by the skip button so repeated clicks close only once; Reset clears it on every
		/// open.
		/// </summary>
		public bool 	            	isClosing;

		public ParticleSystem 			FX_bg1;
		public ParticleSystem 			FX_bg2;
	}
	
	public AnimStuff 						anim;
	
	private RuntimeAudioObject 				_currentSound;
	private IEnumerator 					_currentCoroutine;

	private float 							_fx_bgStartRate1;
	private float 							_fx_bgStartRate2;
	
	public override void MStart() 
	{
		base.MStart();
		
		// These starting rates must be captured before the first open, because Reset writes them
		// back each time.
		_fx_bgStartRate1 = anim.FX_bg1.emissionRate;
		_fx_bgStartRate2 = anim.FX_bg2.emissionRate;
	}		
	
	protected override void OnOpen()
	{
		base.OnOpen();
		Reset();
		
		// The coroutine runs on GCR.instance, not on this object, so it must be stopped
		// explicitly; otherwise a reopened popup would run two timelines that both call Close.
		if (_currentCoroutine != null)
			GCR.instance.StopCoroutine(_currentCoroutine);
		_currentCoroutine = PlayAnimation();
		GCR.instance.StartCoroutine(_currentCoroutine);
	}
	
	public IEnumerator PlayAnimation()
	{
		// play the sound
		StopCurrentSound();
		_currentSound = SingletonManagerBase<AudioManager>.instance.PlaySound("18279", Vector3.zero);
		
		// animate stuff
		AnimateObjectsIn();
		
		// turn FX on
		yield return new WaitForSeconds(.3f);
		EnableFXBurst();
		// Background emission stops as the burst starts; zeroing the rate stops new particles
		// while existing ones play out.
		TurnOffBGParticles();
		
		// wait
		yield return new WaitForSeconds(2.0f);
		
		// animate back off
		AnimateObjectsOut();
		yield return new WaitForSeconds(.5f);
				
		Close();
	}
	
	private void AnimateObjectsIn()
	{
		UIUtils.PlayTweenGroup(gameObject, 20, true, true, -1f, false, -1f, -1f);
	}
	private void EnableFXBurst()
	{
		SharedUtils.SetActiveUI(anim.groupBurstFX, true);
	}
	private void AnimateObjectsOut()
	{
		UIUtils.PlayTweenGroup(gameObject, 21, true, true, -1f, false, -1f, -1f);
	}
	
	private void TurnOffBGParticles()
	{
		anim.FX_bg1.emissionRate = 0;
		anim.FX_bg2.emissionRate = 0;
	}
	
	private void Reset()
	{
		// Restores the emitters and hides the burst, undoing the previous run's changes so each
		// open starts from the same state.
		anim.FX_bg1.emissionRate = _fx_bgStartRate1;
		anim.FX_bg2.emissionRate = _fx_bgStartRate2;
		
		SharedUtils.SetActiveUI(anim.groupBurstFX, false);
		
		// reset tweens
		anim.groupAll.transform.localScale = SharedUtils.One;
		anim.groupAll.transform.localRotation = SharedUtils.Identity;
		
		anim.groupBackground.transform.localScale = SharedUtils.One;
		
		anim.spriteBuddyIcon.transform.localScale = SharedUtils.One;
		
		anim.isClosing = false;
	}
	
	public void BtnClicked_SkipToEnd()
	{
		// isClosing stops a second click from closing again while the first close is in progress.
		if (!anim.isClosing)
		{
			anim.isClosing = true;
			Close();
		}
	}
	
	
	private void StopCurrentSound()
	{
		if (_currentSound)
		{
			_currentSound.Stop(false);
			_currentSound = null;
		}
	}
}
