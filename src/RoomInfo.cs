/// <summary>
/// A joined room as the join reply ("rj") describes it.
/// </summary>
public class RoomInfo
{
	public string name;
	public int id;
	public int userCount;
	public int maxUsers;
	public int spectatorCount;
	public int maxSpectators;
	public bool isPrivate;
	public bool isMinigame;
	public bool isLimbo;
	public bool isTemp;
}
