/*
 * Sends and receives jag messages over NetworkManager. Static Request methods build string-array
 * bodies under short command codes, and HandleMessage routes server replies with the same codes to
 * parsers. The parsers rebroadcast results through MessageDispatcher as "Network.<code>" messages.
 * Sending is capped per recipient by a static counter table that lasts until ResetMessagedPlayers
 * empties it. Reply arrays carry the command code at index 0 and their payload from index 2 on.
 * The list and push parsers register user senders with UserInfo, and the read and push parsers
 * keep UserInfo.Me.NumUnreadJags in step.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class JagXtHandler : XtHandlerBase
{
	/// <summary>
	/// Per-recipient caps that RequestSendJag checks against the counts in _messagedPlayers; which
	/// cap applies depends on buddy status at the moment of sending.
	/// </summary>
	private static readonly int JAGS_PER_NONBUDDY_PER_SESSION = 5;
	private static readonly int JAGS_PER_BUDDY_PER_SESSION = 25;
	/// <summary>
	/// Text substituted when a jag is sent with empty text; RequestSendJag sends it together with
	/// the BUBBLE message type.
	/// </summary>
	public static readonly string DEFAULT_BUBBLE_CHAT_ENTRY = "0,1";
	
	/// <summary>
	/// Jags sent this session, keyed by recipient user name with the default ordinal comparer, so
	/// names differing only in case are counted separately. Shared by all callers and emptied only
	/// by ResetMessagedPlayers.
	/// </summary>
	private static Dictionary<string, int> _messagedPlayers = new Dictionary<string, int>();
	
	/// <summary>
	/// Set by RequestJagList once the list request goes out; being public, it can be set back to
	/// false to allow another fetch.
	/// </summary>
	public static bool HasRequestedJagList = false;
	
	// Typically the jag list is fetched after partial login as part of the startup process
	// If we log out and log in, old jags should still be loaded if possible
	public static void RequestJagList()
	{
		if ( !HasRequestedJagList )
		{
			NetworkManager.MakeRequest( "el", null, true, false, true );
			HasRequestedJagList = true;
		}
	}
	
	public static void RequestJagRead(int inMessageID)
	{
		string[] bodyData = { inMessageID.ToString() };
		
		NetworkManager.MakeRequest( "er", bodyData, true, false, true ); 
	}
	
	public static void RequestDeleteJag(int inMessageID)
	{
		string[] bodyData = { inMessageID.ToString() };
		
		NetworkManager.MakeRequest( "ed", bodyData, true, false, true ); 
	}
	
	public static void ResetMessagedPlayers()
	{
		_messagedPlayers.Clear();
	}
	
	public static void RequestSendJag(string inToUserName, string inCardImageDefId, string inStampImageDefId, JagInfo.JagMessageType inJagMessageType, string inMessageText, JagInfo.JagType inJagType, int inGiftItemIndex = -1)
	{
		
		// A recipient's counter starts at zero the first time they are addressed, so the indexer
		// reads below always find a key.
		if (!_messagedPlayers.ContainsKey(inToUserName))
		{
			_messagedPlayers.Add(inToUserName, 0);
		}

		{
			// Buddy status is read on every call, so a recipient who becomes a buddy moves to the
			// higher cap with their count carried over: after 5 sends as a non-buddy, 20 more are
			// allowed.
			int maxAllowed = SingletonManagerBase<BuddyManager>.instance.IsBuddy(inToUserName) ? JAGS_PER_BUDDY_PER_SESSION : JAGS_PER_NONBUDDY_PER_SESSION;
			
			if (_messagedPlayers[inToUserName] < maxAllowed)
			{
				// The count is raised before the request goes out, and nothing here lowers it if
				// the server later rejects the jag.
				_messagedPlayers[inToUserName]++;

				// there's no way a jagmail with a no card and no message should ever get sent
				if (String.IsNullOrEmpty(inMessageText))
				{
					inMessageText = DEFAULT_BUBBLE_CHAT_ENTRY; 
					inJagMessageType = JagInfo.JagMessageType.BUBBLE;
				}
				
				
				// Body order: recipient, card, stamp, message type as int, text, jag type as int,
				// and the gift item index, which is -1 when the caller passes none.
				string[] bodyData = { inToUserName, inCardImageDefId, inStampImageDefId, ((int)inJagMessageType).ToString(), inMessageText, ((int)inJagType).ToString(), inGiftItemIndex.ToString() };
				
				NetworkManager.MakeRequest( "es", bodyData, true, false, true ); 
			}
			else
			{
				// Over the cap, a popup names the recipient. A failed "Network.es" is then
				// dispatched in the same shape HandleJagSend uses, so listeners get a send result
				// either way.
				UserInfo otherUserInfo = UserInfo.GetByUserName(inToUserName);
				WindowManager.QueuePopupOK(string.Format(LocalizationChartData.GetString("2526"), otherUserInfo.GetUserName(true)), string.Empty, null, null);
				MessageDispatcher.SendDictionaryMessage("Network.es", new object[]{ "success", false });
			}
		}
		
	}
	
	public static void RequestBuddyJag(int inMessageID, bool inAcceptBuddyRequest)
	{
		// The flag travels as "1" to accept the buddy request and "0" to decline it.
		string[] bodyData = { inMessageID.ToString(), inAcceptBuddyRequest ? "1" : "0" };
		
		NetworkManager.MakeRequest( "eb", bodyData, true, false, true ); 
	}
		
	// Handlers
	////////////////////////////
	public override void HandleMessage( string[] inData )
	{
		// Codes not listed here fall through without effect.
		switch (inData[0])
		{
			// All jags
			case "el":
				HandleJagList(inData);
				break;
				
			// Jag mark read
			case "er":
				HandleJagRead(inData);
				break;
				
			// Jag delete
			case "ed":
				HandleJagDelete(inData);
				break;
				
			// Jag send
			case "es":
				HandleJagSend(inData);
				break;
				
			// Jag buddy
			case "eb":
				HandleJagBuddy(inData);
				break;
				
			// Jag mail push
			case "ep":
				HandleJagPush(inData);
				break;
				
			// Jag update
			case "eu":
				HandleJagUpdate(inData);
				break;
		}
	}
	
	private void HandleJagList( string[] data )
	{
		// Layout: the jag count at index 2, then 12 fields per jag in the order read below; with a
		// count of 2, the first jag spans indices 3-14 and the second 15-26.
		int n = 2;
		
		int length = int.Parse( data[n++] );
		JagInfo[] jags = new JagInfo[length];
		
		for (int i = 0; i < length; i++)
		{
			int messageId = int.Parse( data[n++] );
			string senderUserName = data[n++];
			string cardImageDefID = data[n++];
			string stampImageDefID = data[n++];
			bool messageRead = (data[n++] == "1");
			string messageText = data[n++];
			JagInfo.JagType jagType = (JagInfo.JagType)int.Parse(data[n++]);
			AccountType senderAccountType = (AccountType)int.Parse(data[n++]);
			int senderNumBuddies = int.Parse(data[n++]);
			JagInfo.JagSenderType senderType = (JagInfo.JagSenderType)int.Parse(data[n++]);
			UserNameStatus userNameStatus = (UserNameStatus)int.Parse(data[n++]);
			LanguageId senderLanguageId = (LanguageId)int.Parse(data[n++]);

			// Only user senders are registered with UserInfo; other sender types live only in
			// their JagInfo.
			if (senderType == JagInfo.JagSenderType.USER)
			{
				UserInfo.Create(senderUserName, userNameStatus);
			}
			
			jags[i] = new JagInfo(messageId, senderUserName, cardImageDefID, stampImageDefID, messageRead, messageText, jagType, senderAccountType, senderNumBuddies, senderType, userNameStatus, senderLanguageId);
		}
		
		MessageDispatcher.SendDictionaryMessage( "Network.el", new object[]{ "jags", jags } );
	}

	private void HandleJagRead( string[] data )
	{
		// Index 3 carries the success flag and index 2 the message ID; the ID is reported even
		// when the read failed.
		bool success = (data[3] == "1");
		
		if (success)
		{
			// Only a confirmed read lowers the unread count, the counterpart of the increment in
			// HandleJagPush.
			UserInfo.Me.NumUnreadJags--;
		}
		
		MessageDispatcher.SendDictionaryMessage( "Network.er", new object[]{ "success", success, "id", int.Parse(data[2]) } );
	}

	private void HandleJagDelete( string[] data )
	{
		bool success = (data[2] == "1");
		
		// Stays null on failure, so listeners of "Network.ed" then receive a null "jags" entry.
		int[] jagIDsDeleted = null;
		
		if (success)
		{
			// Index 3 holds the number of deleted IDs, which follow from index 4 onward.
			int length = int.Parse( data[3] );
			jagIDsDeleted = new int[length];
			
			int n = 4;
			
			for (int i = 0; i < length; i ++)
			{
				jagIDsDeleted[i] = int.Parse( data[n++] );
			}
		}
		
		MessageDispatcher.SendDictionaryMessage( "Network.ed", new object[]{ "success", success, "jags", jagIDsDeleted } );
	}
	
	private void HandleJagSend( string[] data )
	{
		// Any "es" reply is reported as success without reading the payload; the failed case is
		// dispatched locally by RequestSendJag.
		MessageDispatcher.SendDictionaryMessage( "Network.es", new object[]{ "success", true } );
	}
	
	private void HandleJagBuddy( string[] data )
	{
		// Only a "-1" result at index 2 produces feedback; any other value is ignored.
		if (data[2] == "-1")
		{
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("22151"), string.Empty, null, null);
		}
	}
	
	
	private void HandleJagPush( string[] data )
	{
		// Same 12 fields as one HandleJagList entry, but at fixed indices 2-13, since a push
		// carries a single jag.
		int messageId = int.Parse( data[2] );
		string senderUserName = data[3];
		string cardImageDefID = data[4];
		string stampImageDefID = data[5];
		bool messageRead = (data[6] == "1");
		string messageText = data[7];
		JagInfo.JagType jagType = (JagInfo.JagType)int.Parse(data[8]);
		AccountType senderAccountType = (AccountType)int.Parse(data[9]);
		int senderNumBuddies = int.Parse(data[10]);
		JagInfo.JagSenderType senderType = (JagInfo.JagSenderType)int.Parse(data[11]);
		UserNameStatus userNameStatus = (UserNameStatus)int.Parse(data[12]);
		LanguageId senderLanguageId = (LanguageId)int.Parse(data[13]);
		
		if (senderType == JagInfo.JagSenderType.USER)
		{
			UserInfo.Create(senderUserName, userNameStatus);
		}

		JagInfo jag = new JagInfo(messageId, senderUserName, cardImageDefID, stampImageDefID, messageRead, messageText, jagType, senderAccountType, senderNumBuddies, senderType, userNameStatus, senderLanguageId);
		
		// Every push raises the unread count, whatever its read flag says.
		UserInfo.Me.NumUnreadJags++;				
		
		// The "jags" key holds one JagInfo here, not an array as in "Network.el".
		MessageDispatcher.SendDictionaryMessage( "Network.ep", new object[]{ "jags", jag } );
	}
	
	private void HandleJagUpdate( string[] data )
	{
		// Index 2 is the jag's ID and index 3 its replacement text, forwarded unchanged.
		int messageId = int.Parse( data[2] );
		string message = data[3];

		MessageDispatcher.SendDictionaryMessage("Network.eu", new object[] { "id", messageId, "message", message });
	}
}
