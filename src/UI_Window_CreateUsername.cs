using System;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// The first step of registering an account, inside the registration window: the user name and
/// password, then the gender. Next asks the server whether the name is free ("uua"); a taken name
/// shows the server's suggestions. Done hands on to the parent e-mail step. It opens itself with
/// the registration window, and the parent e-mail step waits hidden until then.
/// </summary>
public partial class UI_Window_CreateUsername : UIWindow
{
	/// <summary>
	/// The step of this window that is shown.
	/// </summary>
	[Serializable]
	public class Sections
	{
		public enum ESections
		{
			UsernamePassword,
			Gender
		}

		public ESections currentSection;
	}

	public static UI_Window_CreateUsername instance;

	public Sections sections = new Sections();

	public GameObject groupUsernamePassword;
	public GameObject groupGender;

	public UIInput inputUsername;
	public UIInput inputPassword;
	public UIInput inputPasswordConfirm;
	public UI_RadioButtons radioGender;
	public UIButton buttonNext;
	public UILabel labelError;
	public GameObject groupLoading;

	public override void MOnEnable()
	{
		base.MOnEnable();
		// Shown by the registration window rather than by Open: open it now.
		if (!IsOpening)
		{
			Open(true);
		}
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;
		sections.currentSection = Sections.ESections.UsernamePassword;
		labelError.text = string.Empty;
		SharedUtils.SetActiveUI(groupLoading, false);
		UI_Window_Account_Register register = GetComponentInParent<UI_Window_Account_Register>();
		if (register != null)
		{
			SharedUtils.SetActiveUI(register.parentEmail.gameObject, false);
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
		instance = null;
		MessageDispatcher.RemoveListener("Network.uua", OnUserNameAvailable);
	}

	public override void MUpdate()
	{
		base.MUpdate();
		SharedUtils.SetActiveUI(groupUsernamePassword, sections.currentSection == Sections.ESections.UsernamePassword);
		SharedUtils.SetActiveUI(groupGender, sections.currentSection == Sections.ESections.Gender);
		buttonNext.isEnabled = IsInputValid();
	}

	/// <summary>
	/// A name of the allowed length, and a password of at least three characters typed the same
	/// twice.
	/// </summary>
	private bool IsInputValid()
	{
		string userName = inputUsername.value.Trim();
		return userName.Length >= SharedUtils.UserNameLengthMin && userName.Length <= SharedUtils.UserNameLengthMax
			&& inputPassword.value.Length >= 3 && inputPassword.value.Length <= SharedUtils.PasswordLengthMax
			&& inputPassword.value == inputPasswordConfirm.value;
	}

	/// <summary>
	/// Copies the name and the password into the registration, and on the gender step the picked
	/// gender (radio button 0 is female, 1 male).
	/// </summary>
	public void UpdateInputData()
	{
		RegisterAccountInfo info = UI_Window_Account_Register.instance.RegisterInfo;
		info.userName = inputUsername.value.Trim();
		info.password = inputPassword.value;
		if (sections.currentSection == Sections.ESections.Gender)
		{
			info.gender = (RegisterAccountInfo.Gender)radioGender.selectedRadioButton;
		}
	}

	#region Buttons
	public void BtnClicked_Next()
	{
		if (!IsInputValid())
		{
			return;
		}
		UpdateInputData();
		labelError.text = string.Empty;
		SharedUtils.SetActiveUI(groupLoading, true);
		MessageDispatcher.AddListener("Network.uua", OnUserNameAvailable);
		CreateAccountXtHandler.RequestUserNameAvailableToRegister(UI_Window_Account_Register.instance.RegisterInfo.userName);
	}

	/// <summary>
	/// Closes this step and opens the parent e-mail step.
	/// </summary>
	public void BtnClicked_Done()
	{
		UpdateInputData();
		Close();
		UI_Window_Account_Register.instance.parentEmail.Open();
	}

	/// <summary>
	/// From the gender step back to the name; from the name out of registration.
	/// </summary>
	public void BtnClicked_Back()
	{
		if (sections.currentSection == Sections.ESections.Gender)
		{
			sections.currentSection = Sections.ESections.UsernamePassword;
			return;
		}
		Close();
		UI_Window_Account_Register.instance.Close();
	}
	#endregion

	/// <summary>
	/// A free name moves on to the gender step; a taken one shows why, with the suggestions.
	/// </summary>
	private void OnUserNameAvailable(IMessage inMsg)
	{
		MessageDispatcher.RemoveListener("Network.uua", OnUserNameAvailable);
		SharedUtils.SetActiveUI(groupLoading, false);
		DictionaryMessage msg = inMsg as DictionaryMessage;
		if ((bool)msg["isUserNameAvailable"])
		{
			sections.currentSection = Sections.ESections.Gender;
			return;
		}
		string[] suggestions = (string[])msg["userNameSuggestions"];
		labelError.text = LocalizationChartData.GetString("3181");
		if (suggestions.Length > 0)
		{
			labelError.text += "\n" + string.Join("\n", suggestions);
		}
	}
}
