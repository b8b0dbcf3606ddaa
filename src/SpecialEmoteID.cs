/// <summary>
/// Emote ids that are no emote def: sent in place of a def id, they clear the avatar's current
/// emote.
/// </summary>
public static class SpecialEmoteID
{
	public const string RemoveActiveEmote = "-1";
	public const string RemoveActivePersistentEmote = "-2";
}
