/// <summary>
/// The addresses of one server tier: the web API, the web services and the game server with its
/// ports. A game-server address given at construction is hardcoded; an empty one is taken from
/// the web login's answer.
/// </summary>
public class ServerEnvironment
{
	public string webAPIURL;
	public string webServicesURL;
	public string sfsURL;
	public string blueboxURL;
	public int sfsPort;
	public int blueboxPort;
	public readonly bool isUrlHardcoded;
	/// <summary>
	/// Logs the game-server traffic (every tier but production).
	/// </summary>
	public bool debug;

	public ServerEnvironment(string inWebAPIURL, string inWebServicesURL, string inSfsURL, int inSfsPort, int inBlueboxPort, bool inDebug)
	{
		webAPIURL = inWebAPIURL;
		webServicesURL = inWebServicesURL;
		sfsURL = inSfsURL;
		blueboxURL = inSfsURL;
		sfsPort = inSfsPort;
		blueboxPort = inBlueboxPort;
		isUrlHardcoded = !string.IsNullOrEmpty(inSfsURL);
		debug = inDebug;
	}
}
