/// <summary>
/// Holds avDefID and three name def IDs, which RequestCreateGuestAccount sends in that order.
/// </summary>
public class CreateAccountInfo
{
	public string avDefID;

	public string avNameDefID1;

	public string avNameDefID2;

	public string avNameDefID3;
}
