using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// Writes a mail card (jag) to one player: a card picture and a stamp picked from the card and
/// stamp lists, and a preset chat phrase, picked on the window's UI_BubbleChat, as the message
/// (each option is named after its image def id); sending goes out as "es" through
/// JagXtHandler, which holds the per-session caps. The send animation popup closes the window on
/// success; a refused send closes it at once.
/// </summary>
public partial class UI_Window_Mail_Compose : UIWindow
{
	/// <summary>
	/// The lists (ListChart rows, by name) of the card and stamp image def ids to pick from.
	/// </summary>
	public const string CardListName = "JagCards";
	public const string StampListName = "JagStamps";

	public UILabel labelUsername;
	public UILabel labelMessage;
	public UITexture textureBackground;
	public UITexture textureStamp;
	public UIGrid gridImages;
	public UIGrid gridStamps;
	public UI_Btn_JagImage jagImagePrefab;
	public UI_Btn_JagStamp jagStampPrefab;
	public GameObject groupLoading;

	public UI_Btn_JagImage currentBackground { get; private set; }
	public UI_Btn_JagStamp currentStamp { get; private set; }

	/// <summary>
	/// The name of the player the card goes to, as shown.
	/// </summary>
	public string Username { get; private set; }

	private string _toUserName = string.Empty;
	private string _messageText;
	private List<UI_Btn_JagOption> _options = new List<UI_Btn_JagOption>();

	protected override void OnOpen()
	{
		base.OnOpen();

		MessageDispatcher.AddListener("Network.es", OnJagSent);

		Loading(false);
		SetMessage(JagXtHandler.DEFAULT_BUBBLE_CHAT_ENTRY);
		GetComponent<UI_BubbleChat>().SetCategory(0);

		ClearOptions();
		currentBackground = null;
		currentStamp = null;
		CreateOptions(CardListName, jagImagePrefab, gridImages);
		CreateOptions(StampListName, jagStampPrefab, gridStamps);

		// The first card and stamp are picked until the player picks others.
		for (int i = 0; i < _options.Count; i++)
		{
			if (currentBackground == null && _options[i] is UI_Btn_JagImage)
			{
				BtnClicked_JagImage((UI_Btn_JagImage)_options[i]);
			}
			else if (currentStamp == null && _options[i] is UI_Btn_JagStamp)
			{
				BtnClicked_JagStamp((UI_Btn_JagStamp)_options[i]);
			}
		}
	}

	protected override void OnClose()
	{
		base.OnClose();

		MessageDispatcher.RemoveListener("Network.es", OnJagSent);

		ClearOptions();
		GetComponent<UI_BubbleChat>().ClearCategory();
		textureBackground.mainTexture = null;
		textureStamp.mainTexture = null;
	}

	private void CreateOptions(string inListName, UI_Btn_JagOption inPrefab, UIGrid inGrid)
	{
		ListDef list = ListChartData.GetDefWithDefName(inListName);
		if (list == null)
		{
			Dbg.LogError("UI_Window_Mail_Compose: no list " + inListName);
			return;
		}

		for (int i = 0; i < list.refs.Count; i++)
		{
			UI_Btn_JagOption option = (UI_Btn_JagOption)SharedUtils.Instance(inPrefab);
			option.transform.SetParent(inGrid.transform, false);
			option.gameObject.layer = inGrid.gameObject.layer;
			option.name = list.refs[i];
			option.Setup(this, list.refs[i], i);
			_options.Add(option);
		}
		inGrid.repositionNow = true;
	}

	private void ClearOptions()
	{
		for (int i = 0; i < _options.Count; i++)
		{
			_options[i].ClearTextures();
			Destroy(_options[i].gameObject);
		}
		_options.Clear();
	}

	/// <summary>
	/// Sets the player the card goes to.
	/// </summary>
	public void SetMailComposeInfo(string inUserName)
	{
		_toUserName = inUserName;
		UserInfo userInfo = UserInfo.GetByUserName(inUserName);
		Username = userInfo != null ? userInfo.GetUserName(true) : inUserName;
		labelUsername.text = Username;
	}

	/// <summary>
	/// Makes phrase inPhrase of bubble chat category inCategory the card's message.
	/// </summary>
	public void SetMessage(int inCategory, int inPhrase)
	{
		SetMessage(inCategory + "," + inPhrase);
	}

	private void SetMessage(string inBubbleEntry)
	{
		_messageText = inBubbleEntry;
		labelMessage.text = BubbleChat.GetJagStringFromString(inBubbleEntry);
	}

	public void BtnClicked_JagImage(UI_Btn_JagImage inImage)
	{
		if (currentBackground != null)
		{
			currentBackground.SetSelected(false);
		}
		currentBackground = inImage;
		inImage.SetSelected(true);
		textureBackground.mainTexture = inImage.textureJagImage.mainTexture;
	}

	public void BtnClicked_JagStamp(UI_Btn_JagStamp inStamp)
	{
		if (currentStamp != null)
		{
			currentStamp.SetSelected(false);
		}
		currentStamp = inStamp;
		inStamp.SetSelected(true);
		textureStamp.mainTexture = inStamp.textureJagImage.mainTexture;
		textureStamp.MakePixelPerfect();
	}

	/// <summary>
	/// Sends the card; a card picture and a player to send to are needed.
	/// </summary>
	public void BtnClicked_Send()
	{
		if (currentBackground == null || string.IsNullOrEmpty(_toUserName))
		{
			return;
		}

		Loading(true);
		JagXtHandler.RequestSendJag(_toUserName, currentBackground.defId, currentStamp != null ? currentStamp.defId : string.Empty, JagInfo.JagMessageType.BUBBLE, _messageText, JagInfo.JagType.STANDARD);
	}

	/// <summary>
	/// A refused send (over the session cap, or refused by the server) closes the window; a sent
	/// card is closed by the send animation.
	/// </summary>
	private void OnJagSent(IMessage inMsg)
	{
		if (!(bool)((DictionaryMessage)inMsg)["success"])
		{
			Loading(false);
			Close();
		}
	}

	public void Loading(bool inBool)
	{
		SharedUtils.SetActiveUI(groupLoading, inBool);
	}
}
