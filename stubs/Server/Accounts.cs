// Stands in for the game's account store, which its web API and game server share: the users
// with their avatars and user vars, the tokens that the web login hands out, the redemption codes
// and the developer logins. Read from the data file (users.json) at the start; every change is
// kept in memory only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;

/// <summary>
/// One avatar of a user: its inventory id, def, name and look (the def ids of its colours, pattern
/// and eyes).
/// </summary>
public class Avatar
{
	public int invId;
	public string defID = string.Empty;
	public string name = string.Empty;
	public string colorBody1 = string.Empty;
	public string colorBody2 = string.Empty;
	public string colorPattern = string.Empty;
	public string colorEye = string.Empty;
	public string pattern = string.Empty;
	public string eye = string.Empty;
	public bool eyelashes;

	/// <summary>
	/// The def and the look in the order the client's avatar messages carry them: def, body colour
	/// 1 and 2, pattern colour, eye colour, pattern, eyes, eyelashes ("1" or "0").
	/// </summary>
	public string[] Look()
	{
		return new string[] { defID, colorBody1, colorBody2, colorPattern, colorEye, pattern, eye, eyelashes ? "1" : "0" };
	}
}

/// <summary>
/// An item a user owns: its inventory id, def and four colour ids; a den item also keeps whether it
/// is placed in the den and where (the packed x, y, z and rotation the client sends), a clothing
/// item the inventory ids of the avatars that wear it on land and in the ocean.
/// </summary>
public class Item
{
	public int invId;
	public string defID;
	public string[] colors = { "0", "0", "0", "0" };
	public bool inUse;
	public string[] place = { "0", "0", "0", "0" };
	public readonly HashSet<int> wornOnLand = new HashSet<int>();
	public readonly HashSet<int> wornInOcean = new HashSet<int>();
}

/// <summary>
/// A gift waiting for a user: its id, the inventory type of what it gives (as the client numbers
/// it), the def and colours of an item or the amount of gems, and where it came from.
/// </summary>
public class Gift
{
	public int id;
	public int type;
	public string defID = "0";
	public string[] colors = { "0", "0", "0", "0" };
	public int amount;
	public int fromType;
}

/// <summary>
/// One game account.
/// </summary>
public class User
{
	public int id;
	public string name;
	/// <summary>
	/// The plain password from the data file; null for an account registered through the game
	/// server, which keeps the hash key and the hash the client sent instead.
	/// </summary>
	public string password;
	public string passwordKey;
	public string passwordHash;
	/// <summary>
	/// The parent's e-mail address; empty when none is known.
	/// </summary>
	public string email = string.Empty;
	public bool guest;
	public bool suspended;
	public bool disabled;
	/// <summary>
	/// Days until the account expires (hasExpiry): positive while expiring, negative once expired.
	/// </summary>
	public bool hasExpiry;
	public int expiryInDays;
	public int nameStatus = 2;
	public int language;
	public int gems;
	public int sapphires;
	public bool canTypeChat = true;
	public bool denPrivate;
	public int numLogins;
	public List<Avatar> avatars = new List<Avatar>();
	public int avatarInvId;
	public Dictionary<string, int> userVars = new Dictionary<string, int>();
	public int maxDenItems = 100;
	/// <summary>
	/// The user's den rooms: inventory id to den def id; activeDenRoomInvId is the one the den shows.
	/// </summary>
	public Dictionary<int, string> denRooms = new Dictionary<int, string>();
	public int activeDenRoomInvId;
	public List<Item> denItems = new List<Item>();
	public List<Item> avatarItems = new List<Item>();
	public List<Gift> gifts = new List<Gift>();
	/// <summary>
	/// Trading and gifting are suspended for this user.
	/// </summary>
	public bool tradeSuspended;
	/// <summary>
	/// The token a saved login uses on the web API (game_auth_token); kept across logins.
	/// </summary>
	public string webToken;
	/// <summary>
	/// The token the game-server login takes as its password; a new one at every web login.
	/// </summary>
	public string gameToken;
	/// <summary>
	/// The game-server connection the user is logged in on; null while offline.
	/// </summary>
	public GameServer.Session session;

	/// <summary>
	/// The avatar with avatarInvId, else the first; null for a user without avatars.
	/// </summary>
	public Avatar CurrentAvatar
	{
		get
		{
			Avatar avatar = GetAvatar(avatarInvId);
			return (avatar != null || avatars.Count == 0) ? avatar : avatars[0];
		}
	}

	public Avatar GetAvatar(int inInvId)
	{
		return avatars.Find(avatar => avatar.invId == inInvId);
	}

	public bool CheckPassword(string inPassword)
	{
		if (password != null)
		{
			return password == inPassword;
		}
		return passwordHash != null && Accounts.Md5Hex(passwordKey + inPassword) == passwordHash;
	}
}

/// <summary>
/// A code that can be redeemed once, for gems.
/// </summary>
public class Code
{
	public string code;
	public int gems;
	public bool redeemed;
}

/// <summary>
/// The server's state: the settings, users, codes and developers of the data file, as changed
/// since the start. Callers hold sync while they read or change it.
/// </summary>
public class Accounts
{
	public readonly object sync = new object();

	/// <summary>
	/// The client version the server accepts; empty accepts any.
	/// </summary>
	public string clientVersion = string.Empty;
	/// <summary>
	/// While set, the web API answers that no game server is available.
	/// </summary>
	public bool maintenance;
	public int chartVersion;
	public int shard = 1;
	public int maxRoomUsers = 20;
	/// <summary>
	/// The levels that have rooms: level def name to level def id.
	/// </summary>
	public readonly Dictionary<string, string> levels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	/// <summary>
	/// The level each den is played in: den def id to level def id.
	/// </summary>
	public readonly Dictionary<string, string> dens = new Dictionary<string, string>();
	/// <summary>
	/// How a user var changes (0 any value, 1 counter, 2 bit field, 3 highest score); a var not
	/// listed takes any value.
	/// </summary>
	public readonly Dictionary<string, int> userVarTypes = new Dictionary<string, int>();

	private readonly Dictionary<string, User> _usersByName = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
	private readonly Dictionary<string, Code> _codes = new Dictionary<string, Code>(StringComparer.OrdinalIgnoreCase);
	private readonly Dictionary<string, string> _developers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	private int _nextUserId = 1;

	#region Data file

	public static Accounts Load(string inPath)
	{
		JsonData data = JsonMapper.ToObject(File.ReadAllText(inPath));
		Accounts accounts = new Accounts();
		accounts.clientVersion = ReadString(data, "clientVersion", accounts.clientVersion);
		accounts.maintenance = ReadBool(data, "maintenance", false);
		accounts.chartVersion = ReadInt(data, "chartVersion", 0);
		accounts.shard = ReadInt(data, "shard", accounts.shard);
		accounts.maxRoomUsers = ReadInt(data, "maxRoomUsers", accounts.maxRoomUsers);
		foreach (string key in Keys(data, "levels"))
		{
			accounts.levels[key] = (string)data["levels"][key];
		}
		foreach (string key in Keys(data, "dens"))
		{
			accounts.dens[key] = (string)data["dens"][key];
		}
		foreach (string key in Keys(data, "userVarTypes"))
		{
			accounts.userVarTypes[key] = (int)data["userVarTypes"][key];
		}
		foreach (JsonData entry in Items(data, "users"))
		{
			accounts.Add(accounts.ReadUser(entry));
		}
		foreach (JsonData entry in Items(data, "codes"))
		{
			Code code = new Code();
			code.code = (string)entry["code"];
			code.gems = ReadInt(entry, "gems", 0);
			code.redeemed = ReadBool(entry, "redeemed", false);
			accounts._codes[code.code] = code;
		}
		foreach (JsonData entry in Items(data, "developers"))
		{
			accounts._developers[(string)entry["name"]] = (string)entry["password"];
		}
		return accounts;
	}

	private User ReadUser(JsonData inEntry)
	{
		User user = new User();
		user.id = ReadInt(inEntry, "id", 0);
		user.name = (string)inEntry["name"];
		user.password = ReadString(inEntry, "password", null);
		user.email = ReadString(inEntry, "email", user.email);
		user.guest = ReadBool(inEntry, "guest", false);
		user.suspended = ReadBool(inEntry, "suspended", false);
		user.disabled = ReadBool(inEntry, "disabled", false);
		user.hasExpiry = inEntry.ContainsKey("expiryInDays");
		user.expiryInDays = ReadInt(inEntry, "expiryInDays", 0);
		user.nameStatus = ReadInt(inEntry, "nameStatus", user.nameStatus);
		user.language = ReadInt(inEntry, "language", 0);
		user.gems = ReadInt(inEntry, "gems", 0);
		user.sapphires = ReadInt(inEntry, "sapphires", 0);
		user.canTypeChat = ReadBool(inEntry, "canTypeChat", true);
		user.webToken = ReadString(inEntry, "token", null);
		foreach (JsonData entry in Items(inEntry, "avatars"))
		{
			Avatar avatar = ReadAvatar(entry, DefaultAvatar(ReadString(entry, "defID", string.Empty)));
			avatar.invId = ReadInt(entry, "invId", user.avatars.Count + 1);
			avatar.name = ReadString(entry, "name", string.Empty);
			user.avatars.Add(avatar);
		}
		user.avatarInvId = ReadInt(inEntry, "avatarInvId", user.avatars.Count > 0 ? user.avatars[0].invId : 0);
		foreach (string key in Keys(inEntry, "userVars"))
		{
			user.userVars[key] = (int)inEntry["userVars"][key];
		}
		user.maxDenItems = ReadInt(inEntry, "maxDenItems", user.maxDenItems);
		foreach (string key in Keys(inEntry, "denRooms"))
		{
			user.denRooms[int.Parse(key)] = (string)inEntry["denRooms"][key];
		}
		user.activeDenRoomInvId = ReadInt(inEntry, "activeDenRoomInvId", 0);
		user.denItems = ReadItems(inEntry, "denItems");
		user.avatarItems = ReadItems(inEntry, "avatarItems");
		foreach (JsonData entry in Items(inEntry, "gifts"))
		{
			Gift gift = new Gift();
			gift.id = ReadInt(entry, "id", 0);
			gift.type = ReadInt(entry, "type", 0);
			gift.defID = ReadString(entry, "defID", gift.defID);
			gift.colors = ReadColors(entry, gift.colors);
			gift.amount = ReadInt(entry, "amount", 0);
			gift.fromType = ReadInt(entry, "fromType", 0);
			user.gifts.Add(gift);
		}
		user.tradeSuspended = ReadBool(inEntry, "tradeSuspended", false);
		return user;
	}

	/// <summary>
	/// The items listed under inKey: "invId", "defID" and "colors" (four colour def ids) each, and
	/// "worn": the avatars wearing a clothing item on land.
	/// </summary>
	private static List<Item> ReadItems(JsonData inData, string inKey)
	{
		List<Item> items = new List<Item>();
		foreach (JsonData entry in Items(inData, inKey))
		{
			Item item = new Item();
			item.invId = ReadInt(entry, "invId", items.Count + 1);
			item.defID = ReadString(entry, "defID", string.Empty);
			item.colors = ReadColors(entry, item.colors);
			foreach (JsonData worn in Items(entry, "worn"))
			{
				item.wornOnLand.Add((int)worn);
			}
			items.Add(item);
		}
		return items;
	}

	private static string[] ReadColors(JsonData inData, string[] inDefault)
	{
		if (!inData.ContainsKey("colors"))
		{
			return inDefault;
		}
		string[] colors = new string[4];
		for (int i = 0; i < 4; i++)
		{
			colors[i] = (string)inData["colors"][i];
		}
		return colors;
	}

	/// <summary>
	/// The def and the look of inEntry; what it leaves out is inDefault's.
	/// </summary>
	private static Avatar ReadAvatar(JsonData inEntry, Avatar inDefault)
	{
		Avatar avatar = new Avatar();
		avatar.defID = ReadString(inEntry, "defID", inDefault.defID);
		avatar.colorBody1 = ReadString(inEntry, "colorBody1", inDefault.colorBody1);
		avatar.colorBody2 = ReadString(inEntry, "colorBody2", inDefault.colorBody2);
		avatar.colorPattern = ReadString(inEntry, "colorPattern", inDefault.colorPattern);
		avatar.colorEye = ReadString(inEntry, "colorEye", inDefault.colorEye);
		avatar.pattern = ReadString(inEntry, "pattern", inDefault.pattern);
		avatar.eye = ReadString(inEntry, "eye", inDefault.eye);
		avatar.eyelashes = ReadBool(inEntry, "eyelashes", inDefault.eyelashes);
		return avatar;
	}

	/// <summary>
	/// A new avatar of the def, in the def's default look of the avatar chart: its four default
	/// colours, pattern, eyes and eyelashes (an unknown def: an empty look).
	/// </summary>
	private static Avatar DefaultAvatar(string inDefID)
	{
		Avatar avatar = new Avatar() { defID = inDefID };
		Dictionary<string, string> row = Charts.Row("AvatarChart", inDefID);
		if (row != null)
		{
			string[] colors = row["DefaultColor"].Split('&');
			if (colors.Length == 4)
			{
				avatar.colorBody1 = colors[0];
				avatar.colorBody2 = colors[1];
				avatar.colorPattern = colors[2];
				avatar.colorEye = colors[3];
			}
			avatar.pattern = row["DefaultPatternRef"];
			avatar.eye = row["DefaultEyeRef"];
			avatar.eyelashes = Charts.Int(row, "DefaultEyeLashes") == 1;
		}
		return avatar;
	}

	private static IEnumerable<string> Keys(JsonData inData, string inKey)
	{
		return inData.ContainsKey(inKey) ? inData[inKey].Keys : new string[0];
	}

	private static IEnumerable<JsonData> Items(JsonData inData, string inKey)
	{
		List<JsonData> items = new List<JsonData>();
		if (inData.ContainsKey(inKey))
		{
			for (int i = 0; i < inData[inKey].Count; i++)
			{
				items.Add(inData[inKey][i]);
			}
		}
		return items;
	}

	private static string ReadString(JsonData inData, string inKey, string inDefault)
	{
		return inData.ContainsKey(inKey) ? (string)inData[inKey] : inDefault;
	}

	private static int ReadInt(JsonData inData, string inKey, int inDefault)
	{
		return inData.ContainsKey(inKey) ? (int)inData[inKey] : inDefault;
	}

	private static bool ReadBool(JsonData inData, string inKey, bool inDefault)
	{
		return inData.ContainsKey(inKey) ? (bool)inData[inKey] : inDefault;
	}

	#endregion

	#region Users

	public User GetUser(string inName)
	{
		User user;
		return (inName != null && _usersByName.TryGetValue(inName, out user)) ? user : null;
	}

	public User GetUserById(int inId)
	{
		foreach (User user in _usersByName.Values)
		{
			if (user.id == inId)
			{
				return user;
			}
		}
		return null;
	}

	private void Add(User inUser)
	{
		if (inUser.id <= 0)
		{
			inUser.id = _nextUserId;
		}
		_nextUserId = Math.Max(_nextUserId, inUser.id + 1);
		_usersByName[inUser.name] = inUser;
	}

	/// <summary>
	/// A new guest account, named "guest-" and its id (guest names hold a '-', which registered
	/// names never do), with one avatar of the def, in its default look, and the three name parts,
	/// and a web token.
	/// </summary>
	public User CreateGuest(string inAvatarDefID, string inName1, string inName2, string inName3)
	{
		User user = new User();
		user.id = _nextUserId;
		user.name = "guest-" + user.id;
		user.guest = true;
		user.avatarInvId = AddAvatar(user, inAvatarDefID, inName1, inName2, inName3).invId;
		user.webToken = NewToken();
		Add(user);
		return user;
	}

	/// <summary>
	/// A new avatar of the user's, of the def in its default look, named from its three name parts
	/// ("n1|n2|n3"), with the next free inventory id.
	/// </summary>
	public Avatar AddAvatar(User inUser, string inDefID, string inName1, string inName2, string inName3)
	{
		Avatar avatar = DefaultAvatar(inDefID);
		foreach (Avatar owned in inUser.avatars)
		{
			avatar.invId = Math.Max(avatar.invId, owned.invId);
		}
		avatar.invId++;
		avatar.name = inName1 + "|" + inName2 + "|" + inName3;
		inUser.avatars.Add(avatar);
		return avatar;
	}

	public void Rename(User inUser, string inNewName)
	{
		_usersByName.Remove(inUser.name);
		inUser.name = inNewName;
		_usersByName[inNewName] = inUser;
	}

	/// <summary>
	/// A name a player may register: 3 to 20 letters, digits or '_'.
	/// </summary>
	public static bool IsNameValid(string inName)
	{
		if (inName == null || inName.Length < 3 || inName.Length > 20)
		{
			return false;
		}
		foreach (char c in inName)
		{
			if (!char.IsLetterOrDigit(c) && c != '_')
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Three free names made from inName and a number.
	/// </summary>
	public List<string> SuggestNames(string inName)
	{
		List<string> names = new List<string>();
		for (int n = 1; names.Count < 3; n++)
		{
			if (GetUser(inName + n) == null)
			{
				names.Add(inName + n);
			}
		}
		return names;
	}

	/// <summary>
	/// The var's value after a change of inValue, by its type: any value replaces, a counter adds,
	/// a bit field sets bit inValue, a highest score keeps the higher.
	/// </summary>
	public int ApplyUserVar(string inDefID, int inCurrent, int inValue)
	{
		int type;
		userVarTypes.TryGetValue(inDefID, out type);
		switch (type)
		{
			case 1:
				return inCurrent + inValue;
			case 2:
				return inCurrent | (1 << inValue);
			case 3:
				return Math.Max(inCurrent, inValue);
			default:
				return inValue;
		}
	}

	#endregion

	#region Codes and developers

	public Code GetCode(string inCode)
	{
		Code code;
		return _codes.TryGetValue(inCode, out code) ? code : null;
	}

	/// <summary>
	/// Whether inPasswordHash is the lowercase hex SHA-1 of the developer's password.
	/// </summary>
	public bool CheckDeveloper(string inName, string inPasswordHash)
	{
		string password;
		if (inName == null || !_developers.TryGetValue(inName, out password))
		{
			return false;
		}
		return Hex(SHA1.HashData(Encoding.UTF8.GetBytes(password))) == inPasswordHash;
	}

	#endregion

	public static string NewToken()
	{
		return Guid.NewGuid().ToString("N");
	}

	public static string Md5Hex(string inText)
	{
		return Hex(MD5.HashData(Encoding.UTF8.GetBytes(inText)));
	}

	private static string Hex(byte[] inBytes)
	{
		StringBuilder sb = new StringBuilder();
		foreach (byte b in inBytes)
		{
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}
}
