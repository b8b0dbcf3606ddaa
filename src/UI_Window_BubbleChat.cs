/*
 * Shows the bubble chat categories through a UI_BubbleChat component on the same object, and keeps
 * a handle to a roll sound. Opening the window closes the HUD's chat and emote windows, shows the
 * bubble close button, makes sure the component is fetched and selects category 0. Closing clears
 * the category, plays the HUD click tween, hides the close button and stops the sound.
 */
using UnityEngine;
using CustomDataStructures;

public class UI_Window_BubbleChat : FENSANOR.NGUI.UIWindow
{
    #region Vars
    public UI_Btn_ChatBubble bubbleChatButtonPrefab;
    public GameObject groupBubbleChatButtons;
    public GameObject groupChatOnOff;
    #endregion Vars

    #region Audio Var
    /// <summary>
    /// Handle from AudioManager.PlaySound; StopRollSound stops it and nulls it, so repeated stops
    /// do nothing.
    /// </summary>
    public RuntimeAudioObject _currentSound;
    #endregion

	private UI_Btn_ChatBubble _selectedChat;
    private UI_BubbleChat _bubbleChat;

    #region Initializations and Loading
	public override void MAwake()
	{
		base.MAwake ();
        _bubbleChat = GetComponent<UI_BubbleChat>();
    }
    
    public void Init()
	{
        // Fetches the component again if MAwake has not already stored it; the grid is
        // repositioned only once the bubble chat is built.
        if (_bubbleChat == null) _bubbleChat = GetComponent<UI_BubbleChat>();
        if (_bubbleChat.isBuilt) _bubbleChat.categoryGrid.Reposition();
	}
	protected override void OnOpen()
	{
        base.OnOpen();
        UI_HUD.instance.CloseChatWindow();
        UI_HUD.instance.CloseEmoteWindow();
		UI_HUD.instance.ToggleBubbleChatCloseButton(true);

        Init();
        _bubbleChat.SetCategory(0);
    }
    protected override void OnClose()
    {
        base.OnClose();

        // Unity's null check also treats a destroyed component as absent.
        if (_bubbleChat)
        {
            _bubbleChat.ClearCategory();
        }

        UI_HUD.instance.PlayClickTween_BubbleChat();
        UI_HUD.instance.ToggleBubbleChatCloseButton(false);
		
		StopRollSound();
    }
    #endregion Initializations and Loading

    void ClearBubbleChatContents()
    {

    }

    #region Audio
    void PlayChatRollSound()
	{
		_currentSound = AudioManager.instance.PlaySound("17894");
	}
	public void StopRollSound()
	{
		if(_currentSound != null)
		{
			_currentSound.Stop( false );
			_currentSound = null;
		}
	}
    #endregion

    #region Button functions

    /// <summary>
    /// Forwards to the bubble chat, passing the optional bubble along with the category.
    /// </summary>
    public void ChangeBubbleButtonList(int inCategory, UI_Btn_ChatBubble inBubble = null)
    {
        _bubbleChat.SetCategory(inCategory, inBubble);
    }

    public void OnSetCategory()
    {
        this.StopRollSound();
    }

    #endregion
}
