/*
 * Moves this object with a TweenPosition so that, when a text input gains focus, its local y
 * tweens to transformTopAnchor's local y, and tweens it back to zero once no input is focused.
 * FindInputs collects UIInputAJ or UIInput children depending on whether the custom keyboard is
 * available and not overridden by forceIOSKeyboard. Each frame TweenForKeyboard walks the items,
 * starts a tween when one newly gains focus, tracks focused ones in _activatedTweens, and when
 * that list empties after a selection, returns to zero. MAwake creates the tween, which MOnEnable
 * then uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManager("WindowManager")]
public class UI_TweenForKeyboard : ManagedBehaviour 
{
	public bool forceIOSKeyboard = false;
	/// <summary>
	/// True while the object rests at zero; a focus tween sets it false and the return tween sets
	/// it back.
	/// </summary>
	bool _noneSelected = true;
	private TweenPosition tween;
	private float duration = 0.5f;
	public Transform transformTopAnchor;
	public List<TweenForKeyboardItem> _tweenForItems = new List<TweenForKeyboardItem>();
	public List<TweenForKeyboardItem> _activatedTweens = new List<TweenForKeyboardItem>();
	
	/// <summary>
	/// Set to true and not changed in this class, so MUpdate runs TweenForKeyboard every frame on
	/// every platform.
	/// </summary>
	bool debug = true;
	
	
	public class TweenForKeyboardItem
	{
		public UIInputAJ inputAJ;
		public UIInput input;
		/// <summary>
		/// Marks the item whose tween already started, so it isn't restarted every frame while
		/// focused.
		/// </summary>
		public bool activated;
	};
	
	public override void MUpdate()
	{
		base.MUpdate();
		if(!debug)
		{
			if(Application.isMobilePlatform)
			{
				TweenForKeyboard();
			}
		}
		if(debug || KeyboardManager.CustomKeyboardAvailable)
		{
			TweenForKeyboard();
		}
	}
	
	public override void MAwake()
	{
		base.MAwake();
		tween = gameObject.AddComponent<TweenPosition>();
		tween.duration = duration;
		tween.method = UITweener.Method.EaseInOut;
		FindInputs();
	}
	
	#region OnEnable
	public override void MOnEnable ()
	{
		base.MOnEnable ();
		// Runs on GCR.instance each time this component is enabled.
		GCR.instance.StartCoroutine(ResetWidget());
		tween.duration = duration;
		FindInputs();
	}
	
	//HACK - Restting widget so that tweening starts later
	IEnumerator ResetWidget()
	{
		// After 0.2 s the anchor object is deactivated and reactivated.
		yield return new WaitForSeconds(0.2f);
		if(transformTopAnchor != null)
		{
			SharedUtils.SetActiveUI(transformTopAnchor.gameObject, false);
			SharedUtils.SetActiveUI(transformTopAnchor.gameObject, true);
		}
	}
	#endregion
	
	
	#region private methods
	private void TweenForKeyboard()
	{
		for(int i = 0; i < _tweenForItems.Count; i++)
		{
			TweenForKeyboardItem item = _tweenForItems[i];
			// Reads whichever input field FindInputs filled, chosen by the same test.
			if(KeyboardManager.CustomKeyboardAvailable && !forceIOSKeyboard)
			{
				if(item.inputAJ.isFocused && !item.activated)
				{
					// Clears every flag so only the newly focused item counts as activated.
					SetAllInactive();
					float yTransform = transformTopAnchor.localPosition.y;
					
					float yTo = yTransform;
					
					
					tween.from = tween.transform.localPosition;
					// Only y of the target is set; x and z keep the previous target's values.
					tween.to.y = yTo;
					tween.ResetToBeginning();
					tween.Play(true);
					if(!_activatedTweens.Contains(item))
					{
						_activatedTweens.Add(item);
					}
					_noneSelected = false;
					item.activated = true;
				}
				if(!(item.inputAJ.isFocused))
				{
					_activatedTweens.Remove(item);
				}
				
			}
			else
			{
				if(item.input.isSelected && !item.activated)
				{
					SetAllInactive();
					float yTransform = transformTopAnchor.localPosition.y;
					
					float yTo = yTransform;
					
					
					tween.from = tween.transform.localPosition;
					tween.to.y = yTo;
					tween.ResetToBeginning();
					tween.Play(true);
					if(!_activatedTweens.Contains(item))
					{
						_activatedTweens.Add(item);
					}
					_noneSelected = false;
					item.activated = true;
				}
				if(!(item.input.isSelected))
				{
					_activatedTweens.Remove(item);
				}
				
			}
			
		}
		// Runs once when the last focused input loses focus after a focus tween; resetting
		// _noneSelected stops it from repeating.
		if(_activatedTweens.Count == 0 && !_noneSelected)
		{
			SetAllInactive();
			tween.from = tween.transform.localPosition;
			tween.to = SharedUtils.Zero;
			tween.ResetToBeginning();
			tween.Play(true);
			_noneSelected = true;
			
		}
	}
	
	private void SetAllInactive()
	{
		for(int i = 0; i < _tweenForItems.Count; i++)
		{
			TweenForKeyboardItem item = _tweenForItems[i];
			item.activated = false;
		}
	}
	
	private void FindInputs()
	{
		// The list is filled only once, so later calls from MOnEnable keep the first set of
		// inputs.
		if(_tweenForItems.Count == 0)
		{
			if(KeyboardManager.CustomKeyboardAvailable && !forceIOSKeyboard)
			{
				UIInputAJ[] inputs = gameObject.GetComponentsInChildren<UIInputAJ>(true);
				foreach(UIInputAJ input in inputs)
				{
					TweenForKeyboardItem item = new TweenForKeyboardItem();
					item.inputAJ = input;
					_tweenForItems.Add(item);
				}
			}
			else
			{
				UIInput[] inputs = gameObject.GetComponentsInChildren<UIInput>(true);
				foreach(UIInput input in inputs)
				{
					TweenForKeyboardItem item = new TweenForKeyboardItem();
					item.input = input;
					_tweenForItems.Add(item);
				}
			}
		}
	}
	#endregion
	
	
}
