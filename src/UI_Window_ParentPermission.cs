/*
 * Tells the user how many days remain before the account expires. It lets them resend the parent
 * email, or change the address and send to the new one. OnOpen picks the title and message texts
 * from the days left and shows the stored parent address. MUpdate revalidates the input each frame
 * and enables the resend button only for a valid address. The Email property reads and writes
 * whichever input is in use, depending on whether the custom keyboard is available.
 */
using UnityEngine;
using FENSANOR.NGUI;
using System.Globalization;
using System;
using System.Text.RegularExpressions;

public class UI_Window_ParentPermission : UIPopup
{
	[SerializeField]
	private UIInputAJ inputEmailAJ;

	[SerializeField]
	private UIInput inputEmail;

	public UILabel labelTitle;
	public UILabel labelDaysLeft;
	public UILabel labelMessage;
	public UILabel labelCurrentEmail;

	public GameObject groupCloseButton;

	[Header("ResendWindow")]
	public GameObject groupEmailUpdateResend;

	public GameObject parentEmailOK;
	public GameObject parentEmailNotOK;
	public UIButton buttonResendEmail;
	public UISprite spriteBG;

	string _userName;

	// temp storage for email regex
	string parentEmailRegexString = "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$";
	
	public string Email
	{
		get
		{
			if (KeyboardManager.CustomKeyboardAvailable)
				return inputEmailAJ.value;
			else
				return inputEmail.value;
		}
		set
		{
			if (KeyboardManager.CustomKeyboardAvailable)
				inputEmailAJ.value = value;
			else
				inputEmail.value = value;
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();

		// Enabled first and disabled below if validation fails, so each frame's state depends only
		// on the current input.
		buttonResendEmail.isEnabled = true;

		if (IsValidEmail(Email))
		{
			SharedUtils.SetActiveUI(parentEmailOK, true);
			SharedUtils.SetActiveUI(parentEmailNotOK, false);
		}
		else
		{
			if (!string.IsNullOrEmpty(Email))
			{
				SharedUtils.SetActiveUI(parentEmailOK, false);
				SharedUtils.SetActiveUI(parentEmailNotOK, true);
			}
			else
			{
				SharedUtils.SetActiveUI(parentEmailOK, false);
				SharedUtils.SetActiveUI(parentEmailNotOK, false);
			}

			buttonResendEmail.isEnabled = false;
		}
	}

	protected override void OnOpen()
	{
		base.OnOpen();

		// Hiding the resend panel clears Email, so it must run before Email is filled from the
		// stored address.
		ToggleEmailResendWindow(false);

		Email = UserInfo.Me.ParentEmail;

		labelDaysLeft.text = UserInfo.Me.AccountExpirationDaysLeft.ToString();

		// Zero or negative days pick the expired texts and hide the day count. Exactly 1 uses one
		// pair of format IDs and larger values another, both filled with the count, for example
		// "5".
		if (UserInfo.Me.AccountExpirationDaysLeft <= 0)
		{
			labelTitle.text = LocalizationChartData.GetString("21031");
			labelMessage.text = LocalizationChartData.GetString("21020");

			SharedUtils.SetActiveUI(labelDaysLeft.gameObject, false);
		}
		else
		{
			if (UserInfo.Me.AccountExpirationDaysLeft == 1)
			{
				labelTitle.text = LocalizationChartData.Format("21028", new object[] { UserInfo.Me.AccountExpirationDaysLeft.ToString() });
				labelMessage.text = LocalizationChartData.GetString("21019") + " " + LocalizationChartData.GetString("20335") + ".";
			}
			else
			{
				labelTitle.text = LocalizationChartData.Format("21027", new object[] { UserInfo.Me.AccountExpirationDaysLeft.ToString() });
				labelMessage.text = LocalizationChartData.GetString("21019") + " " + LocalizationChartData.Format("20340", new object[] { UserInfo.Me.AccountExpirationDaysLeft.ToString() }) + ".";
			}
			
			SharedUtils.SetActiveUI(labelDaysLeft.gameObject, true);
		}

		labelCurrentEmail.text = UserInfo.Me.ParentEmail;
	}

	protected override void OnClose()
	{
		base.OnClose();
		ToggleEmailResendWindow(false);
	}

	// COMMANDS
	public void BtnClicked_ResendEmail()
	{
		// The same address, ignoring case, triggers a resend and closes when the confirmation
		// popup is dismissed. A different address is stored locally and then sent as an update.
		if (Email.Equals(UserInfo.Me.ParentEmail, StringComparison.OrdinalIgnoreCase))
		{
			NetworkManager.ResendParentEmail();
			WindowManager.ShowPopupNowOK(LocalizationChartData.GetString("21175"), string.Empty, (string button) =>
			{
				Close();
			});
		}
		else
		{
			// UserInfo.Me.ParentEmail changes before the server answers and stays changed even if
			// the request fails.
			UserInfo.Me.ParentEmail = Email;
			NetworkManager.UpdateParentEmail(Email, OnUpdateParentEmailResponse);
		}
	}

	private void OnUpdateParentEmailResponse(int inStatusCode, string inBody)
	{
		// Only status 200 counts as success. Any other code shows an error popup and leaves this
		// window open.
		if (inStatusCode == 200)
		{
			WindowManager.ShowPopupNowOK(LocalizationChartData.GetString("21175"), string.Empty, (string button) =>
			{
				Close();
			} );
		}
		else
		{
			WindowManager.ShowPopupNowOK(LocalizationChartData.GetString("21551"), string.Empty);
		}
	}

	public void BtnClicked_OpenResendPanel()
	{
		ToggleEmailResendWindow(true);
	}

	public void BtnClicked_CloseResendPanel()
	{
		ToggleEmailResendWindow(false);
	}

	//-------------
	// Local

	private void ToggleEmailResendWindow(bool inBool)
	{
		// Opening plays the tween group on this object. Closing clears Email, so a reopened panel
		// starts empty.
		if (inBool)
		{
			// Play tween animation.
			UIUtils.PlayTweenGroup(gameObject, 22);
		}

		if (!inBool)
		{
			Email = string.Empty;
		}

		SharedUtils.SetActiveUI(groupEmailUpdateResend, inBool);
	}

	public bool IsValidEmail(string strIn)
	{
		// Empty input, a domain IdnMapping cannot convert, or an exception from either regex call
		// all give false. Otherwise the result is a case-insensitive match against the pattern.
		invalid = false;
		if (String.IsNullOrEmpty(strIn))
			return false;

		// Use IdnMapping class to convert Unicode domain names.
		try
		{
			strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper,
								  RegexOptions.None);
		}
		catch (Exception)
		{
			return false;
		}

		if (invalid)
			return false;

		// Return true if strIn is in valid e-mail format.
		try
		{
			return Regex.IsMatch(strIn, parentEmailRegexString,
				  RegexOptions.IgnoreCase);
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Set by DomainMapper during Regex.Replace and reset at the start of every IsValidEmail call.
	/// </summary>
	bool invalid;

	private string DomainMapper(Match match)
	{
		// IdnMapping class with default property values.
		IdnMapping idn = new IdnMapping();

		string domainName = match.Groups[2].Value;
		try
		{
			// IdnMapping.GetAscii throws ArgumentException for a domain it cannot convert; the
			// flag records this so IsValidEmail returns false.
			domainName = idn.GetAscii(domainName);
		}
		catch (ArgumentException)
		{
			invalid = true;
		}
		return match.Groups[1].Value + domainName;
	}
}
