using UnityEngine;

namespace MiniGames.HotCocoaMachine
{
	/// <summary>
	/// Base of the machine's selection panels: flies in on Show and out on Hide through its
	/// animator, and knows whether it is showing.
	/// </summary>
	public partial class HCMSelector<T> : MonoBehaviour where T : HCMSelector<T>
	{
		private Animator _animator;
		private bool _isShowing;

		public bool IsShowing
		{
			get { return _isShowing; }
		}

		void Awake()
		{
			_animator = GetComponent<Animator>();
		}

		public void Show()
		{
			_isShowing = true;
			if (_animator)
			{
				_animator.SetTrigger("FlyIn");
			}
		}

		public void Hide()
		{
			_isShowing = false;
			if (_animator)
			{
				_animator.SetTrigger("FlyOut");
			}
		}
	}
}
