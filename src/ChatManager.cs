using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// What checking a line of typed chat found.
/// </summary>
public enum ChatAdjustResult
{
	Valid,
	/// <summary>
	/// A laugh written in quotes ("haha"), which chat turns back.
	/// </summary>
	LaugsWithQuotes,
	/// <summary>
	/// A word that is never allowed; the chat is stopped with a warning.
	/// </summary>
	SuperNaughty
}

/// <summary>
/// Where the checked text is going to be said.
/// </summary>
public enum CommunicationMethod
{
	Chat
}

/// <summary>
/// Checks typed chat before it is said: a blocked word shows red in the colored copy of the text
/// and is blanked with '#' when the line is sent; a super naughty word stops the line; a laugh in
/// quotes is turned back.
/// </summary>
public partial class ChatManager : FENSANORMonoSingleton<ChatManager>
{
	/// <summary>
	/// Words (lower case) that are blanked when sent.
	/// </summary>
	public List<string> blockedWords = new List<string>();
	/// <summary>
	/// Words (lower case) that stop the line and warn the player.
	/// </summary>
	public List<string> superNaughtyWords = new List<string>();
	/// <summary>
	/// The localization def id of the warning shown for a super naughty word.
	/// </summary>
	public string superNaughtyWarningDefID = string.Empty;

	private const string BlockedColor = "[ff0000]";
	private const string EndColor = "[-]";
	private static readonly Regex _quotedLaugh = new Regex("\"\\s*(ha|he|hi|lol)+\\s*\"", RegexOptions.IgnoreCase);

	/// <summary>
	/// Checks the input's text and writes its colored copy into inColoredLabel; when inIsSending
	/// and the text is valid, the blocked words of the input's value are blanked.
	/// </summary>
	public ChatAdjustResult AdjustText(UIInput inInput, UILabel inColoredLabel, bool inIsSending, CommunicationMethod inMethod)
	{
		string[] words = inInput.value.Split(' ');
		StringBuilder colored = new StringBuilder();
		StringBuilder adjusted = new StringBuilder();

		for (int i = 0; i < words.Length; i++)
		{
			string word = words[i];
			string bareWord = word.Trim('.', ',', '!', '?', '"', '\'').ToLowerInvariant();

			if (superNaughtyWords.Contains(bareWord))
			{
				return ChatAdjustResult.SuperNaughty;
			}

			if (i > 0)
			{
				colored.Append(' ');
				adjusted.Append(' ');
			}

			if (bareWord.Length > 0 && blockedWords.Contains(bareWord))
			{
				colored.Append(BlockedColor).Append(word).Append(EndColor);
				adjusted.Append('#', word.Length);
			}
			else
			{
				colored.Append(word);
				adjusted.Append(word);
			}
		}

		inColoredLabel.text = colored.ToString();

		if (_quotedLaugh.IsMatch(inInput.value))
		{
			return ChatAdjustResult.LaugsWithQuotes;
		}

		if (inIsSending)
		{
			inInput.value = adjusted.ToString();
		}
		return ChatAdjustResult.Valid;
	}

	/// <summary>
	/// Warns the player that the line held a word that is never allowed.
	/// </summary>
	public void OpenSuperNaughtyWordWarningPopup(string inText)
	{
		Dbg.Log("ChatManager: line stopped: " + inText);
		WindowManager.QueuePopupOK(LocalizationChartData.GetString(superNaughtyWarningDefID), string.Empty);
	}
}
