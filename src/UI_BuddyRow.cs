using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// One player of a buddy list: name and online state; clicking it opens the player's buddy card
/// or a mail card to them, as the row's mode says.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_BuddyRow : ManagedBehaviour
{
	public enum RowSelectAction
	{
		VIEW,
		COMPOSE
	}

	public UILabel labelName;
	public GameObject groupOnline;
	public GameObject groupNearby;

	public RowSelectAction Mode { get; set; }
	public BuddyInfo buddyInfo { get; private set; }

	/// <summary>
	/// Shows inBuddyInfo; inIsNearby marks a player from the room rather than from the buddy list.
	/// </summary>
	public void SetBuddyInfo(BuddyInfo inBuddyInfo, bool inIsNearby)
	{
		buddyInfo = inBuddyInfo;
		labelName.text = inBuddyInfo.userInfo.GetUserName(true);
		SharedUtils.SetActiveUI(groupOnline, inBuddyInfo.onlineStatus == OnlineStatus.ONLINE);
		SharedUtils.SetActiveUI(groupNearby, inIsNearby);
	}

	public void BtnClicked()
	{
		string userName = buddyInfo.userInfo.UserName;

		switch (Mode)
		{
			case RowSelectAction.COMPOSE:
				// The list was only for choosing whom to write to.
				UIWindow list = GetComponentInParent<UIWindow>();
				if (list != null)
				{
					list.Close();
				}
				GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_Mail_Compose", delegate(UIWindow inWindow)
				{
					((UI_Window_Mail_Compose)inWindow).SetMailComposeInfo(userName);
				}));
				break;

			case RowSelectAction.VIEW:
				UI_BuddyCard buddyCard = WindowManager.OpenWindow("UI_Window_BuddyCard") as UI_BuddyCard;
				if (buddyCard != null)
				{
					buddyCard.SetBuddyInfo(userName);
				}
				break;
		}
	}
}
