using UnityEngine;

/// <summary>
/// The HUD's chat history panel, which the player opens and closes; other windows hide it while
/// they need the screen.
/// </summary>
public class UI_ChatHistory : ManagedBehaviour
{
	/// <summary>
	/// The panel itself; chatHistoryOn says whether the player has it open.
	/// </summary>
	public class UIChatHistory : MonoBehaviour
	{
		public static bool chatHistoryOn;
		public UIPanel panelChatHistoryPanel;
	}

	public static UI_ChatHistory instance;

	public UIChatHistory chatHistory;

	/// <summary>
	/// Whether the history names speakers by user name (true) or by avatar name, as the player's
	/// chat bubble setting says.
	/// </summary>
	public bool showUserNames;

	public override void MAwake()
	{
		base.MAwake();
		instance = this;
		SetChatHistoryUsernameOrAvatarName();
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (instance == this)
		{
			instance = null;
		}
	}

	public void BtnClicked_ToggleChatHistory()
	{
		SetOpen(!UIChatHistory.chatHistoryOn);
	}

	public void CloseChatHistory()
	{
		SetOpen(false);
	}

	public void SetChatHistoryUsernameOrAvatarName()
	{
		showUserNames = UserInfo.Me.UserNameChatBubble;
	}

	private void SetOpen(bool inOpen)
	{
		UIChatHistory.chatHistoryOn = inOpen;
		SharedUtils.SetActiveUI(chatHistory.panelChatHistoryPanel.gameObject, inOpen);
	}
}
