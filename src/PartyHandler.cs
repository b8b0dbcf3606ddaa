/// <summary>
/// Requests the party list with an empty body, or a join by party def ID. Of the replies, only "sl"
/// is acted on: it is rebroadcast as a bare "Network.sl" message with no payload. Every other code,
/// join replies included, is ignored.
/// </summary>
public class PartyHandler : XtHandlerBase
{
	// Requests
	////////////////////////////
	public static void RequestList()
	{
		string[] bodyData = new string[0];

		NetworkManager.MakeRequest( "sl", bodyData, true, false, true ); 
	}
		
	public static void RequestJoin( string inPartyDefID )
	{
		string[] bodyData = new string[]{ inPartyDefID  };
		
		NetworkManager.MakeRequest( "sj", bodyData, true, false, true ); 
	}
	
	// Handlers
	////////////////////////////
	public override void HandleMessage( string[] inData )
	{
		switch ( inData[0] )
		{
			// List
			case "sl":
				HandleList( inData );
				break;
				
			default:
				break;
		}
	}

	private static void HandleList(string[] inData)
	{
		MessageDispatcher.SendMessage( "Network.sl" );
	}
}
