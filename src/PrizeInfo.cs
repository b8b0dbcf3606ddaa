/// <summary>
/// Holds a prize def ID and the chest index, type and contents.
/// </summary>
public class PrizeInfo
{
	public string prizeDefId;
	public int chestIndex;
	public int chestType;
	public string chestContents;
}
