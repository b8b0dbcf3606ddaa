/*
 * Runs a two-step cup picker. In cup mode each cup shows its own type; picking one enters color
 * mode, which disables every cup's collider, fires the animator trigger for that cup and plays the
 * swap-color button tween. The swap button cycles that cup's color, and confirming passes cup and
 * color to the game manager and flies the picker out. Restart re-enables the colliders and returns
 * to cup mode.
 */
using UnityEngine;

namespace MiniGames.HotCocoaMachine
{
	public class HCMCupSelector : MonoBehaviour
	{
		public UITweener swapColorButtonTween;

		public HCMCup[] cups;
		
		private enum SelectMode{
			SelectCup,
			SelectColor
		}
		
		private int _selectedCupIndex;
		private int _selectedCupColorIndex;
		private SelectMode _selectMode;
		
		private Animator _animator;
		
		void Start()
		{	
			_selectedCupIndex = 0;
			_selectedCupColorIndex = 0;
			ChangeSelectMode(SelectMode.SelectCup);
			
			_animator = GetComponent<Animator>();
		}
		
		
		private void ChangeSelectMode(SelectMode inMode)
		{
			_selectMode = inMode;
			
			if (inMode == SelectMode.SelectCup)
				SetupSelectCupMode();
			else
				SetupSelectColorMode( _selectedCupIndex);
		}
		
		private void SetupSelectCupMode()
		{
			// Cup i shows type i at color 0, so every type is on display at once.
			for (int i = 0; i < cups.Length; ++i)
			{
				cups[i].cupType = i;
				cups[i].cupColorIndex = 0;
				cups[i].UpdateCupGraphics();
			}
		}
		
		private void SetupSelectColorMode(int inSelectedCupIndx)
		{
			for (int i = 0; i < cups.Length; ++i)
			{
				BoxCollider collider = cups[i].GetComponent<BoxCollider>();
				if (collider)
				{
					collider.enabled = false;
				}
			}
			
			SingletonManagerBase<AudioManager>.instance.PlaySound("1924", Vector3.zero, null, 0f, true, null, null, true);
			
			// Triggers are 1-based: cup index 1 gives "Focus2".
			string inStateTrigger = "Focus"+(inSelectedCupIndx+1).ToString();
			if (_animator)
			{
				_animator.SetTrigger(inStateTrigger);
			}
			
			if (swapColorButtonTween)
			{
				swapColorButtonTween.enabled = true;
				swapColorButtonTween.ResetToBeginning();
				swapColorButtonTween.PlayForward();
			}
		}	
		
		public void SelectionTweenDone()
		{
			
		}
		
		/// <summary>
		/// In cup mode inColorIndex is ignored; in color mode the stored cup index is used.
		/// </summary>
		public void Selected(int inCupIndex, int inColorIndex)
		{
			if (_selectMode == SelectMode.SelectCup)
			{
				_selectedCupIndex = inCupIndex;
				ChangeSelectMode(SelectMode.SelectColor);
			}
			else
			{
				_selectedCupColorIndex = inColorIndex;
				 
				HCMGameManager gameManager = MiniGames.MiniGameBase<HCMGameManager>.instance;
				if (gameManager)
				{
					gameManager.CupSelected(_selectedCupIndex, _selectedCupColorIndex);
				}

				Hide ();

				if (swapColorButtonTween)
				{
					swapColorButtonTween.PlayReverse();
				}			
			}
			
			SingletonManagerBase<AudioManager>.instance.PlaySound("1933", Vector3.zero, null, 0f, true, null, null, true);
		}
		
		
		public void Show()
		{
			SingletonManagerBase<AudioManager>.instance.PlaySound("1926", Vector3.zero, null, 0f, true, null, null, true);
			
			if (_animator)
			{
				_animator.SetTrigger("FlyIn");
			}
		}
		
		public void Hide()
		{
			SingletonManagerBase<AudioManager>.instance.PlaySound("1932", Vector3.zero, null, 0f, true, null, null, true);
			
			if (_animator)
			{
				_animator.SetTrigger("FlyOut");
			}		
		}
		
		public void Restart()
		{
			if (_selectMode == SelectMode.SelectColor && swapColorButtonTween)
			{
				swapColorButtonTween.PlayReverse();
			}
			
			for (int i = 0; i < cups.Length; ++i)
			{
				BoxCollider collider = cups[i].GetComponent<BoxCollider>();
				if (collider)
				{
					collider.enabled = true;
				}
			}
			
			_selectedCupColorIndex = 0;
			ChangeSelectMode(SelectMode.SelectCup);
		}
		
		public void OnSwapColorClicked()
		{
			// The cup wraps its own index, so the stored color is read back from it.
			cups[_selectedCupIndex].CycleCupColor();

			_selectedCupColorIndex = cups[_selectedCupIndex].cupColorIndex;
		}
		
		public void OnSelectColorClicked()
		{
			Selected(_selectedCupIndex, _selectedCupColorIndex);
		}
		
		/// <summary>
		/// Flattens cup and color into one index using the first type's color count: 3 colors, cup
		/// 1, color 2 gives 5. It is unique only when every type has that many colors.
		/// </summary>
		public int GetChoiceIndexForEmote()
		{
			return _selectedCupIndex * cups[0].cups[0].cupColors.Length + _selectedCupColorIndex;
		}
	}
}
