/// <summary>
/// Where NetworkManager sends its requests: the game server, or FakeServerManager answering inside
/// the game for offline play.
/// </summary>
public enum ServerMode
{
	RealServer = 0,
	FakeServer
}
