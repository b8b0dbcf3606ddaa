using UnityEngine;

/// <summary>
/// One of the player's avatars in the avatar switch window: its model, its name, and a click that
/// switches to it.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_Btn_AvatarSelect : ManagedBehaviour
{
	public UILabel labelName;
	public Transform avatarParent;
	public UIButton button;

	private AvatarInfo _avInfo;
	private UI_Window_AvatarSwitch _window;
	private bool _isOwned;

	/// <summary>
	/// A disabled button shows the avatar but does not switch to it.
	/// </summary>
	public bool isEnabled
	{
		get { return button.isEnabled; }
		set { button.isEnabled = value; }
	}

	public void Setup(AvatarInfo inAvInfo, UI_Window_AvatarSwitch inWindow, bool inIsOwned)
	{
		_avInfo = inAvInfo;
		_window = inWindow;
		_isOwned = inIsOwned;
		// Named after the avatar so the grid orders the buttons by name.
		name = inAvInfo.LocalizedName;
		UpdateAvatar();
	}

	/// <summary>
	/// Shows the avatar's current name and look again.
	/// </summary>
	public void UpdateAvatar()
	{
		labelName.text = _avInfo.LocalizedName;
		SharedUtils.DestroyChildren(avatarParent);
		GCR.instance.StartCoroutine(SharedUtils.SpawnAvatar(_avInfo, avatarParent, false, true, null));
	}

	/// <summary>
	/// Drops the avatar's model, as the window closes.
	/// </summary>
	public void Hide()
	{
		SharedUtils.DestroyChildren(avatarParent);
	}

	public void BtnClicked()
	{
		if (_isOwned && isEnabled)
		{
			_window.Switch(_avInfo);
		}
	}
}
