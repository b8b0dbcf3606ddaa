/*
 * Drives minigame sessions and gem payouts over NetworkManager. Static request methods send join,
 * start, message, leave, PvP invite and gem commands, and HandleMessage routes server replies to
 * handlers that mostly rebroadcast the raw array through MessageDispatcher. Two pieces of static
 * state tie requests to replies. _waitingForMp blocks a second PvP invite until a PvP reply or a
 * game start clears it. Gem grants need a one-use serial from the server: without one they wait in
 * _gemQueue, and each "mg" reply stores a new serial and sends at most one queued grant.
 */
using System;
using System.Collections.Generic;

public class MinigameXtHandler : XtHandlerBase
{
	/// <summary>
	/// -1 means no serial is held; set from each "mg" reply and reset to -1 as soon as one grant
	/// uses it.
	/// </summary>
	private static int _serialGems = -1;
	/// <summary>
	/// Grants requested while no serial is held, sent one per incoming serial in arrival order.
	/// </summary>
	private static Queue<GemData> _gemQueue = new Queue<GemData>();
	
	/// <summary>
	/// True from an outgoing PvP invite until the invite is cancelled, a game starts, or a PvP
	/// reply arrives other than one that is auto-declined.
	/// </summary>
	static bool _waitingForMp = false;
	
	// Requests
	////////////////////////////
	public static void Join( MiniGameDef inMiniGameDef )
	{
		string[] bodyData = { inMiniGameDef.defID, "0", "0" }; //1=locationType, 2=otherUserSfsUserID

		NetworkManager.MakeRequest( "mj", bodyData, true, false, true ); 
	}
	
	public static void JoinHostedPVP(string inUserName, string inMinigameDefId)
	{
		string[] bodyData = { inMinigameDefId, "0", inUserName };
		
		NetworkManager.MakeRequest( "mcp", bodyData, true, false, true ); 
	}
	
	public static void Start( string inMiniGameDefID )
	{
		string[] bodyData = { inMiniGameDefID };

		NetworkManager.MakeRequest( "ms", bodyData, true, false, true ); 
	}
	
	public static void SendMessage( string inMiniGameDefID, params string[] inMessageData )
	{		
		// The game def ID is prepended, so SendMessage("5", "a", "b") sends { "5", "a", "b" }.
		string[] bodyData = new string[inMessageData.Length + 1];
		bodyData[0] = inMiniGameDefID;
		inMessageData.CopyTo(bodyData, 1);
		
		NetworkManager.MakeRequest( "mm", bodyData, true, false, true );
	}
	
	public static void Leave()
	{
		NetworkManager.MakeRequest( "ml", new string[0], true, false, true ); 
	}

	public static bool canSendPvpInvite()
	{
		return !_waitingForMp;

	}
	
	public static void sendMinigamePvpInvite( string gameDefId, string userName)
	{
		// A second invite while one is outstanding is dropped without notice to the caller.
		if (canSendPvpInvite())
		{
			_waitingForMp = true;
			
			NetworkManager.MakeRequest( "mp", new string[]{gameDefId, "0", userName}, true, false, true );
		}
	}
	
	public static void sendMinigamePvpInviteCancel( string gameDefId )
	{
		_waitingForMp = false;
		
		// The second field is "1" for a cancel, while a new invite sends "0" plus the target user
		// name.
		NetworkManager.MakeRequest( "mp", new string[]{gameDefId, "1"}, true, false, true );
	}

	public static void sendMinigamePvpInviteReply( string gameDefId, bool inAccept)
	{
		// Accepting sends "0" and declining sends "1", with no user name.
		NetworkManager.MakeRequest( "mp", new string[]{gameDefId, inAccept ? "0":"1"}, true, false, true );
	}
	
	public static void GiveGems( int inGemCount, string inMinigameDefID )
	{		
		Dbg.Log("GiveGems: " + inGemCount + ", game=" + inMinigameDefID);
		if ( _serialGems == -1 )
		{
			Dbg.Log(" - Enqueue!");
			// The server has not provided the next serial gem value, so we need to wait until it does
			_gemQueue.Enqueue( new GemData { amount = inGemCount, minigameDefID = inMinigameDefID } );
		}
		else
		{
			Dbg.Log(" - Send");
			// The serial value is ready, so we can send the gems immediately
			GiveGems( new GemData { amount = inGemCount, minigameDefID = inMinigameDefID } );
		}
	}
	
	private static void GiveGems( GemData inGemData )
	{
		// All three values mix the grant with NetworkManager.UserID and the current serial; with
		// amount 10, UserID 100 and serial 5, gemCount is 39*7 + 199*3 + 54*5 = 1140.
		int gemCount = ( inGemData.amount + 29 ) * 7 + ( NetworkManager.UserID + 99 ) * 3 + ( _serialGems + 49 ) * 5;
		// The def ID must parse as an int, or int.Parse throws before anything is sent.
		int gameID = ( int.Parse( inGemData.minigameDefID ) + 49 ) * 3 + ( _serialGems + 83 ) * 5;
		int finalID = ( _serialGems + NetworkManager.UserID + inGemData.amount ) * 3 + inGemData.amount * 3;
		// Clearing the serial makes it single-use: the next grant waits in the queue until another
		// "mg" reply arrives.
		_serialGems = -1;
		
		NetworkManager.MakeRequest( "mg", new string[]{ gemCount.ToString(), gameID.ToString(), finalID.ToString() }, true, false, true );
		
	}
	
	// Handlers
	////////////////////////////
	public override void HandleMessage( string[] inData )
	{
		// Codes not listed here are ignored.
		switch (inData[0])
		{
			// Join
			case "mj":
				HandleJoin(inData);
				break;
				
			// Start
			case "ms":
				HandleStart(inData);				
				break;
				
			// Leave
			case "ml":
				HandleLeave(inData);
				break;
				
			// Message
			case "mm":
				HandleMMMessage(inData);
				break;
				
			case "mp":
				HandlePvP(inData);
				break;

			// Give gems
			case "mg":
				HandleGems( inData );
				break;
		}
	}
	
	private void HandlePvP( string[] inData )
	{
		// Index 2 holds the game def ID and index 3 the PvP event; only an invite is handled here,
		// and every other event goes to listeners as the raw array.
		switch (inData[3]) // invite, cancel, accepted, rejected
		{
		case "0": // Invite
			// While the registration window is open, an incoming invite is declined automatically;
			// the early return also skips the reset of _waitingForMp below.
			if(UI_Window_Account_Register.instance != null && UI_Window_Account_Register.instance.IsOpen)
			{
				sendMinigamePvpInviteReply(inData[2], false);
				return;
			}
			else
			{
				string otherUserName = inData[4];
				UserNameStatus userNameStatus = (UserNameStatus)int.Parse(inData[5]);
				
				// For these two name statuses, the sender's name is replaced by a localized string
				// before the invite popup opens.
				if (userNameStatus == UserNameStatus.DiscoveringJamaa)
				{
					otherUserName = LocalizationChartData.GetString("20970");
				}
				else if (userNameStatus == UserNameStatus.NewJammer)
				{
					otherUserName = LocalizationChartData.GetString("2525");
				}
								
				UI_Popup_GameInvite.Open(inData[2], otherUserName);
			}
			
			break;

		default: 	// 	MP Invite Canceled, Accepted, Rejected
			MessageDispatcher.SendMessage( DictionaryMessage.Create( "Nework.mpic", new object[] { "message", inData } ) );
			break;
		}
		// Any PvP reply that reaches this point ends the wait, so a new invite can be sent.
		_waitingForMp = false;
	}
	
	private void HandleLeave( string[] inData )
	{
		MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.ml", new object[] { "message", inData } ) );
	}
	
	private void HandleMMMessage( string[] inData )
	{
		MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.mm", new object[] { "message", inData } ) );
	}
	
	private void HandleInfo( string[] inData )
	{
	}
		
	private void HandleJoin( string[] inData )
	{
		int n = 2;
		string success = inData[n++];
		
		bool b = false;
		
		// Any value at index 2 except "pf" counts as a successful join.
		switch (success)
		{
			case "pf":
				break;
				
			default:
				b = true;
				break;
		}
		
		MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.mj", new object[] { "success", b } ) );
	}
	
	private void HandleStart( string[] inData )
	{
		// A game start also ends any PvP invite wait.
		_waitingForMp = false;
		MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.ms", new object[] { "message", inData } ) );
	}
	
	private void HandleGems( string[] inData )
	{
		Dbg.Log("HandleGemSerial: " + inData[2]);
		_serialGems = int.Parse( inData[2] );
	
		// GiveGems resets the serial to -1, so only one queued grant is sent per serial; three
		// queued grants need three more "mg" replies to drain.
		if ( _gemQueue.Count > 0 )
		{
			Dbg.Log(" - Send queued gem count");
			GiveGems(_gemQueue.Dequeue());
		}
	}
	
	/// <summary>
	/// One pending grant: the gem amount and the minigame def ID sent with it.
	/// </summary>
	private struct GemData
	{
		public int amount;
		public string minigameDefID;
	}
}
