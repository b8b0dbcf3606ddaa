using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The preset chat picker: one button per category of the bubble chat list, and the phrases of
/// the chosen category. A phrase is said by the player's avatar, or, when the picker sits on the
/// mail card window, becomes the card's message.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_BubbleChat : ManagedBehaviour
{
	public UIGrid categoryGrid;
	public UIGrid phraseGrid;
	public UI_Btn_ChatBubble buttonPrefab;

	/// <summary>
	/// Whether the category buttons have been made.
	/// </summary>
	public bool isBuilt { get; private set; }

	private List<string> _categoryListIDs = new List<string>();
	private List<UI_Btn_ChatBubble> _categoryButtons = new List<UI_Btn_ChatBubble>();
	private List<UI_Btn_ChatBubble> _phraseButtons = new List<UI_Btn_ChatBubble>();

	/// <summary>
	/// Makes one category button per category list, labelled with the list's name.
	/// </summary>
	private void Build()
	{
		ListDef root = ListChartData.GetDefWithDefName(BubbleChat.BUBBLE_CHAT_LIST_NAME);
		if (root != null)
		{
			_categoryListIDs = root.refs;
		}

		for (int i = 0; i < _categoryListIDs.Count; i++)
		{
			ListDef categoryList = ListChartData.GetDefWithDefID(_categoryListIDs[i]);
			_categoryButtons.Add(CreateButton(categoryGrid, i, -1, categoryList != null ? categoryList.defName : string.Empty));
		}

		categoryGrid.Reposition();
		isBuilt = true;
	}

	private UI_Btn_ChatBubble CreateButton(UIGrid inGrid, int inCategory, int inPhrase, string inText)
	{
		UI_Btn_ChatBubble button = (UI_Btn_ChatBubble)SharedUtils.Instance(buttonPrefab);
		button.transform.SetParent(inGrid.transform, false);
		button.gameObject.layer = inGrid.gameObject.layer;
		button.Setup(this, inCategory, inPhrase, inText);
		return button;
	}

	/// <summary>
	/// Shows the phrases of category inCategory; inBubble is the category button clicked, null
	/// when the window sets the category itself.
	/// </summary>
	public void SetCategory(int inCategory, UI_Btn_ChatBubble inBubble = null)
	{
		if (!isBuilt)
		{
			Build();
		}

		ClearCategory();

		for (int i = 0; i < _categoryButtons.Count; i++)
		{
			_categoryButtons[i].SetSelected(i == inCategory);
		}

		if (inCategory >= 0 && inCategory < _categoryListIDs.Count)
		{
			List<string> phrases = ListChartData.GetListWithDefID(_categoryListIDs[inCategory]);
			for (int i = 0; i < phrases.Count; i++)
			{
				_phraseButtons.Add(CreateButton(phraseGrid, inCategory, i, LocalizationChartData.GetString(phrases[i])));
			}
		}
		phraseGrid.Reposition();

		UI_Window_BubbleChat window = GetComponent<UI_Window_BubbleChat>();
		if (window != null)
		{
			window.OnSetCategory();
		}
	}

	/// <summary>
	/// Removes the phrase buttons.
	/// </summary>
	public void ClearCategory()
	{
		for (int i = 0; i < _phraseButtons.Count; i++)
		{
			Destroy(_phraseButtons[i].gameObject);
		}
		_phraseButtons.Clear();
	}

	/// <summary>
	/// A phrase was picked: it becomes the mail card's message when the picker is on the mail
	/// card window; otherwise the avatar says it and the bubble chat closes.
	/// </summary>
	public void PhraseClicked(UI_Btn_ChatBubble inBubble)
	{
		UI_Window_Mail_Compose mailCompose = GetComponent<UI_Window_Mail_Compose>();
		if (mailCompose != null)
		{
			mailCompose.SetMessage(inBubble.category, inBubble.phrase);
			return;
		}

		Avatar_Local.instance.Chat(inBubble.label.text, ChatSeverity.None);
		WindowManager.CloseWindow("UI_Window_BubbleChat");
	}
}
