// Stands in for the game's game server: TCP on 127.0.0.1, one UTF-8 text message per line, in the
// protocol that the client's RealServerManager speaks (its header comment gives it). It sends the
// connection's hash key, takes the login (the game zone with the user name and the game auth token
// that the web login handed out, or the account zone with empty ones), then answers the extension
// requests from the request's own values and the state in memory, in the field layout that the
// client's handlers (the *XtHandler classes) read. Players in the same room see each other appear,
// move, talk and leave. A user's den is a room of its own, furnished with the user's den items; the
// gifts waiting for a user come with the login and are taken or declined for their gems.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

public class GameServer
{
	public const string GAME_ZONE = "fensanorLogin";
	public const string ACCOUNT_ZONE = "fensanorAccountZone";

	// The client's LoginStatus values that the login reply uses.
	private const int LOGIN_SUCCESS = 0;
	private const int LOGIN_USER_NAME_INVALID = 3;
	private const int LOGIN_SUSPENDED = 6;
	private const int LOGIN_ACCOUNT_DISABLED = 7;
	private const int LOGIN_TOKEN_EXPIRED = 11;

	// The most avatars a user may own, as the login params tell the client.
	private const int MAX_AVATARS = 10;

	// The client's RegisterAccountStatus values.
	private const int REGISTER_SUCCESS = 0;
	private const int REGISTER_EMAIL_INVALID = -2;
	private const int REGISTER_PASSWORD_INVALID = -4;
	private const int REGISTER_USER_NAME_INVALID = -5;
	private const int REGISTER_SERVER_ERROR = -6;

	// The client's InventoryType values that gifts carry.
	private const int GIFT_AVATAR_ITEM = 1;
	private const int GIFT_DEN_ITEM = 2;
	private const int GIFT_CURRENCY = 4;

	// The user var that marks the tutorial done, and the bundle pack of its chest's gems.
	private const string TUTORIAL_DONE_VAR = "19813";
	private const string TUTORIAL_CHEST_PACK = "17717";

	/// <summary>
	/// One client connection: its hash key, zone, logged-in user, room, and where its avatar stands.
	/// </summary>
	public class Session
	{
		public TcpClient client;
		public StreamWriter writer;
		public string hashKey;
		public string zone;
		public User user;
		public int sfsUserId;
		public Room room;
		public string x = "0";
		public string y = "0";
		public string z = "0";
		public string rotation = "0";
		public string actionDefID = "0";
		public bool ended;
		/// <summary>
		/// The mini-game joined ("mj"), the gem serial last issued (-1: none) and the race ridden.
		/// </summary>
		public string miniGameID;
		public int gemSerial = -1;
		public Race race;
	}

	/// <summary>
	/// A room of a level, named as the client names it ("World#1", "Tutorial|ffmName"); it lasts
	/// while someone is in it.
	/// </summary>
	public class Room
	{
		public string name;
		public string levelName;
		public string levelDefID;
		public int id;
		public bool isPrivate;
		public int shard;
		public readonly List<Session> members = new List<Session>();
	}

	private readonly Accounts _accounts;
	private readonly TcpListener _listener;
	private readonly Dictionary<string, Room> _rooms = new Dictionary<string, Room>(StringComparer.OrdinalIgnoreCase);
	private int _nextSfsUserId = 1;
	private int _nextRoomId = 1;
	private int _gemSerial = 1;

	public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

	public GameServer(Accounts inAccounts, int inPort)
	{
		_accounts = inAccounts;
		_listener = new TcpListener(IPAddress.Loopback, inPort);
	}

	#region Connections

	public void Start()
	{
		_listener.Start();
		Thread thread = new Thread(AcceptClients);
		thread.IsBackground = true;
		thread.Start();
	}

	public void Stop()
	{
		_listener.Stop();
	}

	private void AcceptClients()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = _listener.AcceptTcpClient();
			}
			catch (Exception)
			{
				return;
			}
			Session session = new Session();
			session.client = client;
			Thread thread = new Thread(() => Run(session));
			thread.IsBackground = true;
			thread.Start();
		}
	}

	/// <summary>
	/// Runs on the connection's own thread: sends the hash key, then handles each line until the
	/// connection ends.
	/// </summary>
	private void Run(Session inSession)
	{
		try
		{
			NetworkStream stream = inSession.client.GetStream();
			StreamReader reader = new StreamReader(stream, Encoding.UTF8);
			lock (_accounts.sync)
			{
				inSession.writer = new StreamWriter(stream, new UTF8Encoding(false));
				inSession.writer.NewLine = "\n";
				inSession.writer.AutoFlush = true;
				inSession.hashKey = Accounts.NewToken().Substring(0, 16);
				Write(inSession, "%sys%key%" + inSession.hashKey + "%");
			}
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				lock (_accounts.sync)
				{
					if (inSession.ended)
					{
						break;
					}
					try
					{
						Receive(inSession, line);
					}
					catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
					{
						// A request with missing or malformed fields gets no answer.
						Log("bad message " + line + ": " + e.Message);
					}
				}
			}
		}
		catch (Exception e)
		{
			if (!(e is IOException || e is ObjectDisposedException))
			{
				Log("connection error: " + e);
			}
		}
		lock (_accounts.sync)
		{
			End(inSession);
		}
	}

	/// <summary>
	/// Ends the connection once: the user leaves its room and goes offline.
	/// </summary>
	private void End(Session inSession)
	{
		if (inSession.ended)
		{
			return;
		}
		inSession.ended = true;
		LeaveRoom(inSession);
		LeaveMiniGame(inSession);
		if (inSession.user != null && inSession.user.session == inSession)
		{
			inSession.user.session = null;
			Log(inSession.user.name + " logged out");
		}
		inSession.client.Close();
	}

	private void Write(Session inSession, string inLine)
	{
		if (inSession.ended)
		{
			return;
		}
		try
		{
			inSession.writer.WriteLine(inLine);
		}
		catch (Exception)
		{
			End(inSession);
		}
	}

	/// <summary>
	/// Sends an extension message, "%xt%cmd%roomId%field%...%", with the id of the receiver's room
	/// (-1 outside a room).
	/// </summary>
	private void Send(Session inSession, string inCmd, params string[] inFields)
	{
		StringBuilder sb = new StringBuilder("%xt%");
		sb.Append(inCmd).Append('%').Append(inSession.room != null ? inSession.room.id : -1).Append('%');
		foreach (string field in inFields)
		{
			sb.Append(field).Append('%');
		}
		Write(inSession, sb.ToString());
	}

	/// <summary>
	/// Sends to everyone in the sender's room, the sender included unless inOthersOnly.
	/// </summary>
	private void SendToRoom(Session inSender, bool inOthersOnly, string inCmd, params string[] inFields)
	{
		if (inSender.room == null)
		{
			if (!inOthersOnly)
			{
				Send(inSender, inCmd, inFields);
			}
			return;
		}
		foreach (Session member in inSender.room.members.ToArray())
		{
			if (!inOthersOnly || member != inSender)
			{
				Send(member, inCmd, inFields);
			}
		}
	}

	/// <summary>
	/// "a%b%%c%" gives a, b, an empty field and c: one closing '%' ends the message.
	/// </summary>
	private static string[] SplitFields(string inText)
	{
		if (inText.EndsWith("%"))
		{
			inText = inText.Substring(0, inText.Length - 1);
		}
		return inText.Split('%');
	}

	private static void Log(string inText)
	{
		Console.Error.WriteLine("[game] " + inText);
	}

	#endregion

	#region Messages

	private void Receive(Session inSession, string inLine)
	{
		if (inLine.StartsWith("%sys%login%"))
		{
			string[] fields = SplitFields(inLine.Substring(11));
			Login(inSession, fields[0], fields.Length > 1 ? fields[1] : string.Empty, fields.Length > 2 ? fields[2] : string.Empty);
		}
		else if (inLine.StartsWith("%xt%"))
		{
			// ext, cmd, roomId, then the parameters.
			string[] fields = SplitFields(inLine.Substring(4));
			if (fields.Length >= 3)
			{
				string[] parameters = new string[fields.Length - 3];
				Array.Copy(fields, 3, parameters, 0, parameters.Length);
				Request(inSession, fields[1], parameters);
			}
		}
		// "%sys%ka%" (keep-alive) needs no answer; raw "%pub%" messages have no reader in the
		// client, so nothing is passed on.
	}

	/// <summary>
	/// The game zone takes the user name and the game auth token of the user's last web login and
	/// answers with the login params (as UserInfo.Load reads them); a connection the user had
	/// before is closed. The account zone takes empty ones, for creating an account.
	/// </summary>
	private void Login(Session inSession, string inZone, string inUserName, string inPassword)
	{
		inSession.zone = inZone;
		JsonData reply = new JsonData();
		reply["_cmd"] = "login";
		if (inZone == ACCOUNT_ZONE)
		{
			reply["status"] = LOGIN_SUCCESS;
			Write(inSession, reply.ToJson());
			return;
		}
		User user = _accounts.GetUser(inUserName);
		int status = LOGIN_SUCCESS;
		if (user == null)
		{
			status = LOGIN_USER_NAME_INVALID;
		}
		else if (user.gameToken == null || user.gameToken != inPassword)
		{
			status = LOGIN_TOKEN_EXPIRED;
		}
		else if (user.suspended)
		{
			status = LOGIN_SUSPENDED;
		}
		else if (user.disabled)
		{
			status = LOGIN_ACCOUNT_DISABLED;
		}
		reply["status"] = status;
		if (status != LOGIN_SUCCESS)
		{
			Log("login refused for " + inUserName + ": status " + status);
			Write(inSession, reply.ToJson());
			return;
		}
		if (user.session != null && user.session != inSession)
		{
			End(user.session);
		}
		inSession.user = user;
		inSession.sfsUserId = _nextSfsUserId++;
		user.session = inSession;
		user.numLogins++;
		reply["params"] = LoginParams(user, inSession);
		Write(inSession, reply.ToJson());
		Log(user.name + " logged in as sfs user " + inSession.sfsUserId);
		SendDenInventory(inSession);
		SendAvatarItems(inSession);
	}

	private JsonData LoginParams(User inUser, Session inSession)
	{
		JsonData data = new JsonData();
		data["jamaaTime"] = (long)(DateTime.UtcNow - new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		data["userName"] = inUser.name;
		data["sfsUserId"] = inSession.sfsUserId;
		data["dbUserId"] = inUser.id;
		data["isGuest"] = inUser.guest;
		data["needsFastPass"] = inUser.avatars.Count == 0;
		data["accountType"] = 0;
		data["userNameStatus"] = inUser.nameStatus;
		data["accountLanguageId"] = inUser.language;
		data["gems"] = inUser.gems;
		data["sapphires"] = inUser.sapphires;
		data["numLogins"] = inUser.numLogins;
		data["numUnreadJags"] = 0;
		data["shard"] = _accounts.shard;
		data["avatarInvId"] = inUser.CurrentAvatar != null ? inUser.CurrentAvatar.invId : 0;
		data["activeDenRoomInvId"] = inUser.activeDenRoomInvId;
		data["denPrivate"] = inUser.denPrivate;
		data["tradeAndGiftingSuspended"] = inUser.tradeSuspended;
		data["canTypeChat"] = inUser.canTypeChat;
		data["maxAvatars"] = MAX_AVATARS;
		data["maxDenRooms"] = 10;
		data["maxDenItems"] = inUser.maxDenItems;
		data["maxClothingItems"] = 100;
		JsonData vars = new JsonData();
		vars.SetJsonType(JsonType.Object);
		foreach (KeyValuePair<string, int> userVar in inUser.userVars)
		{
			vars[userVar.Key] = userVar.Value;
		}
		data["userVars"] = vars;
		foreach (string key in new string[] { "unlockedAvatarDefIds", "unlockedDenRoomDefIds", "purchasedIAPDefIds", "redeemedDailyGiftDefIds" })
		{
			JsonData empty = new JsonData();
			empty.SetJsonType(JsonType.Array);
			data[key] = empty;
		}
		JsonData gifts = new JsonData();
		gifts.SetJsonType(JsonType.Array);
		foreach (Gift gift in inUser.gifts)
		{
			foreach (string field in GiftFields(gift))
			{
				gifts.Add(field);
			}
		}
		data["gifts"] = gifts;
		return data;
	}

	/// <summary>
	/// An extension request. Before a game-zone login only the account requests are answered.
	/// </summary>
	private void Request(Session inSession, string inCmd, string[] inParams)
	{
		if (inSession.user == null && inCmd != "lcg" && inCmd != "uua")
		{
			Log("ignored " + inCmd + " before login");
			return;
		}
		User user = inSession.user;
		switch (inCmd)
		{
			case "al":
				AnswerAvatarList(inSession, inParams[1]);
				break;
			case "ad":
				AnswerAvatarData(inSession, inParams[0], int.Parse(inParams[1]));
				break;
			case "ag":
				AnswerAvatarGet(inSession, inParams[0]);
				break;
			case "ap":
				Paint(inSession, inParams);
				break;
			case "as":
				SwitchAvatar(inSession, int.Parse(inParams[0]));
				break;
			case "iu":
				UseItems(user, inParams);
				Send(inSession, "iu", "1");
				string[] changed = new string[inParams.Length + 2];
				changed[0] = user.CurrentAvatar != null ? user.CurrentAvatar.invId.ToString() : "0";
				changed[1] = user.name;
				inParams.CopyTo(changed, 2);
				SendToRoom(inSession, false, "ilc", changed);
				break;
			case "ib":
				Buy(inSession, inCmd, "AvatarAccessoryChart", inParams);
				break;
			case "dib":
				Buy(inSession, inCmd, "DenAccessoryChart", inParams);
				break;
			case "drb":
				Buy(inSession, inCmd, "DenChart", inParams);
				break;
			case "ir":
				Recycle(inSession, inCmd, "AvatarAccessoryChart", user.avatarItems, inParams);
				break;
			case "dir":
				Recycle(inSession, inCmd, "DenAccessoryChart", user.denItems, inParams);
				break;
			case "drr":
				RecycleDen(inSession, int.Parse(inParams[0]));
				break;
			case "yiv":
				VerifyReceipt(inSession, inParams);
				break;
			case "zg":
				List<string> fields = new List<string>();
				fields.Add(user.userVars.Count.ToString());
				foreach (KeyValuePair<string, int> userVar in user.userVars)
				{
					fields.Add(userVar.Key);
					fields.Add(userVar.Value.ToString());
				}
				Send(inSession, "zg", fields.ToArray());
				break;
			case "zs":
				int current;
				user.userVars.TryGetValue(inParams[0], out current);
				user.userVars[inParams[0]] = _accounts.ApplyUserVar(inParams[0], current, int.Parse(inParams[1]));
				if (inParams[0] == TUTORIAL_DONE_VAR && current == 0 && user.userVars[inParams[0]] != 0)
				{
					// The tutorial's end pays its chest's gems, once.
					user.gems += Charts.Int(Charts.Row("BundlePackChart", TUTORIAL_CHEST_PACK), "Gems");
					Log(user.name + " ended the tutorial, gems now " + user.gems);
				}
				Send(inSession, "zs", inParams[0], user.userVars[inParams[0]].ToString());
				break;
			case "rf":
				Send(inSession, "rf", "1");
				break;
			case "rj":
				JoinRoom(inSession, inParams[0]);
				break;
			case "au":
				Move(inSession, inParams);
				break;
			case "aur":
				inSession.rotation = inParams[0];
				SendToRoom(inSession, true, "aur", "1", inSession.sfsUserId.ToString(), inParams[0]);
				break;
			case "uc":
				SendToRoom(inSession, false, "uc", inSession.sfsUserId.ToString(), inParams[0], "0");
				break;
			case "ua":
				inSession.actionDefID = inParams[0];
				SendToRoom(inSession, false, "ua", inSession.sfsUserId.ToString(), inParams[0]);
				break;
			case "ue":
				SendToRoom(inSession, false, "ue", inSession.sfsUserId.ToString(), inParams[0], inParams[1]);
				break;
			case "us":
				// The rider slid before it told the room: only the others start the slide.
				SendToRoom(inSession, true, "us", inSession.sfsUserId.ToString(), inParams[0]);
				break;
			case "ucpvp":
				SendToRoom(inSession, false, inCmd, inSession.sfsUserId.ToString(), inParams[0]);
				break;
			case "bl":
				AnswerBuddyList(inSession);
				break;
			case "ba":
				BuddyAdd(inSession, inParams[0]);
				break;
			case "bd":
				BuddyRemove(inSession, inParams[0]);
				break;
			case "bb":
			case "bu":
				BuddyBlock(inSession, inCmd, inParams[0]);
				break;
			case "br":
				AnswerBuddyRoom(inSession, inParams[0]);
				break;
			case "el":
				AnswerJagList(inSession);
				break;
			case "es":
				SendJag(inSession, inParams);
				break;
			case "er":
				ReadJag(inSession, int.Parse(inParams[0]));
				break;
			case "ed":
				DeleteJag(inSession, int.Parse(inParams[0]));
				break;
			case "eb":
				AnswerBuddyJag(inSession, int.Parse(inParams[0]), inParams[1] == "1");
				break;
			case "sl":
				Send(inSession, "sl");
				break;
			case "dj":
				JoinDen(inSession, inParams[0]);
				break;
			case "ds":
				SetDenState(inSession, inParams);
				break;
			case "gr":
				RedeemGift(inSession, int.Parse(inParams[0]), inParams[1] == "1");
				break;
			case "dl":
				user.denPrivate = inParams[0] == "1";
				Log(user.name + "'s den " + (user.denPrivate ? "locked" : "unlocked"));
				Send(inSession, "dl", "1", inParams[0]);
				break;
			case "mj":
				JoinMiniGame(inSession, inParams[0]);
				break;
			case "ml":
				Send(inSession, "ml");
				LeaveMiniGame(inSession);
				break;
			case "mg":
				CreditGems(inSession, inParams);
				break;
			case "mm":
				if (inSession.race != null)
				{
					RaceMessage(inSession, inParams);
				}
				else
				{
					PvpMessage(inSession, inParams);
				}
				break;
			case "mcp":
				InvitePvp(inSession, inParams[0], inParams[2]);
				break;
			case "mp":
				AnswerPvp(inSession, inParams[0], inParams[1]);
				break;
			case "uua":
				AnswerUserNameAvailable(inSession, inParams[1]);
				break;
			case "uar":
				RegisterAccount(inSession, inParams);
				break;
			case "lcg":
				CreateGuestAccount(inSession, inParams);
				break;
			case "ab":
				BuyAvatar(inSession, inParams);
				break;
			case "ak":
				RecycleAvatar(inSession, int.Parse(inParams[0]));
				break;
			case "sj":
				// A party join needs no answer: the party level's room join ("rj") follows.
				break;
			default:
				Log("no answer for " + inCmd);
				break;
		}
	}

	#endregion

	#region Avatars

	/// <summary>
	/// "al": the user name, the avatar count, then inventory id and name of each avatar.
	/// </summary>
	private void AnswerAvatarList(Session inSession, string inUserName)
	{
		User user = _accounts.GetUser(inUserName);
		List<string> fields = new List<string>();
		fields.Add(user != null ? user.name : inUserName);
		fields.Add(user != null ? user.avatars.Count.ToString() : "0");
		if (user != null)
		{
			foreach (Avatar avatar in user.avatars)
			{
				fields.Add(avatar.invId.ToString());
				fields.Add(avatar.name);
			}
		}
		Send(inSession, "al", fields.ToArray());
	}

	/// <summary>
	/// "ad": user name, name bar data, environment, name status, inventory id, the look, the
	/// avatar's name and an unread field. An unknown avatar gets no answer.
	/// </summary>
	private void AnswerAvatarData(Session inSession, string inUserName, int inInvId)
	{
		User user = _accounts.GetUser(inUserName);
		Avatar avatar = (user != null) ? user.GetAvatar(inInvId) : null;
		if (avatar == null)
		{
			Log("ad: no avatar " + inInvId + " of " + inUserName);
			return;
		}
		List<string> fields = new List<string>() { user.name, "0", "0", user.nameStatus.ToString(), avatar.invId.ToString() };
		fields.AddRange(avatar.Look());
		fields.Add(avatar.name);
		fields.Add(string.Empty);
		Send(inSession, "ad", fields.ToArray());
	}

	/// <summary>
	/// "ag": the user name and found (1) or not (0); when found, account type, guide flag, name
	/// status, the current avatar's inventory id and name, its look, and no accessories.
	/// </summary>
	private void AnswerAvatarGet(Session inSession, string inUserName)
	{
		User user = _accounts.GetUser(inUserName);
		Avatar avatar = (user != null) ? user.CurrentAvatar : null;
		if (avatar == null)
		{
			Send(inSession, "ag", inUserName, "0");
			return;
		}
		List<string> fields = new List<string>() { user.name, "1", "0", "0", user.nameStatus.ToString(), avatar.invId.ToString(), avatar.name };
		fields.AddRange(avatar.Look());
		fields.Add("0");
		Send(inSession, "ag", fields.ToArray());
	}

	/// <summary>
	/// "ap": the current avatar takes the colours, pattern, eyes and eyelashes sent.
	/// </summary>
	private void Paint(Session inSession, string[] inParams)
	{
		Avatar avatar = inSession.user.CurrentAvatar;
		if (avatar == null)
		{
			Send(inSession, "ap", "0");
			return;
		}
		avatar.colorBody1 = inParams[0];
		avatar.colorBody2 = inParams[1];
		avatar.colorPattern = inParams[2];
		avatar.colorEye = inParams[3];
		avatar.pattern = inParams[4];
		avatar.eye = inParams[5];
		avatar.eyelashes = inParams[6] == "1";
		Log(inSession.user.name + " painted avatar " + avatar.invId + ": " + string.Join(",", avatar.Look()));
		Send(inSession, "ap", "1");
	}

	/// <summary>
	/// "as": the user switches to another of its avatars; everyone in the room hears it with the
	/// new avatar's look and name.
	/// </summary>
	private void SwitchAvatar(Session inSession, int inInvId)
	{
		Avatar avatar = inSession.user.GetAvatar(inInvId);
		if (avatar == null)
		{
			Send(inSession, "as", "0");
			return;
		}
		inSession.user.avatarInvId = inInvId;
		List<string> fields = new List<string>() { "1", inSession.sfsUserId.ToString(), avatar.invId.ToString() };
		fields.AddRange(avatar.Look());
		fields.Add(avatar.name);
		SendToRoom(inSession, false, "as", fields.ToArray());
	}

	/// <summary>
	/// "ac", a player appearing: sfs user id, position, rotation, current action, user name,
	/// avatar inventory id and name, the look, an unread field, name status, and an empty mask
	/// (no optional fields).
	/// </summary>
	private string[] AvatarCreateFields(Session inSession)
	{
		User user = inSession.user;
		Avatar avatar = user.CurrentAvatar;
		List<string> fields = new List<string>() { inSession.sfsUserId.ToString(), inSession.x, inSession.y, inSession.z, inSession.rotation, inSession.actionDefID, user.name };
		if (avatar != null)
		{
			fields.Add(avatar.invId.ToString());
			fields.Add(avatar.name);
			fields.AddRange(avatar.Look());
		}
		else
		{
			fields.AddRange(new string[] { "0", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "0" });
		}
		fields.Add(string.Empty);
		fields.Add(user.nameStatus.ToString());
		fields.Add("0");
		return fields.ToArray();
	}

	/// <summary>
	/// "au": the path (node count, then x, y, z of each node), rotation and teleport flag; the last
	/// node is where the avatar stands. Everyone in the room hears it, the sender too: the client
	/// skips its own.
	/// </summary>
	private void Move(Session inSession, string[] inParams)
	{
		int numNodes = int.Parse(inParams[0]);
		if (numNodes > 0)
		{
			inSession.x = inParams[3 * numNodes - 2];
			inSession.y = inParams[3 * numNodes - 1];
			inSession.z = inParams[3 * numNodes];
		}
		inSession.rotation = inParams[3 * numNodes + 1];
		string[] fields = new string[inParams.Length + 2];
		fields[0] = "1";
		fields[1] = inSession.sfsUserId.ToString();
		inParams.CopyTo(fields, 2);
		SendToRoom(inSession, false, "au", fields);
	}

	#endregion

	#region Rooms

	/// <summary>
	/// "rj": joins the room named inRoomName, of the level named before its '#' or '|' ('.' for
	/// '/'). The joiner gets the room ("rj") and then the players already there ("ac"); they get
	/// the joiner ("ac"). A name after '|' makes a private room, a number after '#' the shard.
	/// </summary>
	private void JoinRoom(Session inSession, string inRoomName)
	{
		string levelName = inRoomName.Split('#', '|')[0].Replace('.', '/');
		string levelDefID;
		if (!_accounts.levels.TryGetValue(levelName, out levelDefID))
		{
			Send(inSession, "rj", "0", "No room " + inRoomName);
			return;
		}
		EnterRoom(inSession, inRoomName, levelName, levelDefID);
	}

	/// <summary>
	/// Puts the player in the room inRoomName of the level inLevelDefID, made when missing; the
	/// room's name for the player's screen is inLevelName. False when the room is full.
	/// </summary>
	private bool EnterRoom(Session inSession, string inRoomName, string inLevelName, string inLevelDefID)
	{
		Room room;
		if (!_rooms.TryGetValue(inRoomName, out room))
		{
			room = new Room();
			room.name = inRoomName;
			room.levelName = inLevelName;
			room.levelDefID = inLevelDefID;
			room.id = _nextRoomId++;
			room.isPrivate = inRoomName.Contains("|");
			int hash = inRoomName.IndexOf('#');
			if (hash < 0 || !int.TryParse(inRoomName.Substring(hash + 1), out room.shard))
			{
				room.shard = _accounts.shard;
			}
		}
		if (room.members.Count >= _accounts.maxRoomUsers && !room.members.Contains(inSession))
		{
			Send(inSession, "rj", "0", "This room is currently full");
			return false;
		}
		LeaveRoom(inSession);
		_rooms[room.name] = room;
		room.members.Add(inSession);
		inSession.room = room;
		inSession.x = inSession.y = inSession.z = inSession.rotation = "0";
		inSession.actionDefID = "0";

		Avatar avatar = inSession.user.CurrentAvatar;
		string userCount = room.members.Count.ToString();
		Send(inSession, "rj", "1", _accounts.chartVersion.ToString(), room.name, room.levelDefID, room.id.ToString(),
			userCount, _accounts.maxRoomUsers.ToString(), "0", "0",
			room.isPrivate ? "1" : "0", "0", "0", "0",
			room.levelName, string.Empty,
			avatar != null ? avatar.invId.ToString() : "0", userCount, "0", room.shard.ToString());
		string[] joiner = AvatarCreateFields(inSession);
		foreach (Session member in room.members.ToArray())
		{
			if (member != inSession)
			{
				Send(inSession, "ac", AvatarCreateFields(member));
				Send(member, "ac", joiner);
			}
		}
		Log(inSession.user.name + " joined " + room.name + " (room " + room.id + ", " + userCount + " in it)");
		return true;
	}

	/// <summary>
	/// The others in the room hear the player leave ("ar" with its sfs user id); an empty room
	/// goes.
	/// </summary>
	private void LeaveRoom(Session inSession)
	{
		Room room = inSession.room;
		if (room == null)
		{
			return;
		}
		room.members.Remove(inSession);
		inSession.room = null;
		foreach (Session member in room.members.ToArray())
		{
			Send(member, "ar", inSession.sfsUserId.ToString());
		}
		if (room.members.Count == 0)
		{
			_rooms.Remove(room.name);
		}
	}

	#endregion

	#region Buddies and mail

	/// <summary>
	/// A mail card (jag) in its receiver's inbox; type 2 is a buddy request.
	/// </summary>
	private class Jag
	{
		public int id;
		public User sender;
		public string card;
		public string stamp;
		public bool read;
		public string text;
		public string type;
	}

	private const string JAG_TYPE_BUDDY = "2";

	private readonly Dictionary<User, List<Jag>> _inboxes = new Dictionary<User, List<Jag>>();
	private readonly Dictionary<User, HashSet<User>> _buddies = new Dictionary<User, HashSet<User>>();
	private readonly Dictionary<User, HashSet<User>> _blocked = new Dictionary<User, HashSet<User>>();
	private int _nextJagId = 1;

	private static TValue Of<TValue>(Dictionary<User, TValue> inDictionary, User inUser) where TValue : new()
	{
		TValue value;
		if (!inDictionary.TryGetValue(inUser, out value))
		{
			value = inDictionary[inUser] = new TValue();
		}
		return value;
	}

	/// <summary>
	/// "bl": flag 0, the buddies online (name, name status, avatar name, avatar inventory id,
	/// account type), then the ones offline (name, name status, days since the last login, account
	/// type).
	/// </summary>
	private void AnswerBuddyList(Session inSession)
	{
		List<string> online = new List<string>();
		List<string> offline = new List<string>();
		foreach (User buddy in Of(_buddies, inSession.user))
		{
			Avatar avatar = buddy.CurrentAvatar;
			if (buddy.session != null)
			{
				online.AddRange(new string[] { buddy.name, buddy.nameStatus.ToString(), avatar != null ? avatar.name : string.Empty, avatar != null ? avatar.invId.ToString() : "0", "0" });
			}
			else
			{
				offline.AddRange(new string[] { buddy.name, buddy.nameStatus.ToString(), "0", "0" });
			}
		}
		List<string> fields = new List<string>() { "0", (online.Count / 5).ToString() };
		fields.AddRange(online);
		fields.Add((offline.Count / 4).ToString());
		fields.AddRange(offline);
		Send(inSession, "bl", fields.ToArray());
	}

	/// <summary>
	/// "ba": asks another user to be a buddy: the asker hears flag 0, the name and its name status;
	/// the other gets a buddy request card, unless they are buddies already or the other blocks the
	/// asker.
	/// </summary>
	private void BuddyAdd(Session inSession, string inUserName)
	{
		User other = _accounts.GetUser(inUserName);
		if (other == null || other == inSession.user)
		{
			Log("ba: no user " + inUserName);
			return;
		}
		if (!Of(_buddies, other).Contains(inSession.user))
		{
			Deliver(inSession.user, other, "-1", "-1", string.Empty, JAG_TYPE_BUDDY);
		}
		Send(inSession, "ba", "0", other.name, other.nameStatus.ToString());
	}

	/// <summary>
	/// "bd": the two users are buddies no more; each that is online hears the other's name.
	/// </summary>
	private void BuddyRemove(Session inSession, string inUserName)
	{
		User other = _accounts.GetUser(inUserName);
		if (other == null)
		{
			return;
		}
		Of(_buddies, inSession.user).Remove(other);
		Of(_buddies, other).Remove(inSession.user);
		Send(inSession, "bd", other.name);
		if (other.session != null)
		{
			Send(other.session, "bd", inSession.user.name);
		}
	}

	/// <summary>
	/// "bb" blocks and "bu" unblocks a user: the name, then 1 (0 for an unknown user). A blocked
	/// user's cards and buddy requests are dropped.
	/// </summary>
	private void BuddyBlock(Session inSession, string inCmd, string inUserName)
	{
		User other = _accounts.GetUser(inUserName);
		if (other != null && inCmd == "bb")
		{
			Of(_blocked, inSession.user).Add(other);
		}
		else if (other != null)
		{
			Of(_blocked, inSession.user).Remove(other);
		}
		Send(inSession, inCmd, inUserName, other != null ? "1" : "0");
	}

	/// <summary>
	/// "br": where a user is: the room's name twice (as its display name), no display name def and
	/// no game; empty names while the user is in no room.
	/// </summary>
	private void AnswerBuddyRoom(Session inSession, string inUserName)
	{
		User other = _accounts.GetUser(inUserName);
		string room = other != null && other.session != null && other.session.room != null ? other.session.room.name : string.Empty;
		Send(inSession, "br", room, room, "0", "0");
	}

	/// <summary>
	/// A card's fields, as "el" and "ep" carry them: id, sender, card and stamp image defs, read,
	/// text, type, the sender's account type, buddy count, sender type (0, a user), name status and
	/// language.
	/// </summary>
	private string[] JagFields(Jag inJag)
	{
		User sender = inJag.sender;
		return new string[] { inJag.id.ToString(), sender.name, inJag.card, inJag.stamp, inJag.read ? "1" : "0", inJag.text, inJag.type,
			"0", Of(_buddies, sender).Count.ToString(), "0", sender.nameStatus.ToString(), sender.language.ToString() };
	}

	/// <summary>
	/// Puts a card in the receiver's inbox, and pushes it ("ep") when they are online; a card from
	/// a user the receiver blocks is dropped.
	/// </summary>
	private void Deliver(User inSender, User inReceiver, string inCard, string inStamp, string inText, string inType)
	{
		if (Of(_blocked, inReceiver).Contains(inSender))
		{
			Log("card from " + inSender.name + " to " + inReceiver.name + " dropped: blocked");
			return;
		}
		Jag jag = new Jag() { id = _nextJagId++, sender = inSender, card = inCard, stamp = inStamp, text = inText, type = inType };
		Of(_inboxes, inReceiver).Add(jag);
		if (inReceiver.session != null)
		{
			Send(inReceiver.session, "ep", JagFields(jag));
		}
	}

	/// <summary>
	/// "el": the count, then each card of the inbox.
	/// </summary>
	private void AnswerJagList(Session inSession)
	{
		List<Jag> inbox = Of(_inboxes, inSession.user);
		List<string> fields = new List<string>() { inbox.Count.ToString() };
		foreach (Jag jag in inbox)
		{
			fields.AddRange(JagFields(jag));
		}
		Send(inSession, "el", fields.ToArray());
	}

	/// <summary>
	/// "es": receiver, card and stamp image defs, message type, text, card type and gift index; the
	/// sender hears "es" once the card is delivered (or dropped).
	/// </summary>
	private void SendJag(Session inSession, string[] inParams)
	{
		User receiver = _accounts.GetUser(inParams[0]);
		if (receiver == null)
		{
			Log("es: no user " + inParams[0]);
			return;
		}
		Deliver(inSession.user, receiver, inParams[1], inParams[2], inParams[4], inParams[5]);
		Send(inSession, "es", "1");
	}

	private Jag FindJag(Session inSession, int inId)
	{
		return Of(_inboxes, inSession.user).Find(jag => jag.id == inId);
	}

	/// <summary>
	/// "er": the card's id, then 1 once it is marked read (0: no such card).
	/// </summary>
	private void ReadJag(Session inSession, int inId)
	{
		Jag jag = FindJag(inSession, inId);
		if (jag != null)
		{
			jag.read = true;
		}
		Send(inSession, "er", inId.ToString(), jag != null ? "1" : "0");
	}

	/// <summary>
	/// "ed": 1, the count and the ids deleted; 0 for a card not in the inbox.
	/// </summary>
	private void DeleteJag(Session inSession, int inId)
	{
		Jag jag = FindJag(inSession, inId);
		if (jag == null)
		{
			Send(inSession, "ed", "0");
			return;
		}
		Of(_inboxes, inSession.user).Remove(jag);
		Send(inSession, "ed", "1", "1", inId.ToString());
	}

	/// <summary>
	/// "eb": the answer to a buddy request card, which goes from the inbox: "eb" 1, or -1 for no
	/// such request. An accepted one makes the two buddies, takes the other requests between them
	/// from both inboxes, and each that is online hears the other ("bac": name, online, name
	/// status).
	/// </summary>
	private void AnswerBuddyJag(Session inSession, int inId, bool inAccept)
	{
		Jag jag = FindJag(inSession, inId);
		if (jag == null || jag.type != JAG_TYPE_BUDDY)
		{
			Send(inSession, "eb", "-1");
			return;
		}
		Of(_inboxes, inSession.user).Remove(jag);
		Send(inSession, "eb", "1");
		if (!inAccept)
		{
			return;
		}
		User user = inSession.user;
		User other = jag.sender;
		Of(_buddies, user).Add(other);
		Of(_buddies, other).Add(user);
		Of(_inboxes, user).RemoveAll(request => request.sender == other && request.type == JAG_TYPE_BUDDY);
		Of(_inboxes, other).RemoveAll(request => request.sender == user && request.type == JAG_TYPE_BUDDY);
		Send(inSession, "bac", other.name, other.session != null ? "1" : "0", other.nameStatus.ToString());
		if (other.session != null)
		{
			Send(other.session, "bac", user.name, "1", user.nameStatus.ToString());
		}
	}

	#endregion

	#region Dens and gifts

	/// <summary>
	/// "di", the user's den inventory: the den item count, then def id, inventory id and the four
	/// colours of each; the den count, then def id and inventory id of each.
	/// </summary>
	private void SendDenInventory(Session inSession)
	{
		User user = inSession.user;
		List<string> fields = new List<string>() { user.denItems.Count.ToString() };
		foreach (Item item in user.denItems)
		{
			fields.Add(item.defID);
			fields.Add(item.invId.ToString());
			fields.AddRange(item.colors);
		}
		fields.Add(user.denRooms.Count.ToString());
		foreach (KeyValuePair<int, string> den in user.denRooms)
		{
			fields.Add(den.Value);
			fields.Add(den.Key.ToString());
		}
		Send(inSession, "di", fields.ToArray());
	}

	/// <summary>
	/// "dj": joins the den of the user named after "den": the room "den" + owner, of the level of
	/// the owner's active den, shown under the owner's name; then the items placed in it ("ds").
	/// No such user or den, or a den locked ("dl") to all but its owner: "rj" refused with "DJE"
	/// and the reason.
	/// </summary>
	private void JoinDen(Session inSession, string inDenName)
	{
		User owner = inDenName.StartsWith("den", StringComparison.OrdinalIgnoreCase) ? _accounts.GetUser(inDenName.Substring(3)) : null;
		string denDefID = null;
		string levelDefID = null;
		if (owner == null || !owner.denRooms.TryGetValue(owner.activeDenRoomInvId, out denDefID) || !_accounts.dens.TryGetValue(denDefID, out levelDefID))
		{
			Send(inSession, "rj", "0", "DJE: There is no such den.");
			return;
		}
		if (owner.denPrivate && owner != inSession.user)
		{
			Log(inSession.user.name + " refused: " + owner.name + "'s den is locked");
			Send(inSession, "rj", "0", "DJE: This den is locked.");
			return;
		}
		if (EnterRoom(inSession, "den" + owner.name, owner.name, levelDefID))
		{
			SendDenState(inSession, false, owner.denItems.FindAll(item => item.inUse));
		}
	}

	/// <summary>
	/// "ds": the count, then for each of the user's den items "0" (the den), its inventory id, in
	/// use, and when in use its packed x, y, z, rotation and a spare field. The changed items go to
	/// the others in the user's den.
	/// </summary>
	private void SetDenState(Session inSession, string[] inParams)
	{
		User user = inSession.user;
		List<Item> changed = new List<Item>();
		int n = 1;
		for (int i = int.Parse(inParams[0]); i > 0; i--)
		{
			n++;
			Item item = user.denItems.Find(denItem => denItem.invId == int.Parse(inParams[n]));
			bool inUse = inParams[n + 1] == "1";
			n += 2;
			if (item != null)
			{
				item.inUse = inUse;
				if (inUse)
				{
					Array.Copy(inParams, n, item.place, 0, 4);
				}
				changed.Add(item);
			}
			n += inUse ? 5 : 0;
		}
		Log(user.name + " den state: " + string.Join(" ", changed.ConvertAll(item => item.invId + (item.inUse ? "@" + string.Join(",", item.place) : " put away"))));
		if (inSession.room != null && inSession.room.name.Equals("den" + user.name, StringComparison.OrdinalIgnoreCase))
		{
			SendDenState(inSession, true, changed);
		}
	}

	/// <summary>
	/// "ds" as the client reads it: the count, then inventory id, in use, def id, the four colours
	/// and, when in use, the packed x, y, z and rotation of each item. To the session itself, or to
	/// the others in its room when inToOthers.
	/// </summary>
	private void SendDenState(Session inSession, bool inToOthers, List<Item> inItems)
	{
		List<string> fields = new List<string>() { inItems.Count.ToString() };
		foreach (Item item in inItems)
		{
			fields.Add(item.invId.ToString());
			fields.Add(item.inUse ? "1" : "0");
			fields.Add(item.defID);
			fields.AddRange(item.colors);
			if (item.inUse)
			{
				fields.AddRange(item.place);
			}
		}
		if (inToOthers)
		{
			SendToRoom(inSession, true, "ds", fields.ToArray());
		}
		else
		{
			Send(inSession, "ds", fields.ToArray());
		}
	}

	/// <summary>
	/// A gift's fields as the client's GiftInfo.Create reads them: inventory type, def id, gift id,
	/// from type, from id, the item's inventory id (0: not yet taken), then the four colours of a
	/// clothing or den item, or the amount of gems.
	/// </summary>
	private static List<string> GiftFields(Gift inGift)
	{
		List<string> fields = new List<string>() { inGift.type.ToString(), inGift.defID, inGift.id.ToString(), inGift.fromType.ToString(), "0", "0" };
		if (inGift.type == GIFT_AVATAR_ITEM || inGift.type == GIFT_DEN_ITEM)
		{
			fields.AddRange(inGift.colors);
		}
		else if (inGift.type == GIFT_CURRENCY)
		{
			fields.Add(inGift.amount.ToString());
		}
		return fields;
	}

	/// <summary>
	/// "gr": the gift id and "1" to take it or "0" to decline it for its item's StoreRecycleValue.
	/// Taken gems add to the balance, a taken item joins the inventory, which is sent again ("di"
	/// or "ii"). The answer: success, the gift id and the gem balance; an unknown gift fails.
	/// </summary>
	private void RedeemGift(Session inSession, int inGiftId, bool inAccept)
	{
		User user = inSession.user;
		Gift gift = user.gifts.Find(waiting => waiting.id == inGiftId);
		if (gift == null)
		{
			Send(inSession, "gr", "0", inGiftId.ToString());
			return;
		}
		user.gifts.Remove(gift);
		List<Item> items = gift.type == GIFT_DEN_ITEM ? user.denItems : gift.type == GIFT_AVATAR_ITEM ? user.avatarItems : null;
		if (!inAccept)
		{
			Dictionary<string, string> row = Charts.Row(gift.type == GIFT_DEN_ITEM ? "DenAccessoryChart" : "AvatarAccessoryChart", gift.defID);
			user.gems += row != null ? Charts.Int(row, "StoreRecycleValue") : 0;
		}
		else if (gift.type == GIFT_CURRENCY)
		{
			user.gems += gift.amount;
		}
		else if (items != null)
		{
			Item item = new Item();
			item.invId = items.Count == 0 ? 1 : items.Max(owned => owned.invId) + 1;
			item.defID = gift.defID;
			item.colors = gift.colors;
			items.Add(item);
		}
		Log(user.name + (inAccept ? " took" : " declined") + " gift " + inGiftId + ", " + user.gems + " gems");
		Send(inSession, "gr", "1", inGiftId.ToString(), user.gems.ToString());
		if (inAccept && items == user.denItems)
		{
			SendDenInventory(inSession);
		}
		else if (inAccept && items == user.avatarItems)
		{
			SendAvatarItems(inSession);
		}
	}

	/// <summary>
	/// "ii", the user's clothing: the count, then def id, inventory id, the four colours and the
	/// avatars wearing it on land and in the ocean ('|'-separated inventory ids) of each.
	/// </summary>
	private void SendAvatarItems(Session inSession)
	{
		List<string> fields = new List<string>() { inSession.user.avatarItems.Count.ToString() };
		foreach (Item item in inSession.user.avatarItems)
		{
			fields.Add(item.defID);
			fields.Add(item.invId.ToString());
			fields.AddRange(item.colors);
			fields.Add(string.Join("|", item.wornOnLand));
			fields.Add(string.Join("|", item.wornInOcean));
		}
		Send(inSession, "ii", fields.ToArray());
	}

	#endregion

	#region Accounts

	/// <summary>
	/// "uua": 1 when the name is free to register; else 0 and three free names made from it, or
	/// -1 when the name is not valid at all.
	/// </summary>
	private void AnswerUserNameAvailable(Session inSession, string inUserName)
	{
		if (!Accounts.IsNameValid(inUserName))
		{
			Send(inSession, "uua", "-1");
		}
		else if (_accounts.GetUser(inUserName) == null)
		{
			Send(inSession, "uua", "1");
		}
		else
		{
			List<string> fields = new List<string>() { "0" };
			fields.AddRange(_accounts.SuggestNames(inUserName));
			Send(inSession, "uua", fields.ToArray());
		}
	}

	/// <summary>
	/// "uar": the logged-in guest becomes a registered account with the name, parent e-mail and
	/// password sent (its hash under this connection's key). On success the answer carries the
	/// account's new web token, and the connection is closed, so the client logs in again.
	/// </summary>
	private void RegisterAccount(Session inSession, string[] inParams)
	{
		User user = inSession.user;
		string userName = inParams[0];
		string email = inParams[1];
		string passwordHash = inParams[2];
		int status = REGISTER_SUCCESS;
		if (!user.guest)
		{
			status = REGISTER_SERVER_ERROR;
		}
		else if (!Accounts.IsNameValid(userName) || _accounts.GetUser(userName) != null)
		{
			status = REGISTER_USER_NAME_INVALID;
		}
		else if (!email.Contains("@"))
		{
			status = REGISTER_EMAIL_INVALID;
		}
		else if (passwordHash.Length == 0)
		{
			status = REGISTER_PASSWORD_INVALID;
		}
		if (status != REGISTER_SUCCESS)
		{
			Send(inSession, "uar", status.ToString());
			return;
		}
		Log(user.name + " registered as " + userName);
		_accounts.Rename(user, userName);
		user.guest = false;
		user.email = email;
		user.password = null;
		user.passwordKey = inSession.hashKey;
		user.passwordHash = passwordHash;
		user.webToken = Accounts.NewToken();
		Send(inSession, "uar", REGISTER_SUCCESS.ToString(), user.webToken);
		End(inSession);
	}

	/// <summary>
	/// "lcg": a new guest account with an avatar of the def and name parts sent. The answer: status
	/// 0, the account's id, its user name and its web token (for the game_auth_token login).
	/// </summary>
	private void CreateGuestAccount(Session inSession, string[] inParams)
	{
		User user = _accounts.CreateGuest(inParams[2], inParams[3], inParams[4], inParams[5]);
		Log("guest account " + user.name + " created");
		Send(inSession, "lcg", "0", user.id.ToString(), user.name, user.webToken);
	}

	#endregion

	#region Clothing and store

	/// <summary>
	/// "iu": the on count, the off count, then the items to put on and to take off the current
	/// avatar (on land).
	/// </summary>
	private void UseItems(User inUser, string[] inParams)
	{
		int on = int.Parse(inParams[0]);
		int off = int.Parse(inParams[1]);
		int avatarInvId = inUser.CurrentAvatar != null ? inUser.CurrentAvatar.invId : 0;
		for (int i = 0; i < on + off; i++)
		{
			Item item = inUser.avatarItems.Find(found => found.invId == int.Parse(inParams[2 + i]));
			if (item != null && i < on)
			{
				item.wornOnLand.Add(avatarInvId);
			}
			else if (item != null)
			{
				item.wornOnLand.Remove(avatarInvId);
			}
		}
		Log(inUser.name + "'s avatar " + avatarInvId + " wears items " + string.Join(",", inUser.avatarItems.FindAll(item => item.wornOnLand.Contains(avatarInvId)).ConvertAll(item => item.invId)));
	}

	/// <summary>
	/// "ib", "dib" (store, def and colour index) and "drb" (store and def): the def's price, from
	/// inChart, is charged in its currency, and the clothing item, den item (in the colours of that
	/// index, the first when none) or den is the user's under a new inventory id: [1, balance,
	/// currency type, inventory id]; a def not in inChart or a price the user can't pay gets [0].
	/// </summary>
	private void Buy(Session inSession, string inCmd, string inChart, string[] inParams)
	{
		User user = inSession.user;
		Dictionary<string, string> row = Charts.Row(inChart, inParams[1]);
		int cost = row != null ? Charts.Int(row, "StoreCost") : 0;
		bool sapphires = row != null && Charts.Int(row, "StoreCurrencyType") == 1;
		if (row == null || cost > (sapphires ? user.sapphires : user.gems))
		{
			Log(user.name + " can't buy " + inParams[1]);
			Send(inSession, inCmd, "0");
			return;
		}
		int balance = sapphires ? (user.sapphires -= cost) : (user.gems -= cost);
		int invId = 1;
		if (inCmd == "drb")
		{
			invId += user.denRooms.Count == 0 ? 0 : user.denRooms.Keys.Max();
			user.denRooms[invId] = inParams[1];
		}
		else
		{
			List<Item> items = inCmd == "dib" ? user.denItems : user.avatarItems;
			Item item = new Item();
			item.defID = inParams[1];
			item.invId = invId += items.Count == 0 ? 0 : items.Max(owned => owned.invId);
			string[] groups = row.ContainsKey("ColorList") ? row["ColorList"].Split('|') : new string[0];
			int colorIndex = Math.Max(0, int.Parse(inParams[2]));
			if (colorIndex < groups.Length && groups[colorIndex].Length > 0)
			{
				groups[colorIndex].Split('&').CopyTo(item.colors, 0);
			}
			items.Add(item);
		}
		Log(user.name + " bought " + inParams[1] + " as " + invId + " for " + cost + (sapphires ? " sapphires, " : " gems, ") + balance + " left");
		Send(inSession, inCmd, "1", balance.ToString(), sapphires ? "1" : "0", invId.ToString());
	}

	/// <summary>
	/// "ir" and "dir": the count, then the inventory ids. Each item the user owns and may recycle
	/// (by inChart) goes, and its recycle value is added to the gems: [gems] ("ir"), [1, gems]
	/// ("dir").
	/// </summary>
	private void Recycle(Session inSession, string inCmd, string inChart, List<Item> inItems, string[] inParams)
	{
		User user = inSession.user;
		for (int i = 1; i <= int.Parse(inParams[0]); i++)
		{
			Item item = inItems.Find(found => found.invId == int.Parse(inParams[i]));
			Dictionary<string, string> row = item != null ? Charts.Row(inChart, item.defID) : null;
			if (row != null && Charts.Int(row, "CantRecycle") == 0)
			{
				inItems.Remove(item);
				user.gems += Charts.Int(row, "StoreRecycleValue");
				Log(user.name + " recycled " + item.invId + " (" + item.defID + "), gems now " + user.gems);
			}
		}
		if (inCmd == "ir")
		{
			Send(inSession, inCmd, user.gems.ToString());
		}
		else
		{
			Send(inSession, inCmd, "1", user.gems.ToString());
		}
	}

	/// <summary>
	/// "drr": a den of the user's, not the active one, goes for its recycle value in gems: [1, gems];
	/// else [0].
	/// </summary>
	private void RecycleDen(Session inSession, int inInvId)
	{
		User user = inSession.user;
		string denDefID;
		if (inInvId == user.activeDenRoomInvId || !user.denRooms.TryGetValue(inInvId, out denDefID))
		{
			Send(inSession, "drr", "0");
			return;
		}
		user.denRooms.Remove(inInvId);
		Dictionary<string, string> row = Charts.Row("DenChart", denDefID);
		user.gems += row != null ? Charts.Int(row, "StoreRecycleValue") : 0;
		Log(user.name + " recycled den " + inInvId + " (" + denDefID + "), gems now " + user.gems);
		Send(inSession, "drr", "1", user.gems.ToString());
	}

	/// <summary>
	/// "yiv": product, price, currency, receipt, restore flag. No store checks a receipt here, so
	/// every receipt is refused, as the billing stand-in answers unpaid: [0, product, ""].
	/// </summary>
	private void VerifyReceipt(Session inSession, string[] inParams)
	{
		Log(inSession.user.name + " sent a receipt for " + inParams[0] + ": refused");
		Send(inSession, "yiv", "0", inParams[0], string.Empty);
	}

	#endregion

	#region Avatars bought and recycled

	/// <summary>
	/// "ab" [name part 1, 2, 3, avatar def id]: the user buys an avatar of an unlocked def of the
	/// avatar chart that it owns none of, with room for one more and the gems for its StoreCost; the
	/// avatar has the def's default look and is named as a guest's first one is. The answer: 1, its
	/// inventory id, def id and name; else 0.
	/// </summary>
	private void BuyAvatar(Session inSession, string[] inParams)
	{
		User user = inSession.user;
		string defID = inParams[3];
		Dictionary<string, string> row = Charts.Row("AvatarChart", defID);
		if (row == null || Charts.Int(row, "IsUnlocked") == 0 || user.avatars.Exists(owned => owned.defID == defID)
			|| user.avatars.Count >= MAX_AVATARS || user.gems < Charts.Int(row, "StoreCost"))
		{
			Send(inSession, "ab", "0");
			return;
		}
		user.gems -= Charts.Int(row, "StoreCost");
		Avatar avatar = _accounts.AddAvatar(user, defID, inParams[0], inParams[1], inParams[2]);
		Log(user.name + " bought avatar " + avatar.invId + " (" + defID + "), gems now " + user.gems);
		Send(inSession, "ab", "1", avatar.invId.ToString(), defID, avatar.name);
	}

	/// <summary>
	/// "ak" [inventory id]: the user recycles one of its avatars, not the current one, for the
	/// StoreRecycleValue of its def in the avatar chart. The answer: 1, the user's gems after it and the inventory id; else 0.
	/// </summary>
	private void RecycleAvatar(Session inSession, int inInvId)
	{
		User user = inSession.user;
		Avatar avatar = user.GetAvatar(inInvId);
		if (avatar == null || avatar == user.CurrentAvatar)
		{
			Send(inSession, "ak", "0");
			return;
		}
		Dictionary<string, string> row = Charts.Row("AvatarChart", avatar.defID);
		user.gems += row != null ? Charts.Int(row, "StoreRecycleValue") : 0;
		user.avatars.Remove(avatar);
		Log(user.name + " recycled avatar " + inInvId + ", gems now " + user.gems);
		Send(inSession, "ak", "1", user.gems.ToString(), inInvId.ToString());
	}

	#endregion

	#region Mini-games

	/// <summary>
	/// The horse race's mini-game: its riders race together after a lobby wait.
	/// </summary>
	private const string HORSE_RACE_ID = "29512";
	private const int RACE_LOBBY_MS = 1000;
	private const int RACE_MAX_RIDERS = 6;
	private const int RACE_AIS = 6;
	private const int RACE_START_X = 100;
	private const int RACE_RESULT_SECS = 5;

	/// <summary>
	/// One horse race: its riders by pid (their slot), the seed, the step each rider has reached
	/// ("ready", "intro"), the order they crossed the line in, and who has stopped.
	/// </summary>
	public class Race
	{
		public readonly Dictionary<Session, int> pids = new Dictionary<Session, int>();
		public readonly Dictionary<Session, string> steps = new Dictionary<Session, string>();
		public readonly List<int> crossed = new List<int>();
		public readonly HashSet<Session> stopped = new HashSet<Session>();
		public int seed;
		public bool started;
		public string sent = string.Empty;
		public Timer lobbyTimer;
	}

	private Race _raceLobby;
	private readonly Random _random = new Random();

	/// <summary>
	/// "mj": the player is in the mini-game; it gets a gem serial, and a horse race rider waits in
	/// the race's lobby.
	/// </summary>
	private void JoinMiniGame(Session inSession, string inMiniGameID)
	{
		LeaveMiniGame(inSession);
		inSession.miniGameID = inMiniGameID;
		Send(inSession, "mj", "1");
		IssueGemSerial(inSession);
		Log(inSession.user.name + " joined mini-game " + inMiniGameID);
		if (inMiniGameID == HORSE_RACE_ID)
		{
			if (_raceLobby == null)
			{
				Race race = new Race();
				race.seed = _random.Next(1, 1000000);
				race.lobbyTimer = new Timer(state => { lock (_accounts.sync) { StartRace(race); } }, null, RACE_LOBBY_MS, Timeout.Infinite);
				_raceLobby = race;
			}
			int pid = 0;
			while (_raceLobby.pids.ContainsValue(pid))
			{
				pid++;
			}
			_raceLobby.pids[inSession] = pid;
			inSession.race = _raceLobby;
			if (_raceLobby.pids.Count == RACE_MAX_RIDERS)
			{
				StartRace(_raceLobby);
			}
		}
	}

	/// <summary>
	/// The player leaves its mini-game; a rider's race goes on without it, and the others hear
	/// its pid ("ml").
	/// </summary>
	private void LeaveMiniGame(Session inSession)
	{
		LeavePvp(inSession);
		Race race = inSession.race;
		if (inSession.miniGameID != null)
		{
			Log(inSession.user.name + " left mini-game " + inSession.miniGameID);
		}
		inSession.miniGameID = null;
		inSession.race = null;
		if (race == null)
		{
			return;
		}
		int pid = race.pids[inSession];
		race.pids.Remove(inSession);
		race.steps.Remove(inSession);
		race.stopped.Remove(inSession);
		if (race.started)
		{
			foreach (Session rider in race.pids.Keys)
			{
				Send(rider, "ml", pid.ToString());
			}
			AdvanceRace(race);
		}
	}

	/// <summary>
	/// The lobby wait is over: each rider gets the race ("ms"): the rider count, pro mode, seed and
	/// start line, pid, sfs user id and name of each rider, then the AI count.
	/// </summary>
	private void StartRace(Race inRace)
	{
		if (inRace.started)
		{
			return;
		}
		inRace.started = true;
		inRace.lobbyTimer.Dispose();
		if (_raceLobby == inRace)
		{
			_raceLobby = null;
		}
		List<string> fields = new List<string>() { inRace.pids.Count.ToString(), "0", inRace.seed.ToString(), RACE_START_X.ToString() };
		foreach (KeyValuePair<Session, int> rider in inRace.pids)
		{
			fields.AddRange(new string[] { rider.Value.ToString(), rider.Key.sfsUserId.ToString(), rider.Key.user.name });
		}
		fields.Add(RACE_AIS.ToString());
		foreach (Session rider in inRace.pids.Keys)
		{
			Send(rider, "ms", fields.ToArray());
		}
		Log("race " + inRace.seed + ": ms to " + inRace.pids.Count + " riders");
	}

	/// <summary>
	/// "mm" from a rider: "ready" and "intro" mark its step; "pos" (one-based pid, x, speed, state)
	/// goes on to the others with the pid, and state 3 (crossed the line) or 4 (stopped) counts.
	/// </summary>
	private void RaceMessage(Session inSession, string[] inParams)
	{
		Race race = inSession.race;
		switch (inParams[1])
		{
			case "ready":
			case "intro":
				race.steps[inSession] = inParams[1];
				break;
			case "pos":
				int pid = int.Parse(inParams[2]) - 1;
				if (pid < 0 || pid >= RACE_MAX_RIDERS)
				{
					return;
				}
				int state = int.Parse(inParams[5]);
				foreach (Session rider in race.pids.Keys)
				{
					if (rider != inSession)
					{
						Send(rider, "mm", "pos", pid.ToString(), inParams[3], inParams[4], inParams[5]);
					}
				}
				if (state >= 3 && !race.crossed.Contains(pid))
				{
					race.crossed.Add(pid);
				}
				if (state >= 3)
				{
					Log("race " + race.seed + ": " + inSession.user.name + " pos " + string.Join(" ", inParams, 2, 4));
				}
				if (state == 4)
				{
					race.stopped.Add(inSession);
				}
				break;
		}
		AdvanceRace(race);
	}

	/// <summary>
	/// Moves the race on once every rider is there: all ready gives the intro ("ri": seed, rider
	/// count, pids); all through the intro gives the countdown and the start ("cs", "rs"); all
	/// stopped gives the results ("rr": seconds to the next race, rider count, then pid and place
	/// of the six AIs and of each rider).
	/// </summary>
	private void AdvanceRace(Race inRace)
	{
		if (inRace.pids.Count == 0 || !inRace.started)
		{
			return;
		}
		string next = null;
		List<string> fields = new List<string>();
		if (inRace.sent == string.Empty && AllRiders(inRace, rider => inRace.steps.ContainsKey(rider)))
		{
			next = "ri";
			fields.AddRange(new string[] { "ri", inRace.seed.ToString(), inRace.pids.Count.ToString() });
			foreach (int pid in inRace.pids.Values)
			{
				fields.Add(pid.ToString());
			}
		}
		else if (inRace.sent == "ri" && AllRiders(inRace, rider => inRace.steps[rider] == "intro"))
		{
			next = "rs";
			Broadcast(inRace, "mm", "cs");
			fields.Add("rs");
		}
		else if (inRace.sent == "rs" && AllRiders(inRace, rider => inRace.stopped.Contains(rider)))
		{
			next = "rr";
			fields.AddRange(RaceResults(inRace));
		}
		if (next != null)
		{
			inRace.sent = next;
			Broadcast(inRace, "mm", fields.ToArray());
			Log("race " + inRace.seed + ": " + string.Join(" ", fields));
		}
	}

	/// <summary>
	/// The places: the riders in the order they crossed the line, then the AIs that raced (those
	/// of the slots no rider takes) in slot order; an AI whose slot a rider takes did not race and
	/// is last.
	/// </summary>
	private static List<string> RaceResults(Race inRace)
	{
		List<int> places = new List<int>(inRace.crossed);
		places.RemoveAll(pid => !inRace.pids.ContainsValue(pid));
		List<int> ais = new List<int>();
		for (int pid = 0; pid < RACE_AIS; pid++)
		{
			if (!inRace.pids.ContainsValue(pid))
			{
				ais.Add(pid);
			}
		}
		List<string> fields = new List<string>() { "rr", RACE_RESULT_SECS.ToString(), inRace.pids.Count.ToString() };
		for (int pid = 0; pid < RACE_AIS; pid++)
		{
			fields.Add(pid.ToString());
			fields.Add(ais.Contains(pid) ? (places.Count + 1 + ais.IndexOf(pid)).ToString() : RACE_AIS.ToString());
		}
		foreach (int pid in inRace.pids.Values)
		{
			fields.Add(pid.ToString());
			fields.Add((places.IndexOf(pid) + 1).ToString());
		}
		return fields;
	}

	private static bool AllRiders(Race inRace, Predicate<Session> inTest)
	{
		foreach (Session rider in inRace.pids.Keys)
		{
			if (!inTest(rider))
			{
				return false;
			}
		}
		return true;
	}

	private void Broadcast(Race inRace, string inCmd, params string[] inFields)
	{
		foreach (Session rider in inRace.pids.Keys)
		{
			Send(rider, inCmd, inFields);
		}
	}

	/// <summary>
	/// "mg": an award of gems, hidden with the serial last issued and the user's id (as
	/// MinigameXtHandler.GiveGems makes it): gem count, game id and check. A whole, positive
	/// amount whose check holds is credited to the user; either way a new serial follows.
	/// </summary>
	private void CreditGems(Session inSession, string[] inParams)
	{
		int serial = inSession.gemSerial;
		int userId = inSession.user.id;
		int gems = int.Parse(inParams[0]) - (userId + 99) * 3 - (serial + 49) * 5;
		int game = int.Parse(inParams[1]) - (serial + 83) * 5;
		int amount = gems / 7 - 29;
		if (serial >= 0 && gems % 7 == 0 && game % 3 == 0 && amount > 0 && int.Parse(inParams[2]) == (serial + userId + amount) * 3 + amount * 3)
		{
			inSession.user.gems += amount;
			Log(inSession.user.name + " won " + amount + " gems in mini-game " + (game / 3 - 49) + ", has " + inSession.user.gems);
		}
		else
		{
			Log("mg refused for " + inSession.user.name + ": " + string.Join(" ", inParams));
		}
		IssueGemSerial(inSession);
	}

	/// <summary>
	/// "mg": the serial that the player's next gem award is hidden with.
	/// </summary>
	private void IssueGemSerial(Session inSession)
	{
		inSession.gemSerial = _gemSerial++;
		Send(inSession, "mg", inSession.gemSerial.ToString());
	}

	#endregion

	#region PVP games

	/// <summary>
	/// The player-against-player games, each played in a room of its level named after the host.
	/// </summary>
	private const string POPN_ID = "29516";
	private const string SCOOPED_ID = "29517";
	private const string BEST_DRESSED_ID = "21903";
	private static readonly Dictionary<string, string> PVP_LEVELS = new Dictionary<string, string>() { { POPN_ID, "PopN" }, { SCOOPED_ID, "Scooped" } };

	/// <summary>
	/// One match: the game, its players (the host in slot 0), the one who asked to play, whether it
	/// has started, the seed, each slot's score and who is ready or at the end of the round.
	/// </summary>
	public class Pvp
	{
		public string defID;
		public Session[] players;
		public Session inviter;
		public bool started;
		public int seed;
		public readonly int[] scores = new int[2];
		public readonly HashSet<Session> ready = new HashSet<Session>();
		public readonly HashSet<Session> over = new HashSet<Session>();
	}

	private readonly Dictionary<Session, Pvp> _pvps = new Dictionary<Session, Pvp>();

	/// <summary>
	/// Each player's best dressed entry: the outfit fields of its last "pi".
	/// </summary>
	private readonly Dictionary<string, string> _bestDressedEntries = new Dictionary<string, string>();

	/// <summary>
	/// "mcp": the player asks the host of a PVP game to play it; the host is invited ("mp" 0 with
	/// the asker's name and name status).
	/// </summary>
	private void InvitePvp(Session inSession, string inDefID, string inHostName)
	{
		User host = _accounts.GetUser(inHostName);
		if (!PVP_LEVELS.ContainsKey(inDefID) || host == null || host.session == null || host.session == inSession)
		{
			Log("no PVP " + inDefID + " with " + inHostName);
			return;
		}
		LeavePvp(inSession);
		LeavePvp(host.session);
		Pvp pvp = new Pvp();
		pvp.defID = inDefID;
		pvp.players = new Session[] { host.session, inSession };
		pvp.inviter = inSession;
		_pvps[host.session] = _pvps[inSession] = pvp;
		Send(host.session, "mp", inDefID, "0", inSession.user.name, inSession.user.nameStatus.ToString());
		Log(inSession.user.name + " asks " + inHostName + " to play " + inDefID);
	}

	/// <summary>
	/// "mp" on an invite: 0 from the invited player accepts and starts the match; 1 from it declines
	/// (the asker gets "mp" 3), from the asker cancels (the invited player gets "mp" 1).
	/// </summary>
	private void AnswerPvp(Session inSession, string inDefID, string inAnswer)
	{
		Pvp pvp;
		if (!_pvps.TryGetValue(inSession, out pvp) || pvp.started || pvp.defID != inDefID)
		{
			Log("no invite to answer for " + inSession.user.name);
			return;
		}
		Session other = Other(pvp, inSession);
		if (inAnswer == "0" && inSession != pvp.inviter)
		{
			StartPvp(pvp);
			return;
		}
		if (inAnswer == "1")
		{
			_pvps.Remove(inSession);
			_pvps.Remove(other);
			Send(other, "mp", inDefID, inSession == pvp.inviter ? "1" : "3");
			Log(inSession.user.name + (inSession == pvp.inviter ? " cancels" : " declines") + " the invite to " + inDefID);
		}
	}

	/// <summary>
	/// Both players go to the game's room (named after the host) and get a gem serial; Scooped's
	/// players then get the match ("ms": both ids, each slot's avatar and name, the seed).
	/// </summary>
	private void StartPvp(Pvp inPvp)
	{
		inPvp.started = true;
		inPvp.seed = _random.Next(1, 1000000);
		Session host = inPvp.players[0], joiner = inPvp.players[1];
		foreach (Session player in inPvp.players)
		{
			JoinRoom(player, PVP_LEVELS[inPvp.defID] + "|" + host.user.name);
			player.miniGameID = inPvp.defID;
			IssueGemSerial(player);
		}
		if (inPvp.defID == SCOOPED_ID)
		{
			foreach (Session player in inPvp.players)
			{
				Send(player, "ms", inPvp.defID, host.sfsUserId.ToString(), joiner.sfsUserId.ToString(),
					InvId(host), host.user.name, InvId(joiner), joiner.user.name, inPvp.seed.ToString());
			}
		}
		Log("PVP " + inPvp.defID + ": " + host.user.name + " against " + joiner.user.name + ", seed " + inPvp.seed);
	}

	/// <summary>
	/// "mm" in a match. Pop'n: "init" gets both slots (id, name, avatar); all "ready" starts the
	/// round with the seed; "score" (kind, value, balloon) counts (kinds 1 and 3 add, -1 takes
	/// away down to 0) and both hear the scorer's id and total and the other's total, the other
	/// also the balloon to remove; all "gameover" names the winning slot, or 2 for a tie. Scooped:
	/// all "ready" starts the race; "sc_click" and "sc_done" go on to the other player. Best
	/// dressed: "pi" is the player's entry.
	/// </summary>
	private void PvpMessage(Session inSession, string[] inParams)
	{
		Pvp pvp;
		if (inParams[0] == BEST_DRESSED_ID && inParams[1] == "pi")
		{
			_bestDressedEntries[inSession.user.name] = string.Join(" ", inParams, 2, inParams.Length - 2);
			Log("best dressed entry of " + inSession.user.name + ": " + _bestDressedEntries[inSession.user.name]);
			return;
		}
		if (!_pvps.TryGetValue(inSession, out pvp) || !pvp.started)
		{
			return;
		}
		int slot = Array.IndexOf(pvp.players, inSession);
		Session other = Other(pvp, inSession);
		switch (inParams[1])
		{
			case "init":
				Session host = pvp.players[0], joiner = pvp.players[1];
				Send(inSession, "mm", "init", host.sfsUserId.ToString(), host.user.name, InvId(host), joiner.sfsUserId.ToString(), joiner.user.name, InvId(joiner));
				break;
			case "ready":
				pvp.ready.Add(inSession);
				if (pvp.ready.Count == 2)
				{
					foreach (Session player in pvp.players)
					{
						Send(player, "mm", pvp.defID == POPN_ID ? new string[] { "start", pvp.seed.ToString() } : new string[] { "start" });
					}
				}
				break;
			case "score":
				int value = int.Parse(inParams[3]);
				if (inParams[2] == "1" || inParams[2] == "3")
				{
					pvp.scores[slot] += value;
				}
				else if (inParams[2] == "-1")
				{
					pvp.scores[slot] = Math.Max(0, pvp.scores[slot] - value);
				}
				string[] score = { "score", inSession.sfsUserId.ToString(), pvp.scores[slot].ToString(), "0", pvp.scores[1 - slot].ToString(), "-1" };
				Send(inSession, "mm", score);
				score[5] = inParams[4];
				Send(other, "mm", score);
				break;
			case "gameover":
				pvp.over.Add(inSession);
				if (pvp.over.Count == 2)
				{
					int winner = pvp.scores[0] > pvp.scores[1] ? 0 : pvp.scores[1] > pvp.scores[0] ? 1 : 2;
					foreach (Session player in pvp.players)
					{
						Send(player, "mm", "gameover", winner.ToString());
					}
					Log("PVP " + pvp.defID + ": scores " + pvp.scores[0] + " to " + pvp.scores[1]);
				}
				break;
			case "sc_click":
				Send(other, "mm", "sc_click", inParams[2]);
				break;
			case "sc_done":
				Send(other, "mm", "sc_done", inSession.sfsUserId.ToString());
				break;
		}
	}

	/// <summary>
	/// The player leaves its match or invite; once started, the other player hears it ("ml").
	/// </summary>
	private void LeavePvp(Session inSession)
	{
		Pvp pvp;
		if (!_pvps.TryGetValue(inSession, out pvp))
		{
			return;
		}
		_pvps.Remove(inSession);
		Session other = Other(pvp, inSession);
		if (!pvp.started)
		{
			_pvps.Remove(other);
		}
		else if (_pvps.ContainsKey(other))
		{
			Send(other, "ml", inSession.sfsUserId.ToString());
		}
	}

	private static Session Other(Pvp inPvp, Session inSession)
	{
		return inPvp.players[0] == inSession ? inPvp.players[1] : inPvp.players[0];
	}

	private static string InvId(Session inSession)
	{
		return inSession.user.CurrentAvatar != null ? inSession.user.CurrentAvatar.invId.ToString() : "0";
	}

	#endregion
}
