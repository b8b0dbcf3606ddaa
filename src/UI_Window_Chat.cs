/*
 * Runs the typed chat input window. Opening it closes the bubble chat and emote windows, tweens
 * the HUD out, focuses an empty input, and shows the typing group only when the user can type
 * chat, otherwise queuing a popup that closes the window. Each edit and each send goes through
 * ChatManager.AdjustText, whose result decides whether the text is sent, a popup is shown or the
 * window closes. Helper word buttons replace the word at the saved cursor position and then
 * restore focus and the cursor a few frames later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_Window_Chat : FENSANOR.NGUI.UIWindow
{
	#region Vars
	public UIInput chatInput;
    public UILabel coloredLabel;

	public GameObject groupRegChat;
    public GameObject groupChatBar;
    public GameObject groupChatOnOff;
    public GameObject groupCloseButton;
    public GameObject groupEmoteButton;
	public GameObject groupEmoteWindow;

	static Queue<string> _chatQueue;

	/// <summary>
	/// Created on first read and shared by every instance, since the backing field is static.
	/// </summary>
	public static Queue<string> ChatQueue
	{
		get
		{
			if (_chatQueue == null)
			{
				_chatQueue = new Queue<string>();
			}
			return _chatQueue;
		}
		private set
		{
			_chatQueue = value;
		}
	}

	[Serializable]
	public class UIChatHelper
	{
		/// <summary>
		/// Serializable so that its prefab and lists can be assigned in the inspector.
		/// </summary>
		public const int MAX_SUGGESTIONS = 5;

		public UI_Btn_ChatHelper itemPrefab;
		public GameObject groupChatHelper;

		[HideInInspector]
		public bool hasBuiltWordTree;
		
		public List<UI_Btn_ChatHelper> helperButtons = new List<UI_Btn_ChatHelper>();
		public List<Transform> helperButtonParents = new List<Transform>();
		
		[HideInInspector]
		public CustomDataStructures.Trie wordTree = new CustomDataStructures.Trie();
	}

	[SerializeField]
	UIChatHelper chatHelper;

	string _tapToType = string.Empty;
	float _keyboardOffsetMultiplier = 1;
    /// <summary>
    /// Cursor position saved on every input change; HelperButtonClicked uses this value instead of
    /// the live one.
    /// </summary>
    int _actualCursorPosition = 0;
    #endregion Vars
    #region Initializations and Loading
    public override void MOnEnable()
	{
		base.MOnEnable();
		GlobalDef  globalDefChatLimit = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("17457", true);
		if (chatInput != null)
		{
			// The character limit comes from a global def's intValue and is applied again on each
			// enable.
			chatInput.characterLimit = globalDefChatLimit.intValue;
		}

	}
    public override void MAwake()
	{
		base.MAwake();
        // SetBubbleChat polls once per frame until the bubble chat window can be found, and does
        // nothing further with it.
        GCR.instance.StartCoroutine(SetBubbleChat());
		
		if (!chatHelper.hasBuiltWordTree)
		{
            BuildWordTree();
		}

		_tapToType = LocalizationChartData.GetString("2741");
    }
    
    IEnumerator SetBubbleChat()
    {
        FENSANOR.NGUI.UIWindow bubble = WindowManager.GetWindow("UI_Window_BubbleChat");
        while(bubble == null)
        {
            bubble = WindowManager.GetWindow("UI_Window_BubbleChat");
            yield return null;
        }
    }

    public override void MUpdate()
	{
		base.MUpdate();

		// Puts the placeholder text back whenever the input is empty and unfocused.
		if(chatInput.value == String.Empty && !chatInput.isSelected && chatInput.label.text != _tapToType)  
		{
			chatInput.label.text = _tapToType;
		}

		Vector3 newPos = SharedUtils.Zero;
		// The chat bar is reset to the local origin on every update.
		groupChatBar.transform.localPosition = newPos;
    }

    protected override void OnOpen()
	{
        base.OnOpen();
        UI_HUD.instance.CloseBubbleChatWindow();
        UI_HUD.instance.CloseEmoteWindow();
		UI_HUD.instance.TweenOut();
		UI_HUD.instance.PlayClickTween_Chat();
		UI_HUD.instance.ToggleChatCloseButton(true);

		chatInput.enabled = true;
		chatInput.isSelected = true;
		chatInput.value = string.Empty;
        Setup();
    }
    protected override void OnClose()
    {
        base.OnClose();

		if (!Application.isMobilePlatform)
		{
			// On non-mobile platforms chat-on-Enter is turned off, then turned back on 0.01
			// seconds later by EnableChatOnEnter through Invoke.
			UI_HUD.instance.chatOnEnter = false;
			Invoke("EnableChatOnEnter", 0.01f);
		}
		
		UI_HUD.instance.TweenIn();
		UI_HUD.instance.PlayClickTween_Chat();
        UI_HUD.instance.ToggleChatCloseButton(false);

        chatInput.isSelected = false;
        chatInput.enabled = false;
    }

    void Setup()
    {
        SharedUtils.SetActiveUI(groupRegChat, UserInfo.Me.CanTypeChat);
        if (!UserInfo.Me.CanTypeChat)
        {
            WindowManager.QueuePopupOK(LocalizationChartData.GetString("2803"),
                                          LocalizationChartData.GetString("18154"),
                                          (string lambda) => { WindowManager.CloseWindow("UI_Window_Chat"); });
        }
    }

	#endregion Initializations and Loading
	#region Chat

	/// <summary>
	/// Empty or whitespace-only input just closes the window. Valid text is sent as the avatar's
	/// chat, the input and colored label are cleared, a sound plays and the window closes. The
	/// quotes result deselects the input and queues a popup whose callback refocuses it. Any other
	/// result opens the warning popup and closes the window.
	/// </summary>
	public void Chat()
	{
		if (!string.IsNullOrEmpty(chatInput.value.Trim()))
		{
			ClearChatHelperButtonsList();
			ChatAdjustResult adjustResult = FENSANORMonoSingleton<ChatManager>.instance.AdjustText(chatInput, coloredLabel, true, CommunicationMethod.Chat);
			
			if (adjustResult == ChatAdjustResult.Valid)
			{
				Avatar_Local.instance.Chat(chatInput.value, ChatSeverity.None);
				
				chatInput.isSelected = false;
				chatInput.value = string.Empty;
				coloredLabel.text = string.Empty;
				
				AudioManager.instance.PlaySound("16956");
				Close();
			}
			else if (adjustResult == ChatAdjustResult.LaugsWithQuotes)
			{
				chatInput.isSelected = false;
				string valueForLocKey = LocalizationChartData.GetString("20391");
				WindowManager.QueuePopupOK(valueForLocKey, string.Empty, FocusChatInput);
			}
			else // ChatAdjustResult.SuperNaughty
			{
				ChatManager.instance.OpenSuperNaughtyWordWarningPopup(chatInput.value);
				Close();
			}
		}
        else
        {
            Close();
        }
    }
    
    void FocusChatInput(string inButton)
    {
        GCR.instance.StartCoroutine(FocusChatInputCoroutine());
    }

	IEnumerator FocusChatInputCoroutine()
	{
        chatInput.isSelected = true;
        Dbg.Log("FocusChatInput");
		yield return null;
		// A frame after selection, the start is collapsed onto the end so no text stays
		// highlighted.
		chatInput.selectionStart = chatInput.selectionEnd;
	}

	void EnableChatOnEnter()
	{
		UI_HUD.instance.chatOnEnter = true;
	}
	#endregion Chat
	#region Adjusting text

	void BuildWordTree()
	{
	}

	public void OnChatInputChange()
	{
        _actualCursorPosition = chatInput.cursorPosition;
        AudioManager.instance.PlaySound("16955");
		
		// Every edit is checked at once, and the SuperNaughty result closes the window
		// immediately.
		ChatAdjustResult adjustResult = FENSANORMonoSingleton<ChatManager>.instance.AdjustText(chatInput, coloredLabel, false, CommunicationMethod.Chat);
		if (adjustResult == ChatAdjustResult.SuperNaughty)
		{
			ChatManager.instance.OpenSuperNaughtyWordWarningPopup(chatInput.value);
            Close();
            return;
		}
	}

	/// <summary>
	/// Finds the space-delimited word around the cursor, scanning chatInput.value. For "hi there
	/// you" with the cursor at 5, the backward scan meets the space at 2, so start is 3, and the
	/// forward scan meets the space at 8, so end is 7, length is 5 and isEndOfInput is false. With
	/// the cursor at 12, end stays at 11 and isEndOfInput stays true.
	/// </summary>
	void GetWordBounds(string inText, int inCursorPosition, out int wordStartIndex, out int wordEndIndex, out int wordLength, out bool isEndOfInput)
	{
		wordStartIndex = 0;
		wordEndIndex = inText.Length - 1;
		isEndOfInput = true;
		for (int i = inCursorPosition - 1; i >= 0; --i)
		{
			if (i < chatInput.value.Length && chatInput.value[i] == ' ')
			{
				wordStartIndex = i + 1;
				break;
			}
		}
		for (int i = inCursorPosition; i < chatInput.value.Length; ++i)
		{
			if (i < chatInput.value.Length && chatInput.value[i] == ' ')
			{
				wordEndIndex = i - 1;
				isEndOfInput = false;
				break;
			}
		}
		wordLength = (wordEndIndex - wordStartIndex + 1);
	}

    void ClearChatHelperButtonsList()
	{
        // Destroyed buttons fail Unity's null check and are skipped.
        foreach (UI_Btn_ChatHelper button in chatHelper.helperButtons)
            if (button)
                Destroy(button.gameObject);
		chatHelper.helperButtons.Clear();
	}

	public void HelperButtonClicked(string word)
    {
        int wordStartIndex;
        int wordEndIndex;
        int wordLength;
        bool isEndOfInput;
        GetWordBounds(chatInput.value, _actualCursorPosition, out wordStartIndex, out wordEndIndex, out wordLength, out isEndOfInput);
        string fullString = chatInput.value;
        // For "hi there you" with the cursor at 5, the word "tree" gives "hi tree you" and a
        // cursor of 7; a word at the end of the input also gets a trailing space and one extra
        // cursor step.
        chatInput.value = fullString.Substring(0, wordStartIndex) + word + (isEndOfInput ? " " : string.Empty) + fullString.Substring(wordEndIndex + 1);
        _actualCursorPosition = wordStartIndex + word.Length + (isEndOfInput ? 1 : 0);
        
		GCR.instance.StartCoroutine(SetSelectedObject());
	}

	IEnumerator SetSelectedObject()
	{
		// Waits for the end of the frame, reselects the input, then waits about five frames' worth
		// of time before it restores the cursor and selection and redraws the label.
		yield return new WaitForEndOfFrame();
		UICamera.selectedObject = chatInput.gameObject;
		yield return new WaitForSeconds(Time.deltaTime * 5f);
		chatInput.selectionStart = chatInput.selectionEnd = chatInput.cursorPosition = _actualCursorPosition;
		chatInput.UpdateLabel();
	}
	#endregion Adjusting text
}
