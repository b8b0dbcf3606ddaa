/// <summary>
/// Holds a spin's prize chest def and type, gem count and gift IDs.
/// </summary>
public class SpinResult
{
	public string prizeChestDefId;
	public EChestType chestType;
	public int gems;
	public int[] giftIds;
}
