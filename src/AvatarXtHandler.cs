/*
 * Sends avatar requests to the server and turns the server's avatar replies into shared user and
 * avatar state plus dispatcher broadcasts. Movement and rotation sends are throttled to one per
 * quarter second. A send that arrives too soon, while a level loads, or while another is already
 * waiting is held in static fields, and the component's Update flushes it later. Incoming replies
 * reach HandleMessage as string arrays, and the command name at index 0 picks the parser. Each
 * parser reads fields in a fixed order with a running index and finds or creates the UserInfo and
 * AvatarInfo before broadcasting a "Network.*" message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Sends Ext messages to manipulate avatars
/// </summary>
public class AvatarXtHandler : XtHandlerBase
{
	/// <summary>
	/// Callback shape for avatar lookups: the lookup status, the avatar found (if any) and the
	/// user's online status.
	/// </summary>
	public delegate void AvatarGetDelegate(AvatarGetStatus inStatus, AvatarInfo inAvatarInfo, OnlineStatus inOnlineStatus);

	//==============================
	// Constants/Statics
	//==============================
	private enum QueuedUpdate
	{
		None,
		PositionAndRotation,
		RotationOnly,
	}
	
	//==============================
	// Members
	//==============================
	private const float UpdateMinInterval = 0.25f;
	/// <summary>
	/// Starts at the lowest float so the very first send is never throttled: adding 0.25 to it
	/// still leaves a value at or below any Time.time.
	/// </summary>
	private static float _lastSendUpdateTime = -float.MaxValue;
	
	/// <summary>
	/// The pending send's data is static and shared by all callers, so there is only ever one
	/// pending send and a newer request overwrites it.
	/// </summary>
	private static Vector3 _queuedPos;
	private static int _queuedRotation;
	private static bool _queuedTeleport;
	private static QueuedUpdate _updateQueued;

	/// <summary>
	/// Last yaw sent by SendAvatarRotationNow only; position updates do not change it, so a
	/// repeated yaw is suppressed only against earlier rotation-only sends.
	/// </summary>
	private static int _lastRotation = int.MinValue;
	
	
	//================================
	// Unity
	//================================
	private void Awake ()
	{
		// Clears any pending send when a room join is requested, so a move queued for the previous
		// room is dropped rather than flushed after the join.
		MessageDispatcher.AddListener("Network.rj.requested", OnJoinRoomRequest);
	}
	
	/// <summary>
	/// Flushes the single pending send once the interval has passed and QueueIncomingMessages is
	/// off. Example: last send at t=10.0, a move at t=10.1 is queued, and the first frame at or
	/// after t=10.25 sends it.
	/// </summary>
	private void Update ()
	{
		if (_updateQueued != QueuedUpdate.None && !QueueIncomingMessages && _lastSendUpdateTime + UpdateMinInterval <= Time.time)
		{
			if (_updateQueued == QueuedUpdate.PositionAndRotation)
			{
				SendAvatarUpdateNow (_queuedPos, _queuedRotation, _queuedTeleport);
			}
			else if (_updateQueued == QueuedUpdate.RotationOnly)
			{
				SendAvatarRotationNow(_queuedRotation);
			}

			// Cleared here as well because SendAvatarRotationNow does nothing, and so leaves the
			// flag set, when the yaw equals the last one sent.
			_updateQueued = QueuedUpdate.None;
		}
	}

	//================================
	// Message Handler
	//================================
	private void OnJoinRoomRequest (IMessage inMsg)
	{
		_updateQueued = QueuedUpdate.None;
	}
	
	
	//================================
	// Static Functions
	//================================
	public static void RequestAvatarGet(string inUserName, bool inIsSearch)
	{
		// The search flag travels as "1" or "0"; the reply comes back through HandleGet.
		NetworkManager.MakeRequest("ag", new string[]{inUserName, (inIsSearch ? "1" : "0")});
	}

	public static void RequestAvatarList(UserInfo inUser)
	{
		NetworkManager.MakeRequest("al", new string[]{"1", inUser.GetUserName()});
	}

	/// <summary>
	/// The request level is sent as its integer enum value; HandleList uses this to fetch data for
	/// avatars that lack it.
	/// </summary>
	public static void RequestAvatarData (AvatarInfo avInfo, AvatarDataItemListRequest inRequestItemList)
	{
		NetworkManager.MakeRequest("ad", new string[]{avInfo.userName, avInfo.invId.ToString(), ((int)inRequestItemList).ToString()});
	}

	public static void RequestSwitchAvatar (int avatarInvId)
	{
		NetworkManager.MakeRequest("as", new string[]{avatarInvId.ToString()});		
	}

	public static void RequestPaint()
	{
		// Paints from the fields already set on the current avatar, so callers must change
		// CurrentAvInfo before calling.
		var avatar = UserInfo.Me.User.CurrentAvInfo;
		
		string patternItemId = "0";
				
		// Argument order is the wire format; the eyelash flag is "1" or "0" and the pattern item
		// id is always "0".
		NetworkManager.MakeRequest("ap", new string[]{avatar.colorBody1DefID,
													  avatar.colorBody2DefID,
													  avatar.colorPatternDefID,
													  avatar.colorEyeDefID,
													  avatar.patternDefID,
													  avatar.eyeDefID,
													  (avatar.hasEyelashes ? "1" : "0"),
													  patternItemId});
	}

	public static void RequestAvatarAdd(string inAvatarDefID, string inNameDefID1, string inNameDefID2, string inNameDefID3)
	{
		// The three name part ids come before the avatar definition id here, while
		// RequestAvatarFastPass puts the definition id first.
		NetworkManager.MakeRequest("ab", new string[]{inNameDefID1, inNameDefID2, inNameDefID3, inAvatarDefID});
	}

	public static void RequestAvatarRename(int inAvatarID, string inNameDefID1, string inNameDefID2, string inNameDefID3)
	{
		// The server echoes the three name parts back, and HandleRename joins them.
		NetworkManager.MakeRequest("arn", new string[]{inAvatarID.ToString(), inNameDefID1, inNameDefID2, inNameDefID3});
	}
	
	public static void RequestAvatarRecycle(int avatarInvId)
	{
		NetworkManager.MakeRequest("ak", new string[]{avatarInvId.ToString()});
	}
	
	public static void RequestAvatarFastPass(string inAvatarDefID, string inNameDefID1, string inNameDefID2, string inNameDefID3)
	{
		NetworkManager.MakeRequest("afp", new string[]{inAvatarDefID, inNameDefID1, inNameDefID2, inNameDefID3});
	}

	public static void SendAvatarUpdate(Vector3 inDestinationPos, Quaternion inRotation, bool teleport=false)
	{
		// Queues whenever anything is already pending, so a new move can never overtake an older
		// queued one. Otherwise it sends at once.
		if (_updateQueued != QueuedUpdate.None ||
		    _lastSendUpdateTime + UpdateMinInterval > Time.time ||
		    LevelManager.IsLoading) // queue up update because we're in a bad state
		{
			_queuedPos = inDestinationPos;
			// Yaw is truncated to a whole degree, e.g. 89.9 becomes 89; eulerAngles.y lies in [0,
			// 360).
			_queuedRotation = (int)inRotation.eulerAngles.y;
			
			// A queued teleport stays a teleport even if a later move overwrites its position.
			_queuedTeleport = teleport || (_updateQueued == QueuedUpdate.PositionAndRotation && _queuedTeleport);
			
			// Overrides a pending rotation-only update, since the position update carries the
			// newer yaw anyway.
			_updateQueued = QueuedUpdate.PositionAndRotation;
		}
		else
		{
			SendAvatarUpdateNow (inDestinationPos, (int)inRotation.eulerAngles.y, teleport);
		}
	}

	public static void SendAvatarRotation(Quaternion inRotation)
	{
		// Yaw is truncated to whole degrees, so small turns within one degree collapse into the
		// same value and are not resent.
		int rotation = (int)inRotation.eulerAngles.y;

		if (_updateQueued != QueuedUpdate.None ||
			_lastSendUpdateTime + UpdateMinInterval > Time.time ||
			LevelManager.IsLoading) // queue up update because we're in a bad state
		{
			// Don't spam send for continual rotation same rotation value updates
			if (_queuedRotation != rotation && _lastRotation != rotation)
			{
				_queuedRotation = (int)inRotation.eulerAngles.y;

				// A pending position update keeps its kind and just takes the new yaw; only when
				// nothing is pending does this become a rotation-only send.
				if (_updateQueued == QueuedUpdate.None)
				{
					_updateQueued = QueuedUpdate.RotationOnly;
				}
			}
		}
		else
		{
			// May still send nothing, because SendAvatarRotationNow skips a yaw equal to the last
			// rotation-only send.
			SendAvatarRotationNow (rotation);
		}
	}

	public static void SendAvatarUpdateNow (Vector3 inDestinationPos, int inRotation, bool teleport = false)
	{
		// Coordinates use invariant culture with at most two decimals, e.g. 12.3456 becomes
		// "12.35" and 3.0 becomes "3", so the decimal point never turns into a comma on other
		// locales.
		NetworkManager.MakeRequest("au", new string[]{"1", inDestinationPos.x.ToString("0.##", CultureInfo.InvariantCulture), inDestinationPos.y.ToString("0.##", CultureInfo.InvariantCulture), inDestinationPos.z.ToString("0.##", CultureInfo.InvariantCulture), inRotation.ToString (), (teleport ? "1" : "0")});
		// Sending now supersedes anything pending and restarts the 0.25 s throttle window.
		_updateQueued = QueuedUpdate.None;
		_lastSendUpdateTime = Time.time;
	}

	public static void SendAvatarRotationNow(int inRotation)
	{
		// An unchanged yaw sends nothing and leaves both the timestamp and the pending flag
		// untouched.
		if (inRotation != _lastRotation)
		{
			NetworkManager.MakeRequest("aur", new string[]{ inRotation.ToString() });
			_updateQueued = QueuedUpdate.None;
			_lastSendUpdateTime = Time.time;
			_lastRotation = inRotation;
		}
	}

	public override void HandleMessage (string[] inData)
	{
		// Index 0 is the command name. The parsers below start reading at index 2, and none of
		// them reads index 1. Unknown commands fall through silently.
		switch (inData [0])
		{
			case "au":
				HandleUpdate (inData);
				break;
			case "aur":
				HandleUpdateRotation(inData);
				break;
			case "ad":
				HandleData (inData);
				break;
			case "ac":
				HandleCreate (inData);
				break;
			case "ap":
				HandlePaint (inData);
				break;
			case "ag":
				HandleGet (inData);
				break;
			case "ar":
				HandleRemove(inData);
				break;
			case "al":
				HandleList (inData);
				break;
			case "ab":
				HandleBuy (inData);
				break;
			case "arn":
				HandleRename (inData);
				break;
			case "as":
				HandleSwitch (inData);
				break;
			case "ak":
				HandleKill (inData);
				break;
			case "am":
				HandleCreateData (inData);
				break;
			case "afp":
				HandleFastPass (inData);
				break;
			case "apb":
			case "apc":
				HandleTakePhoto (inData);
				break;
		}
	}
	
	
	//================================
	// Response Handlers
	//================================
	private void HandleUpdate (string[] inData)
	{
		int sfsUserId, numNodes, i;
		// One list is reused for every avatar in the batch; ToArray below gives each SetPath call
		// its own copy.
		List<Vector3> path = new List<Vector3>();
		bool isTP;
		
		int fieldPos = 2;

		// Vector3 is a struct, so each Add stores a copy and reusing nodeVec across nodes is
		// harmless.
		Vector3 nodeVec = new Vector3();

		//The expected format of our data is:
		//
		// 'au'
		// NumUpdatedAvatars
		//
		// Foreach avatar
		// 	 sfsUserId
		// 	 NumNodes
		// 	 
		// 	 Foreach node
		// 		X
		// 		Y
		// 		Z
		// 		
		// 	 isTP
		
		int numUpdatedAvatars = int.Parse (inData[fieldPos++]);
		
		// An empty batch only logs; the loop below then runs zero times.
		if (numUpdatedAvatars <= 0)
			Dbg.LogWarning("Got empty 'au' from server!");
		
		// Example: fields "au", _, "1", "7", "2", then six coordinates, then one skipped field,
		// then "0" describe user 7 walking a two-node path.
		for (int updatedAvIdx=0; updatedAvIdx < numUpdatedAvatars; updatedAvIdx++)
		{
			//Wacky format because of the loop
			sfsUserId = int.Parse(inData[fieldPos++]);
			numNodes = int.Parse(inData[fieldPos++]);
			
			path.Clear();
			
			for (i=0; i < numNodes; i++)
			{
				nodeVec.x = float.Parse(inData[fieldPos++], CultureInfo.InvariantCulture);
				nodeVec.y = float.Parse (inData[fieldPos++], CultureInfo.InvariantCulture);
				nodeVec.z = float.Parse (inData[fieldPos++], CultureInfo.InvariantCulture);
				
				path.Add(nodeVec);
			}

			// One field between the nodes and the teleport flag is skipped; it is not listed in
			// the format above.
			fieldPos++;
			
			isTP = (inData[fieldPos++] != "0");

			// The local user's entry is fully parsed before being skipped, so fieldPos stays
			// aligned for the next avatar in the batch.
			if (UserInfo.Me.User != null && sfsUserId == UserInfo.Me.User.sfsUserId)
				continue;
			
			if (path.Count == 0)
				Dbg.LogWarning("Got 'au' with no nodes for user: " + UserInfo.GetBySfsUserId(sfsUserId).GetUserName(false));

			else if (isTP == true)
			{
				Dbg.LogWarning("is TP");
				// A teleport uses only the final node of the path.
				AvatarManager.Teleport(sfsUserId, path[path.Count - 1]);
			}
			
			else
				AvatarManager.SetPath(sfsUserId, path.ToArray());
		}
	}

	private void HandleUpdateRotation(string[] inData)
	{
		int fieldPos = 2;

		Dbg.Log ("Handle aur");
		// Same batched layout as 'au' but with just a user id and an integer yaw per avatar.
		int numUpdatedAvatars = int.Parse (inData[fieldPos++]);
		
		Dbg.Log (" - numUpdatedAvatars=" + numUpdatedAvatars);

		if (numUpdatedAvatars <= 0)
			Dbg.LogWarning("Got empty 'au' from server!");
		
		for (int updatedAvIdx=0; updatedAvIdx < numUpdatedAvatars; updatedAvIdx++)
		{
			//Wacky format because of the loop
			int sfsUserId = int.Parse(inData[fieldPos++]);
			int rotation = int.Parse(inData[fieldPos++]);

			Dbg.Log (" - sfsUserId=" + sfsUserId + ", rotation=" + rotation);
			AvatarManager.SetAvatarRotation(sfsUserId, rotation);
		}
	}

	private void HandleData (string[] inData)
	{
		// Fields are read strictly in order; any change in the server's field order misaligns
		// every later read.
		int fieldPos = 2;
		
		string userName = inData[fieldPos++];
		int nameBarData = int.Parse (inData[fieldPos++]);
		EnvironmentType enviroType = (EnvironmentType)(int.Parse(inData[fieldPos++]));
		UserNameStatus userNameStatus = (UserNameStatus) int.Parse(inData[fieldPos++]);
		int avatarInvId = int.Parse (inData[fieldPos++]);
		string defID = inData[fieldPos++];
		string color1DefID = inData[fieldPos++];
		string color2DefID = inData[fieldPos++];
		string color3DefID = inData[fieldPos++];
		string displayName = inData[fieldPos++];
		string eyeballDefID = inData[fieldPos++];
		string eyelashDefID = inData[fieldPos++];
		Boolean eyelashStatus = (inData[fieldPos++] == "1");
		string localizedName = inData[fieldPos++];
		// One trailing field is skipped unread.
		fieldPos++;
		
		//Check if this data is for us
		bool isMe = false;
		if(userName == UserInfo.Me.UserName)
			isMe = true;
		
		// Finds or creates the user and the avatar, so data can arrive before a user has been
		// seen.
		UserInfo user = UserInfo.GetByUserName (userName);
		if (user == null)
			user = UserInfo.Create (userName, userNameStatus, -1);
		user.nameBarData = nameBarData;
		user.userNameStatus = userNameStatus;
		
		AvatarInfo avInfo = user.GetAvatarByInvId (avatarInvId);
		if (avInfo == null)
			avInfo = AvatarInfo.CreateAvatar (user, avatarInvId);
		avInfo.LocalizedName = localizedName;
		avInfo.defID = defID;
		avInfo.currEnviroType = enviroType;
		avInfo.colorBody1DefID = color1DefID;
		avInfo.colorBody2DefID = color2DefID;
		avInfo.colorEyeDefID = displayName;
		avInfo.colorPatternDefID = color3DefID;
		avInfo.patternDefID = eyeballDefID;
		avInfo.eyeDefID = eyelashDefID;
		avInfo.hasEyelashes = eyelashStatus;

		if (isMe)
		{
			avInfo.invId = avatarInvId;
		}
		
		// Listeners receive the updated AvatarInfo object itself, not a copy of its fields.
		MessageDispatcher.SendMessage (DictionaryMessage.Create ("Network.ad", "avInfo", avInfo));
	}

	private void HandleCreate (string[] inData)
	{
		int fieldPos = 2;
		
		int sfsUserId = int.Parse (inData [fieldPos++]);
		Vector3 pos = new Vector3 (float.Parse (inData [fieldPos++], CultureInfo.InvariantCulture), float.Parse (inData [fieldPos++], CultureInfo.InvariantCulture), float.Parse (inData [fieldPos++], CultureInfo.InvariantCulture));
		// Yaw arrives as an integer and is rebuilt as a rotation about the vertical axis only.
		Quaternion rot = Quaternion.Euler (0, int.Parse (inData [fieldPos++]), 0);
		string actionDefId = inData [fieldPos++];
		string userName = inData [fieldPos++];
		int avId = int.Parse (inData [fieldPos++]);
		string name = inData [fieldPos++];
		string defID = inData [fieldPos++];
		string color1ID = inData [fieldPos++];
		string color2ID = inData [fieldPos++];
		string patternColorID = inData[fieldPos++];
		string eyeColorID = inData[fieldPos++];
		string patternID = inData[fieldPos++];
		string eyeID = inData[fieldPos++];
		bool hasEyelashes = (inData[fieldPos++] == "1");
		// One field after the eyelash flag is skipped unread.
		fieldPos++;
		UserNameStatus nameStatus = (UserNameStatus) int.Parse(inData[fieldPos++]);
		// Parsed as a signed int and cast, so a negative value keeps its bit pattern. Each set bit
		// below means its extra fields follow in this order.
		uint mask = (uint) int.Parse (inData [fieldPos++]);

		// Defaults used when the mask omits a block: non-member, level 0, not a guide, and no
		// emotes or event.
		AccountType accountType = AccountType.NonMember;
		int profileBarVisitorLevel = 0;
		bool avIsGuide = false;
		string persistentEmote = null;
		string activeEmote = null;
		int persistentEmoteLevel = 0;
		string hostPvpEventID = null;
		
		int maskBit = 0;
		
		// Each test checks bit maskBit and then advances it, so blocks must stay in bit order. For
		// example, mask 0b100001 reads an account type and then a persistent emote with its level.
		if (((long)mask & 1 << maskBit++) != 0)
		{
			accountType = (AccountType) int.Parse(inData[fieldPos++]);
		}

		if (((long)mask & 1 << maskBit++) != 0)
		{
			profileBarVisitorLevel = int.Parse(inData[fieldPos++]);
		}
		
		if (((long)mask & 1 << maskBit++) != 0)
		{
			// Bit 2 marks a block of four fields that are skipped unread.
			fieldPos += 4;
		}
		
		if (((long)mask & 1 << maskBit++) != 0)
		{
			fieldPos++;
		}
		
		if (((long)mask & 1 << maskBit++) != 0)
		{
			// bool.Parse accepts only "True" or "False" in any case; any other text throws.
			avIsGuide = bool.Parse(inData[fieldPos++]);
		}
		
		if (((long)mask & 1 << maskBit++) != 0)
		{
			persistentEmote = inData[fieldPos++];
			// TryParse leaves the level at 0 when the field is not a number.
			int.TryParse(inData[fieldPos++], out persistentEmoteLevel);
		}
		
		if (((long)mask & 1 << maskBit++) != 0)
		{
			activeEmote = inData[fieldPos++];
		}
		
		if (((long)mask & 1 << maskBit++) != 0)
		{
			fieldPos++;
		}
		
		if (((long)mask & 1 << maskBit++) != 0)
		{
			fieldPos++;
		}
		
		if (((long)mask & 1 << maskBit++) != 0)
		{
			fieldPos++;
		}
		
		if (((long)mask & 1 << maskBit++) != 0)
		{
			hostPvpEventID = inData[fieldPos++];
		}
		
		
		UserInfo user = UserInfo.GetByUserName (userName);
		if (user == null)
			user = UserInfo.Create (userName, nameStatus, -1);

		// Records the server-side user id; HandleUpdate and HandleSwitch later match users by this
		// id.
		user.sfsUserId = sfsUserId;
		
		AvatarInfo avInfo = user.GetAvatarByInvId (avId);
		if (avInfo == null)
		{
			if (NetworkManager.instance.debugVerbose)
				Dbg.Log (" - Create new AvatarInfo");
			avInfo = AvatarInfo.CreateAvatar (user, avId);
		}

		avInfo.LocalizedName = name;
		avInfo.defID = defID;

		avInfo.colorBody1DefID = color1ID;
		avInfo.colorBody2DefID = color2ID;

		avInfo.colorPatternDefID = patternColorID;
		avInfo.colorEyeDefID = eyeColorID;
		avInfo.patternDefID = patternID;
		avInfo.eyeDefID = eyeID;
		
		avInfo.hasEyelashes = hasEyelashes;
		
		// Definition lookups run only when the mask supplied an id; otherwise the field is cleared
		// to null.
		avInfo.persistentEmote = (persistentEmote != null) ? AvatarEmoteDef.GetDefWithDefID(persistentEmote) : null;
		avInfo.persistentEmoteData = persistentEmoteLevel;
		
		avInfo.activeEmote = (activeEmote != null) ? AvatarEmoteDef.GetDefWithDefID(activeEmote) : null;
		
		avInfo.hostPvpDef = (hostPvpEventID != null) ? MiniGameDef.GetDefWithDefID(hostPvpEventID) : null;
		
		// A newly announced avatar always starts in the Land environment.
		avInfo.currEnviroType = EnvironmentType.Land;
		
		user.accountType = accountType;
		user.isGuide = avIsGuide;
		user.nameBarData = profileBarVisitorLevel;
		user.userNameStatus = nameStatus;
		// The created avatar becomes the user's current one.
		user.CurrentAvInfo = avInfo;
		
		// Position, rotation and action id are passed along for listeners to place the avatar;
		// they are not stored on AvatarInfo.
		MessageDispatcher.SendDictionaryMessage ("Network.ac",
			"avInfo", avInfo,
			"pos", pos,
			"rot", rot,
			"actionDefId", actionDefId);
	}

	private void HandlePaint (string[] inData)
	{
		// Anything other than "0" counts as success.
		bool success = inData [2] != "0";
		MessageDispatcher.SendMessage ("Network.ap", success);
	}

	private void HandleGet (string[] inData)
	{
		int fieldPos = 2;
		
		AvatarInfo avatarInfo = null;
		
		string userName = inData [fieldPos++];
		AvatarGetStatus status = (AvatarGetStatus)(int.Parse (inData [fieldPos++]));
		// On NotFound no further fields are read, and the broadcast below carries a null avatar.
		if (status != AvatarGetStatus.NotFound)
		{
			AccountType accountType = (AccountType)(int.Parse (inData [fieldPos++]));
			bool isGuide = int.Parse (inData [fieldPos++]) == 1;
			UserNameStatus nameStatus = (UserNameStatus) (int.Parse (inData [fieldPos++]));
			int avId = int.Parse (inData [fieldPos++]);
			string localizedName = inData [fieldPos++];
			string defId = inData [fieldPos++];
			string color1ID = inData [fieldPos++];
			string color2ID = inData [fieldPos++];
			string patternColorID = inData[fieldPos++];
			string eyeColorID = inData[fieldPos++];
			string patternID = inData[fieldPos++];
			string eyeID = inData[fieldPos++];
			bool eyelash = inData[fieldPos++] == "1";
			
			UserInfo userInfo = UserInfo.GetByUserName (userName);
			if (userInfo == null)
			{
				userInfo = UserInfo.Create (userName, nameStatus, -1);
			}
			else
			{
				userInfo.userNameStatus = nameStatus;
			}
			
			userInfo.accountType = accountType;
			userInfo.isGuide = isGuide;

			avatarInfo = userInfo.GetAvatarByInvId (avId);
			if (avatarInfo == null)
				avatarInfo = AvatarInfo.CreateAvatar (userInfo, avId);
			userInfo.CurrentAvInfo = avatarInfo;

			avatarInfo.defID = defId;
			avatarInfo.LocalizedName = localizedName;
			avatarInfo.colorBody1DefID = color1ID;
			avatarInfo.colorBody2DefID = color2ID;
			avatarInfo.colorPatternDefID = patternColorID;
			avatarInfo.colorEyeDefID = eyeColorID;
			avatarInfo.patternDefID = patternID;
			avatarInfo.eyeDefID = eyeID;
			avatarInfo.hasEyelashes = eyelash;
			
			// Each accessory takes five fields: the definition id and then four color ids.
			int numAccessories = int.Parse (inData [fieldPos++]);
			
			List<AvatarAccessoryInfo> avAccessories = new List<AvatarAccessoryInfo>();
			
			for (int i=0; i < numAccessories; i++)
			{
				string accDefID = inData[fieldPos++];
				string acc1ColDefID = inData[fieldPos++];
				string acc2ColDefID = inData[fieldPos++];
				string acc3ColDefID = inData[fieldPos++];
				string acc4ColDefID = inData[fieldPos++];

				// An unknown definition id still consumes its five fields but adds no entry.
				AvatarAccessoryDef accDef = AvatarAccessoryDef.GetDefWithDefID(accDefID);
				
				if (accDef != null)
				{
					if (NetworkManager.instance.debugVerbose)
						Dbg.Log(" - Accessory: " + accDef.defName);
					
					AvatarAccessoryInfo accInfo = new AvatarAccessoryInfo();
					accInfo.def = accDef;
					// Ids are numbered by position in the reply, counting skipped entries: if the
					// first of three is unknown, the others get 2 and 3.
					accInfo.invId = i+1;
					accInfo.color1DefID = acc1ColDefID;
					accInfo.color2DefID = acc2ColDefID;
					accInfo.color3DefID = acc3ColDefID;
					accInfo.color4DefID = acc4ColDefID;
					accInfo.SetEquipped(avatarInfo.invId, EnvironmentType.Land, true);
					avAccessories.Add(accInfo);
				}
			}
			
			// Replaces the user's whole accessory list instead of merging into it.
			userInfo.avatarAccessories = avAccessories;
		}
		
		MessageDispatcher.SendMessage (DictionaryMessage.Create ("Network.ag", "avInfo", avatarInfo));
	}
	
	private void HandleRemove (string[] inData)
	{
		int removeSfsUserID = int.Parse (inData [2]);

		Dbg.Log("HandleRemove: " + removeSfsUserID );
		
		MessageDispatcher.SendMessage ("Network.ar", removeSfsUserID);
	}

	private void HandleList (string[] inData)
	{
		int fieldPos = 2;
		
		string userName = inData [fieldPos++];
		
		UserInfo user = UserInfo.GetByUserName (userName);
		if (user == null)
		{
			Dbg.LogError ("Received an avatarList for userName=" + userName + " but we have no UserInfo for them!");
			// Returns without broadcasting, so listeners waiting for "Network.al" get no reply in
			// this case.
			return;
		}
		
		int numAvatars = int.Parse (inData [fieldPos++]);
		
		// Each avatar takes two fields: inventory id and name.
		for (int i=0; i < numAvatars; i++)
		{
			int avatarInvId = int.Parse (inData [fieldPos++]);
			AvatarInfo avatarInfo = user.GetAvatarByInvId (avatarInvId);
			if (avatarInfo == null)
				avatarInfo = AvatarInfo.CreateAvatar (user, avatarInvId);
			avatarInfo.LocalizedName = inData [fieldPos++];

			if (userName == UserInfo.Me.UserName)
				{
					// Only the local user's avatars without data trigger a follow-up request: the
					// current avatar asks for inventory appearance, and the others ask for minimal
					// data.
					if (avatarInfo.HasData == false)
					{
						RequestAvatarData (avatarInfo, avatarInfo.invId == UserInfo.Me.AvatarInvId ? AvatarDataItemListRequest.InventoryAppearance : AvatarDataItemListRequest.MinimalData);
					}
				}
		}
		
		MessageDispatcher.SendMessage (DictionaryMessage.Create ("Network.al", "userInfo", user));
	}

	private void HandleSwitch (string[] inData)
	{
		Dbg.Log("Handle Avatar Switch: " + String.Join("%", inData));
		int fieldPos = 2;
		
		// Only "1" means success; any other value takes the error branch.
		bool success = inData [fieldPos++] == "1" ? true : false;
		
		if (success)
		{
			Dbg.Log(" - success");
			int sfsUserId = int.Parse (inData [fieldPos++]);
			int avId = int.Parse (inData [fieldPos++]);

			UserInfo userInfo = UserInfo.GetBySfsUserId(sfsUserId);
			AvatarInfo avatarInfo = userInfo.GetAvatarByInvId(avId);
			if (avatarInfo == null)
				avatarInfo = AvatarInfo.CreateAvatar (userInfo, avId);
			
			bool isMe = sfsUserId == UserInfo.Me.User.sfsUserId;
			
			// For the local user the appearance fields in the reply are not read.
			if (isMe)
			{
				// We have already updated our own avatar info
			}
			else
			{
				// For other users the switched-to avatar becomes current, and its look is read in
				// fixed order.
				userInfo.CurrentAvInfo = avatarInfo;
				avatarInfo.defID = inData [fieldPos++];
				avatarInfo.colorBody1DefID = inData [fieldPos++];
				avatarInfo.colorBody2DefID = inData [fieldPos++];
				avatarInfo.colorPatternDefID = inData [fieldPos++];
				avatarInfo.colorEyeDefID = inData [fieldPos++];
				avatarInfo.patternDefID = inData [fieldPos++];
				avatarInfo.eyeDefID = inData [fieldPos++];
				avatarInfo.hasEyelashes = inData [fieldPos++] == "1";
				avatarInfo.LocalizedName = inData [fieldPos++];
			}
			
			Dbg.Log("Broadcast event");
			MessageDispatcher.SendDictionaryMessage ("Network.as",
				"success", true,
				"avInfo", avatarInfo);
		}
		
		else
		{
			Dbg.LogError("Avatar Switch error");
			MessageDispatcher.SendDictionaryMessage ("Network.as",
				"success", false);
		}
	}

	/**
	 * Handle buy avatar response from server
	 */
	private void HandleBuy (string[] inData)
	{
		Boolean success = inData [2] == "1";
		
		if (success)
		{
			int avatarInvId = Int32.Parse (inData [3]);
			string avatarDefID = inData [4]; 
			string newName = inData [5];
			// The new avatar is built from its definition's default look rather than from
			// appearance fields in the reply.
			AvatarInfo newAvInfo = AvatarInfo.CreateAvatar (UserInfo.Me.User, avatarInvId);
			newAvInfo.LocalizedName = newName;
			newAvInfo.DefaultLook (AvatarDef.GetDefWithDefID(avatarDefID));
			
			// Broadcasts under "Network.aa", not under the "ab" command name.
			MessageDispatcher.SendDictionaryMessage ("Network.aa", "success", true, "avInfo", newAvInfo);
		}
		else
		{
			MessageDispatcher.SendDictionaryMessage ("Network.aa", "success", false);
		}
	} // handleBuy

	private void HandleRename (string[] inData)
	{
		Boolean success = inData [2] == "1";
		
		if (success)
		{
			int avatarInvId = Int32.Parse (inData [3]);
			AvatarInfo avInfo = UserInfo.Me.User.GetAvatarByInvId (avatarInvId);
			// The three name parts are stored joined with "|", e.g. "a", "b", "c" becomes "a|b|c".
			avInfo.LocalizedName = inData [4] + "|" + inData [5] + "|" + inData [6];
			MessageDispatcher.SendDictionaryMessage ("Network.arn", "success", true, "avInfo", avInfo);
		}
		else
		{
			MessageDispatcher.SendDictionaryMessage ("Network.arn", "success", false);
		}
	} // handleRename

	private void HandleKill (string[] inData)
	{
		if (inData [2].Equals ("1"))
		{
			// The new gem balance is broadcast before the avatar is removed.
			int gemCount = int.Parse (inData [3]);
			MessageDispatcher.SendMessage (
				DictionaryMessage.Create ("Network.cu",
					"currencyBalance", gemCount,
					"currencyType", CurrencyType.Gems
				)
			);

			int avatarInvId = int.Parse (inData [4]);
			// Looked up before RemoveAvatar, so listeners still receive the removed avatar's info.
			AvatarInfo avInfo = AvatarInfo.GetByUserNameAndId (UserInfo.Me.UserName, avatarInvId);
			UserInfo.Me.User.RemoveAvatar(avatarInvId);
			MessageDispatcher.SendDictionaryMessage ("Network.ak", "success", true, "avInfo", avInfo);
		}
		else
		{
			Dbg.Log("HandleKill=failure");
			MessageDispatcher.SendDictionaryMessage ("Network.ak", "success", false);
		}
	}


	private void HandleCreateData (string[] inData)
	{
		// Deprecated
	}

		private void HandleFastPass (string[] inData)
		{
			// Only a success flag is broadcast; no avatar data is read from the reply.
			bool success = inData [2] == "1";

			MessageDispatcher.SendDictionaryMessage ("Network.afp",
				"success", success);
		}

		private void HandleTakePhoto (string[] inData)
		{
		}
	}
