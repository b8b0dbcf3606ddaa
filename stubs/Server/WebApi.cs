// Stands in for the game's web API (and the web services' code redemption): HTTP on 127.0.0.1,
// the endpoints that the client's NetworkManager calls, with the methods, form fields and query
// arguments it sends, answering with the status codes and JSON fields it reads. The base URL of
// the web API and of the web services both lead to this server's root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

public class WebApi
{
	private readonly Accounts _accounts;
	private readonly int _gamePort;
	private readonly HttpListener _listener = new HttpListener();

	public int Port { get; private set; }

	/// <summary>
	/// inPort 0 takes a free port.
	/// </summary>
	public WebApi(Accounts inAccounts, int inGamePort, int inPort)
	{
		_accounts = inAccounts;
		_gamePort = inGamePort;
		Port = (inPort != 0) ? inPort : FreePort();
	}

	private static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	#region Serving

	public void Start()
	{
		_listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
		_listener.Start();
		Thread thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Start();
	}

	public void Stop()
	{
		_listener.Close();
	}

	private void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = _listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				Handle(context);
			}
			catch (Exception e)
			{
				Log("error: " + e);
				try
				{
					context.Response.Abort();
				}
				catch (Exception)
				{
				}
			}
		}
	}

	private void Handle(HttpListenerContext inContext)
	{
		HttpListenerRequest request = inContext.Request;
		string body;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
		{
			body = reader.ReadToEnd();
		}
		// The query's arguments and the form's fields, read alike.
		Dictionary<string, string> args = ParseArgs(request.Url.Query.TrimStart('?'));
		foreach (KeyValuePair<string, string> field in ParseArgs(body))
		{
			args[field.Key] = field.Value;
		}
		List<string> path = new List<string>();
		foreach (string segment in request.Url.AbsolutePath.Split('/'))
		{
			if (segment.Length > 0)
			{
				path.Add(Uri.UnescapeDataString(segment));
			}
		}

		int status;
		string text;
		lock (_accounts.sync)
		{
			status = Route(request.HttpMethod, path, args, out text);
		}
		Log(request.HttpMethod + " " + request.Url.AbsolutePath + " -> " + status);

		byte[] bytes = Encoding.UTF8.GetBytes(text);
		inContext.Response.StatusCode = status;
		inContext.Response.ContentType = text.StartsWith("{") ? "application/json" : "text/plain";
		inContext.Response.ContentLength64 = bytes.Length;
		inContext.Response.OutputStream.Write(bytes, 0, bytes.Length);
		inContext.Response.Close();
	}

	private static Dictionary<string, string> ParseArgs(string inText)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		foreach (string pair in inText.Split('&'))
		{
			if (pair.Length == 0)
			{
				continue;
			}
			int equals = pair.IndexOf('=');
			string key = (equals < 0) ? pair : pair.Substring(0, equals);
			string value = (equals < 0) ? string.Empty : pair.Substring(equals + 1);
			args[Unescape(key)] = Unescape(value);
		}
		return args;
	}

	private static string Unescape(string inText)
	{
		return Uri.UnescapeDataString(inText.Replace('+', ' '));
	}

	private static string Arg(Dictionary<string, string> inArgs, string inKey)
	{
		string value;
		return inArgs.TryGetValue(inKey, out value) ? value : string.Empty;
	}

	private static void Log(string inText)
	{
		Console.Error.WriteLine("[web] " + inText);
	}

	#endregion

	#region Endpoints

	/// <summary>
	/// Answers the request: returns the status code and sets the body.
	/// </summary>
	private int Route(string inMethod, List<string> inPath, Dictionary<string, string> inArgs, out string outBody)
	{
		string name = (inPath.Count > 0) ? inPath[0] : string.Empty;
		string method = null;
		int status = 404;
		outBody = "Not found";
		if (name == "login" && inPath.Count == 1)
		{
			method = "POST";
			status = Login(inArgs, out outBody);
		}
		else if (name == "game_auth_token" && inPath.Count == 3)
		{
			method = "GET";
			status = GameAuthToken(inPath[1], inPath[2], inArgs, out outBody);
		}
		else if (name == "available_game_servers")
		{
			method = "GET";
			JsonData reply = new JsonData();
			reply["game_server"] = GameServerInfo(inArgs);
			outBody = reply.ToJson();
			status = 200;
		}
		else if (name == "password_reset" && inPath.Count == 1)
		{
			method = "POST";
			status = PasswordReset(Arg(inArgs, "screen_name"), Arg(inArgs, "email"), out outBody);
		}
		else if (name == "developer_login" && inPath.Count == 1)
		{
			method = "POST";
			status = DeveloperLogin(Arg(inArgs, "username"), Arg(inArgs, "password"), out outBody);
		}
		else if (name == "game_account" && inPath.Count == 4 && inPath[2] == "resend_activation_email")
		{
			method = "POST";
			status = ResendParentEmail(inPath[1], out outBody);
		}
		else if (name == "game_account" && inPath.Count == 4 && inPath[2] == "user")
		{
			method = "PUT";
			status = UpdateParentEmail(inPath[1], inPath[3], Arg(inArgs, "token"), out outBody);
		}
		else if (name == "code_service" && inPath.Count == 4 && inPath[1] == "codes" && inPath[3] == "redeem")
		{
			method = "POST";
			status = RedeemCode(inPath[2], Arg(inArgs, "user_id"), out outBody);
		}
		if (method != null && method != inMethod)
		{
			outBody = "Method not allowed";
			return 405;
		}
		return status;
	}

	/// <summary>
	/// This server's game server; in maintenance, or for a client version other than the one
	/// accepted, an "err" instead, which the client takes as no game server available.
	/// </summary>
	private JsonData GameServerInfo(Dictionary<string, string> inArgs)
	{
		JsonData gameServer = new JsonData();
		string clientVersion = Arg(inArgs, "client_version");
		if (_accounts.maintenance)
		{
			gameServer["err"] = "maintenance";
		}
		else if (clientVersion.Length > 0 && _accounts.clientVersion.Length > 0 && clientVersion != _accounts.clientVersion)
		{
			gameServer["err"] = "client version " + clientVersion + " is not supported";
		}
		else
		{
			gameServer["smartfoxServer"] = "127.0.0.1:" + _gamePort;
			gameServer["blueboxServer"] = "127.0.0.1:" + _gamePort;
		}
		return gameServer;
	}

	/// <summary>
	/// The login reply: the game server, a new game auth token and the web auth token, the user's
	/// parent e-mail, its days to expiry when it has some (negative: expired), and "domains" when
	/// it has no avatar yet.
	/// </summary>
	private string LoginReply(User inUser, Dictionary<string, string> inArgs)
	{
		JsonData reply = new JsonData();
		reply["game_server"] = GameServerInfo(inArgs);
		if (inUser.webToken == null)
		{
			inUser.webToken = Accounts.NewToken();
		}
		inUser.gameToken = Accounts.NewToken();
		reply["game_auth_token"] = inUser.gameToken;
		reply["web_auth_token"] = inUser.webToken;
		JsonData profile = new JsonData();
		profile["screen_name"] = inUser.name;
		profile["email"] = inUser.email;
		reply["user"] = profile;
		if (inUser.hasExpiry)
		{
			reply["expiry_in_days"] = inUser.expiryInDays;
		}
		if (inUser.avatars.Count == 0)
		{
			JsonData domains = new JsonData();
			domains.Add("mobile");
			reply["domains"] = domains;
		}
		return reply.ToJson();
	}

	/// <summary>
	/// POST login (screen_name, password, client_version, ...): 404 unknown name, 403 wrong
	/// password, 401 suspended, 409 disabled, 406 already logged in, else 200.
	/// </summary>
	private int Login(Dictionary<string, string> inArgs, out string outBody)
	{
		User user = _accounts.GetUser(Arg(inArgs, "screen_name"));
		int status = 200;
		outBody = string.Empty;
		if (user == null)
		{
			status = 404;
			outBody = "Game account not found";
		}
		else if (!user.CheckPassword(Arg(inArgs, "password")))
		{
			status = 403;
			outBody = "Invalid password";
		}
		else if (user.suspended)
		{
			status = 401;
			outBody = "Account is suspended";
		}
		else if (user.disabled)
		{
			status = 409;
			outBody = "Account is disabled";
		}
		else if (user.session != null)
		{
			status = 406;
			outBody = "Already logged in";
		}
		else
		{
			outBody = LoginReply(user, inArgs);
		}
		return status;
	}

	/// <summary>
	/// GET game_auth_token/{name}/{web auth token}: as the login, for a saved token; 404 when the
	/// token is not the user's.
	/// </summary>
	private int GameAuthToken(string inUserName, string inToken, Dictionary<string, string> inArgs, out string outBody)
	{
		User user = _accounts.GetUser(inUserName);
		if (user == null || user.webToken == null || user.webToken != inToken)
		{
			outBody = "Token expired";
			return 404;
		}
		if (user.suspended)
		{
			outBody = "Account is suspended";
			return 401;
		}
		if (user.disabled)
		{
			outBody = "Account is disabled";
			return 409;
		}
		outBody = LoginReply(user, inArgs);
		return 200;
	}

	/// <summary>
	/// POST password_reset (screen_name, email): 200 when the e-mail is the account's parent
	/// e-mail, 404 "Game account not found", else 400.
	/// </summary>
	private int PasswordReset(string inUserName, string inEmail, out string outBody)
	{
		User user = _accounts.GetUser(inUserName);
		if (user == null)
		{
			outBody = "Game account not found";
			return 404;
		}
		if (user.email.Length == 0 || !user.email.Equals(inEmail, StringComparison.OrdinalIgnoreCase))
		{
			outBody = "Email does not match";
			return 400;
		}
		Log("password reset mail for " + user.name + " to " + user.email);
		outBody = "Password reset email sent";
		return 200;
	}

	/// <summary>
	/// POST developer_login (username, password as hex SHA-1): 200 with a release candidate token
	/// as the whole body, else 401.
	/// </summary>
	private int DeveloperLogin(string inUserName, string inPasswordHash, out string outBody)
	{
		if (!_accounts.CheckDeveloper(inUserName, inPasswordHash))
		{
			outBody = "Invalid developer login";
			return 401;
		}
		outBody = Accounts.NewToken();
		return 200;
	}

	/// <summary>
	/// POST game_account/{name}/resend_activation_email/{domain}: 200 when the account has a parent
	/// e-mail, 400 when not, 404 for an unknown name.
	/// </summary>
	private int ResendParentEmail(string inUserName, out string outBody)
	{
		User user = _accounts.GetUser(inUserName);
		if (user == null)
		{
			outBody = "Game account not found";
			return 404;
		}
		if (user.email.Length == 0)
		{
			outBody = "No parent email";
			return 400;
		}
		Log("activation mail for " + user.name + " to " + user.email);
		outBody = "Activation email sent";
		return 200;
	}

	/// <summary>
	/// PUT game_account/{name}/user/{email} (token): the account's parent e-mail becomes the one
	/// given, when the token is the account's web auth token (else 401); 400 for an address
	/// without '@', 404 for an unknown name.
	/// </summary>
	private int UpdateParentEmail(string inUserName, string inEmail, string inToken, out string outBody)
	{
		User user = _accounts.GetUser(inUserName);
		if (user == null)
		{
			outBody = "Game account not found";
			return 404;
		}
		if (user.webToken == null || user.webToken != inToken)
		{
			outBody = "Invalid token";
			return 401;
		}
		if (!inEmail.Contains("@"))
		{
			outBody = "Invalid email";
			return 400;
		}
		user.email = inEmail;
		Log("parent email of " + user.name + " is now " + inEmail);
		JsonData reply = new JsonData();
		reply["screen_name"] = user.name;
		reply["email"] = user.email;
		outBody = reply.ToJson();
		return 200;
	}

	/// <summary>
	/// POST code_service/codes/{code}/redeem (user_id): the code's gems go to the account, once;
	/// 404 for an unknown code, 422 for one already redeemed, 400 for an unknown user.
	/// </summary>
	private int RedeemCode(string inCode, string inUserId, out string outBody)
	{
		Code code = _accounts.GetCode(inCode);
		if (code == null)
		{
			outBody = "Code not found";
			return 404;
		}
		if (code.redeemed)
		{
			outBody = "Code already redeemed";
			return 422;
		}
		int userId;
		User user = int.TryParse(inUserId, out userId) ? _accounts.GetUserById(userId) : null;
		if (user == null)
		{
			outBody = "Unknown user";
			return 400;
		}
		code.redeemed = true;
		user.gems += code.gems;
		Log(user.name + " redeemed " + code.code + " for " + code.gems + " gems");
		JsonData reply = new JsonData();
		reply["code"] = code.code;
		reply["gems"] = code.gems;
		reply["balance"] = user.gems;
		outBody = reply.ToJson();
		return 200;
	}

	#endregion
}
