using System.Collections;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// Invites the player to do more: for a guest, to create an account, with one feature in focus.
/// </summary>
public class UI_Window_Upsell : UIWindow
{
	public enum ETYPE
	{
		CREATEACCOUNT
	}

	public enum ECreateAccountFocus
	{
		JOURNAL
	}

	public GameObject groupCreateAccount;
	public GameObject groupFocusJournal;

	public ETYPE type { get; private set; }
	public ECreateAccountFocus focus { get; private set; }

	/// <summary>
	/// Shows the group of inType, with inFocus's part of it.
	/// </summary>
	public IEnumerator Setup(ETYPE inType, ECreateAccountFocus inFocus)
	{
		type = inType;
		focus = inFocus;
		SharedUtils.SetActiveUI(groupCreateAccount, inType == ETYPE.CREATEACCOUNT);
		SharedUtils.SetActiveUI(groupFocusJournal, inType == ETYPE.CREATEACCOUNT && inFocus == ECreateAccountFocus.JOURNAL);
		yield break;
	}

	public void BtnClicked_Close()
	{
		Close();
	}
}
