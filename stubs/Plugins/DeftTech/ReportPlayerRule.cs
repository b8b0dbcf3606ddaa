// Replacement for the outside chat-filtering library's ReportPlayerRule (namespace
// DeftTech.ChatFiltering), which no registry serves: written from the game's calls, not from the
// library's source. A rule a player can be reported for breaking: its number and its name.
namespace DeftTech.ChatFiltering
{
	[System.Serializable]
	public class ReportPlayerRule
	{
		public int ruleNumber;
		public string name;
	}
}
