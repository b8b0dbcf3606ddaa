/// <summary>
/// Where a gift came from, as the server numbers it.
/// </summary>
public enum GiftFromType
{
	Minigame = 0,
	MemberDailyGems,
	InitSapphires
}
