using System.Collections.Generic;

/// <summary>
/// How a chat line is flagged; every line the client itself shows is None.
/// </summary>
public enum ChatSeverity
{
	None = 0
}

/// <summary>
/// The preset (bubble) chat phrases. A bubble entry is sent as "category,phrase", two indices into
/// the list def named "BubbleChat": its refs are the category lists, whose refs are the phrases'
/// localization def ids.
/// </summary>
public static class BubbleChat
{
	public const string BUBBLE_CHAT_LIST_NAME = "BubbleChat";

	/// <summary>
	/// The text of a jag message: a bubble entry becomes its localized phrase; any other text, or
	/// an entry the lists do not hold, comes back unchanged, so converting twice is harmless.
	/// </summary>
	public static string GetJagStringFromString(string inString)
	{
		if (string.IsNullOrEmpty(inString))
		{
			return inString;
		}
		string[] parts = inString.Split(',');
		int category, phrase;
		if (parts.Length != 2 || !int.TryParse(parts[0], out category) || !int.TryParse(parts[1], out phrase))
		{
			return inString;
		}
		ListDef root = ChartDataObject<ListDef, ListChartData>.GetDefWithDefName(BUBBLE_CHAT_LIST_NAME);
		if (root == null || category < 0 || category >= root.refs.Count)
		{
			return inString;
		}
		List<string> phrases = ListChartData.GetListWithDefID(root.refs[category]);
		if (phrase < 0 || phrase >= phrases.Count)
		{
			return inString;
		}
		return LocalizationChartData.GetString(phrases[phrase]);
	}
}
