/*
 * Collects a parent email address twice and enables account creation when the first address is
 * valid and the second matches it. MUpdate revalidates every frame, toggling the OK and not-OK
 * markers of each field and the create button. Validation converts the domain to ASCII through
 * IdnMapping, then matches a pattern that MStart may replace with one from chart data.
 * BtnClicked_CreateAccount passes the address, or an empty string if it was marked invalid, to
 * OnParentEmailSubmit and then closes.
 */
using UnityEngine;
using FENSANOR.NGUI;
using System.Globalization;
using System;
using System.Text.RegularExpressions;

public class UI_Window_ParentEmail : UIWindow
{
    [SerializeField]
    private UIInput ParentEmailInput;
	[SerializeField]
	private UIInput ParentEmailConfirmInput;

	public UIButton createAccountButton;
	public GameObject parentEmailLoading;
    public GameObject parentEmailOK;
    public GameObject parentEmailNotOK;
    public GameObject parentConfEmailNotOK;
    public GameObject parentConfEmailOK;

    bool requireParentEmail = false;

    public System.Action<string> OnParentEmailSubmit;

	/// <summary>
	/// Set by DomainMapper while Regex.Replace runs inside IsValidEmail, and reset at the start of
	/// each check.
	/// </summary>
	bool invalid;

	// temp storage for email regex
	string parentEmailRegexString = "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$";

	public static UI_Window_ParentEmail instance = null;

	// PUBLIC PROPERTY FOR PARENT EMAIL
	public string ParentEmail
	{
		get { return ParentEmailInput.value; }
		set { ParentEmailInput.value = value; }
	}

	//PUBLIC PROPERTY FOR PARENT EMAIL CONFIRM
	public string ParentEmailConfirm
	{
		get { return ParentEmailConfirmInput.value; }
		set { ParentEmailConfirmInput.value = value; }
	}

	protected override void OnOpen()
	{
		base.OnOpen();
	}

	public override void MStart()
	{
		base.MStart();

		string emailRegexString = ChartDataObject<GlobalDef,GlobalChartData>.GetDefWithDefID("18138").stringValue;
		// A null or empty chart value keeps the built-in pattern.
		if (emailRegexString != null && emailRegexString != string.Empty)
		{
			parentEmailRegexString = emailRegexString;
		}

		SharedUtils.SetActiveUI(parentEmailNotOK, false);
		SharedUtils.SetActiveUI(parentEmailLoading, false);
		SharedUtils.SetActiveUI(parentEmailOK, false);
		SharedUtils.SetActiveUI(parentConfEmailOK, false);
		// Starting state: only the confirm field's not-OK marker shows; MUpdate sets every marker
		// from the inputs on the next frame.
		SharedUtils.SetActiveUI(parentConfEmailNotOK, true);
	}

    public override void MOnEnable()
    {
        base.MOnEnable();

		instance = this;

		// When set, an invalid first address also disables the create button. Otherwise the button
		// keeps the state it had from the previous frame.
		requireParentEmail = DebugChartData.GetBoolWithDefID("19542");

        if (!string.IsNullOrEmpty(ParentEmail))
        {
            // Copies stored values into the input labels so reopening shows earlier entries.
            ParentEmailInput.label.text = ParentEmail;
        }

        if (!string.IsNullOrEmpty(ParentEmailConfirm))
        {
            ParentEmailConfirmInput.label.text = ParentEmailConfirm;
        }	
	}
    public override void MOnDisable()
    {
        base.MOnDisable();
        instance = null;
    }

	public override void MUpdate()
	{
		base.MUpdate();

		if (IsValidEmail(ParentEmail))
		{
			SharedUtils.SetActiveUI(parentEmailOK, true);
			SharedUtils.SetActiveUI(parentEmailNotOK, false);
			if (ParentEmailConfirm.ToLower() == ParentEmail.ToLower())
			{
				SharedUtils.SetActiveUI(parentConfEmailOK, true);
				SharedUtils.SetActiveUI(parentConfEmailNotOK, false);
				createAccountButton.isEnabled = true;
			}
			else
			{
				createAccountButton.isEnabled = false;
			}

		}
		else
		{
			if (!string.IsNullOrEmpty(ParentEmail))
			{
				SharedUtils.SetActiveUI(parentEmailOK, false);
				SharedUtils.SetActiveUI(parentEmailNotOK, true);
			}
			else
			{
				SharedUtils.SetActiveUI(parentEmailOK, false);
				SharedUtils.SetActiveUI(parentEmailNotOK, false);
			}

			if (requireParentEmail)
			{
				createAccountButton.isEnabled = false;
			}
		}
		
		// This comparison is case-sensitive, so values that differ only in case show the confirm
		// not-OK marker even when the button was enabled above.
		if (ParentEmailConfirm != ParentEmail)
		{
			SharedUtils.SetActiveUI(parentConfEmailOK, false);
			SharedUtils.SetActiveUI(parentConfEmailNotOK, true);
		}
		
		// An empty confirmation hides both confirm markers.
		if (string.IsNullOrEmpty(ParentEmailConfirm) )
		{
			SharedUtils.SetActiveUI(parentConfEmailOK, false);
			SharedUtils.SetActiveUI(parentConfEmailNotOK, false);
		}
	}

	protected override void OnClose()
    {
        base.OnClose();
        instance = null;
    }

	public override void Close(bool inForceClose = false, bool inAnimate = true)
	{
		base.Close(inForceClose, inAnimate);
		// instance is cleared in Close, OnClose and MOnDisable, so every way out of the window
		// drops it.
		instance = null;
	}
	
	public void BtnClicked_Back()
	{
		Dbg.Log("parent email Back");
		Close();
		UI_Window_Account_Register.instance.createUserName.Open();
		UI_Window_Account_Register.instance.createUserName.sections.currentSection = UI_Window_CreateUsername.Sections.ESections.UsernamePassword;
	}

	public void BtnClicked_CreateAccount()
	{

		Dbg.Log("Create Account! ");
		
		if (OnParentEmailSubmit != null)
		{
			if (SingletonManagerBase<AnalyticsManager>.instance != null)
			{	
				AnalyticsDef analyticsPEmailCreate = ChartDataObject<AnalyticsDef,AnalyticsChartData>.GetDefWithDefID("17465");
				SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsPEmailCreate, "parent email created");
			}

            // parentEmailNotOK is active only when MUpdate found a non-empty invalid address, so
            // such an address is submitted as empty.
            if (parentEmailNotOK.activeSelf)
            {
                ParentEmail = string.Empty;
            }

			OnParentEmailSubmit(ParentEmail);
		}

		// Close runs whether or not a submit handler is set.
		Close();
	}

	public void OnSumbit_ParentEmail()
	{
		if (!KeyboardManager.CustomKeyboardAvailable)
		{
			// Without the custom keyboard, submitting the first field moves focus to the
			// confirmation field.
			ParentEmailConfirmInput.isSelected = true;
		}
	}

	public void OnSubmit_ParentEmailConfirm()
	{
	}

	public bool IsValidEmail(string strIn)
	{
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

		// DomainMapper reports a domain it cannot convert through this flag rather than by
		// throwing.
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

	private string DomainMapper(Match match)
	{
		// IdnMapping class with default property values.
		IdnMapping idn = new IdnMapping();

		// Group 1 is the '@' and group 2 the domain, so the return re-joins them around the
		// converted domain.
		string domainName = match.Groups[2].Value;
		try
		{
			domainName = idn.GetAscii(domainName);
		}
		catch (ArgumentException)
		{
			invalid = true;
		}
		return match.Groups[1].Value + domainName;
	}

	public void OnParentEmailChanged()
	{
	}

	public void OnParentEmailConfirmChanged()
	{
	}
}
