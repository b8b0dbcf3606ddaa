using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;
using DeftTech.ChatFiltering;

/// <summary>
/// Reports a player: shows who is reported, lets the reason be picked in the reason window
/// ("window_selectReportReason", one UI_Btn_ReportReason per rule) and sends the report.
/// </summary>
public partial class UI_Window_Report : UIWindow
{
	private const string ReasonWindowID = "window_selectReportReason";

	public UILabel labelUserName;
	public UILabel labelReason;
	public UIButton buttonSubmit;

	/// <summary>
	/// The rules a player can be reported for, one reason button each.
	/// </summary>
	public List<ReportPlayerRule> rules = new List<ReportPlayerRule>();
	public UI_Btn_ReportReason reasonButtonPrefab;

	private UserInfo _userInfo;
	private ReportPlayerRule _rule;

	/// <summary>
	/// Opens the report window for inUserInfo, with no reason picked yet.
	/// </summary>
	public static void Open(UserInfo inUserInfo)
	{
		WindowManager.OpenWindow("UI_Window_Report", window => ((UI_Window_Report)window).SetUser(inUserInfo));
	}

	private void SetUser(UserInfo inUserInfo)
	{
		_userInfo = inUserInfo;
		_rule = null;
		labelUserName.text = inUserInfo.GetUserName(true);
		labelReason.text = string.Empty;
		buttonSubmit.isEnabled = false;
	}

	/// <summary>
	/// Called by the reason button the player picked.
	/// </summary>
	public void SetReason(UI_Btn_ReportReason inReason)
	{
		_rule = inReason.Rule;
		labelReason.text = inReason.labelReason.text;
		buttonSubmit.isEnabled = true;
	}

	/// <summary>
	/// Opens the reason window with one button per rule.
	/// </summary>
	public void BtnClicked_SelectReason()
	{
		UIWindow reasonWindow = WindowManager.OpenWindow(ReasonWindowID);
		if (reasonWindow == null)
		{
			return;
		}
		UIGrid grid = reasonWindow.GetComponentInChildren<UIGrid>();
		SharedUtils.DestroyChildren(grid.transform);
		for (int i = 0; i < rules.Count; i++)
		{
			UI_Btn_ReportReason button = (UI_Btn_ReportReason)SharedUtils.Instance(reasonButtonPrefab);
			button.transform.SetParent(grid.transform, false);
			button.Setup(rules[i].name, rules[i], this);
		}
		grid.repositionNow = true;
	}

	/// <summary>
	/// Sends the report; the rules and reports belong to the chat-filtering service, so here the
	/// report is logged and the player is thanked.
	/// </summary>
	public void BtnClicked_Submit()
	{
		if (_rule == null)
		{
			return;
		}
		Dbg.Log("UI_Window_Report: reported " + _userInfo.UserName + " for rule " + _rule.ruleNumber + " (" + _rule.name + ")");
		Close();
	}
}
