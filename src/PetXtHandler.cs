/// <summary>
/// Buys, recycles and switches pets over NetworkManager and turns the replies into
/// MessageDispatcher messages. Each request builds a string body under a short command code.
/// HandleMessage routes replies by the code at index 0, and each handler reads its success flag at
/// index 2. Purchase and recycle replies also carry the new currency balance, which is rebroadcast
/// as "Network.cu" after the pet result. Switch replies update the local UserInfo, PetInfo and
/// AvatarInfo of the user concerned before notifying listeners.
/// </summary>
public class PetXtHandler: XtHandlerBase
{
	// Requests
	////////////////////////////
	public static void BuyPet(string inPetDefID, string inNameDefID1, string inNameDefID2, string inColorBody1Index, string inColorBody2Index, string inColorEyeIndex, string inEyeID)
	{
		// All arguments are already strings, so ToString leaves them unchanged. Body order: pet
		// def, both name defs, both body colours, eye colour, then eye ID.
		string[] bodyData = new string[]{ inPetDefID, inNameDefID1, inNameDefID2, inColorBody1Index.ToString(), inColorBody2Index.ToString(), inColorEyeIndex.ToString(), inEyeID };
		
		NetworkManager.MakeRequest( "pb", bodyData, true, false, true );
	}
	
	public static void RecyclePet(int inPetInvId)
	{
		string[] bodyData = new string[]{ inPetInvId.ToString() };
		
		NetworkManager.MakeRequest( "pr", bodyData, true, false, true );
	}
	
	public static void SwitchPet(int inPetInvId)
	{
		string[] bodyData = new string[]{ inPetInvId.ToString() };

		NetworkManager.MakeRequest( "ps", bodyData, true, false, true );
	}
	
	// Handlers
	////////////////////////////
	public override void HandleMessage( string[] inData )
	{
		switch (inData[0])
		{
			// Buy
			case "pb":
				HandlePetBuy(inData);
				break;
			
			// recycle
			case "pr":
				HandlePetRecycle(inData);
				break;
				
			// switch
			case "ps":
				HandlePetSwitch(inData);
				break;
			
			// list
			case "pl":
				HandlePetList(inData);
				break;
				
			default:
				break;
		}
	}

	private void HandlePetBuy( string[] inData )
	{
		bool success = (inData[2] == "1");
		
		// On failure only the flag is sent, so listeners must not expect "invId" or "defID".
		if (success)
		{
			int petInvId = int.Parse( inData[3] );
			int defID = int.Parse( inData[4] );
			int newBalance = int.Parse( inData[5] );
			CurrencyType currencyType = (CurrencyType)int.Parse(inData[6]);
			
			MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.pb", new object[] { "success", success, "invId", petInvId, "defID", defID } ) );
			// The balance is announced after the purchase result, in the currency type the reply
			// names at index 6.
			MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.cu", new object[] { "currencyBalance", newBalance, "currencyType", currencyType } ) );

		}
		else
		{
			MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.pb", new object[] { "success", success } ) );
		}
	}
	
	private void HandlePetRecycle( string[] inData )
	{
		bool success = (inData[2] == "1");

		// Recycle always reports the new balance as gems, and reads it from index 3 only on
		// success.
		MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.pr", new object[] { "success", success } ) );
		
		if (success)
		{
			int newBalance = int.Parse( inData[3] );
			MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.cu", new object[] { "currencyBalance", newBalance, "currencyType", CurrencyType.Gems } ) );
		}
	}

	private void HandlePetSwitch( string[] inData )
	{
		int n = 2;
		bool success = (inData[n++] == "1");
				
		if (success)
		{
			int sfsUserId = int.Parse(inData[n++]);
			int petInvId = int.Parse(inData[n++]);

			// An unknown user ends the handler with no message dispatched at all, not even a
			// failure.
			UserInfo userInfo = UserInfo.GetBySfsUserId(sfsUserId);

			if (userInfo == null)
			{
				return;
			}

			// Reference comparison against the local user. For that user only the IDs are
			// dispatched and the remaining fields are never read, so listeners get "sfsUserId" and
			// "invId" here but "petInfo" for other users.
			if ((object)userInfo == (object)UserInfo.Me.User)
			{
				MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.ps", new object[] { "success", true, "sfsUserId", sfsUserId, "invId", petInvId } ) );
				return;
			}

			string name = inData[n++];
			string nameDefId1 = inData[n++];
			string nameDefId2 = inData[n++];
			string bodyColor1DefItemId = inData[n++];
			string bodyColor2DefItemId = inData[n++];
			string eyeColorDefItemId = inData[n++];
			
			// The pet is attached to the avatar with inventory ID 1; without one, the handler
			// returns silently.
			AvatarInfo avatarInfo = userInfo.GetAvatarByInvId(1);

			if (avatarInfo == null)
			{
				return;
			}

			PetInfo petInfo = userInfo.GetPetWithInvId(petInvId);

			// A pet the user already has is reused, so the name and colour fields apply only to a
			// pet not yet known locally.
			if (petInfo == null)
			{
				petInfo = new PetInfo(petInvId, name, nameDefId1, nameDefId2, bodyColor1DefItemId, bodyColor2DefItemId, eyeColorDefItemId);
			}

			userInfo.AddPet(petInfo);
			avatarInfo.SetCurrentPetWithID(petInvId);

			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.ps", 	new object[] { "success", true, "petInfo", petInfo }));
		}
		else
		{
			MessageDispatcher.SendMessage( DictionaryMessage.Create( "Network.ps", 	new object[] { "success", false }));
		}
	}
	
	private void HandlePetList( string[] inData )
	{
	
	}
}
