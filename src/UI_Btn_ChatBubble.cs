using UnityEngine;

/// <summary>
/// One button of the preset chat: a category (phrase -1), which shows that category's phrases, or
/// a phrase, which is said (or, on the mail card, written).
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_Btn_ChatBubble : ManagedBehaviour
{
	public UILabel label;
	public GameObject groupSelected;

	public int category { get; private set; }
	public int phrase { get; private set; }

	private UI_BubbleChat _bubbleChat;

	public bool IsCategory
	{
		get { return phrase < 0; }
	}

	public void Setup(UI_BubbleChat inBubbleChat, int inCategory, int inPhrase, string inText)
	{
		_bubbleChat = inBubbleChat;
		category = inCategory;
		phrase = inPhrase;
		label.text = inText;
		SetSelected(false);
	}

	public void SetSelected(bool inSelected)
	{
		SharedUtils.SetActiveUI(groupSelected, inSelected);
	}

	public void BtnClicked()
	{
		if (IsCategory)
		{
			_bubbleChat.SetCategory(category, this);
		}
		else
		{
			_bubbleChat.PhraseClicked(this);
		}
	}
}
