using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

/// <summary>
/// The connection to the game server: TCP to the environment's game-server address and port, one
/// UTF-8 text message per line. Lines are read on a thread of their own and handled in MUpdate.
/// </summary>
/// <remarks>
/// Server to client:
///   "%sys%key%hashKey%" - once, when the connection is made; the connection counts as made then.
///   "%xt%cmd%roomId%field%...%" - an extension message, handed to
///     NetworkManager.OnStrMessageReceived as [cmd, roomId, field, ...].
///   "{...}" - a JSON extension message with "_cmd", handed to NetworkManager.OnJsonMsgReceived. The
///     login reply is {"_cmd":"login","status":LoginStatus,"params":{the login params}}, params on
///     success in the game zone only (UserInfo.Load lists them; jamaaTime is the server's time in
///     seconds since 2015-01-01 UTC).
/// Client to server:
///   "%sys%login%zone%userName%password%" - the login; the reply is the JSON login message.
///   "%sys%ka%" - keep-alive, after KEEP_ALIVE_SECONDS without a request that restarts it.
///   "%xt%ext%cmd%roomId%param%...%" - an extension request; ext is "world", or "account" for the
///     account zone's requests.
///   "%pub%roomId%toUserId%message%" - a raw message for the room, or for one user (-1: everyone).
/// </remarks>
public class RealServerManager : SingletonManagerBase<RealServerManager>
{
	public const string ACCOUNT_ZONE = "fensanorAccountZone";
	public const int INIT_ROOM_ID = -1;
	private const float KEEP_ALIVE_SECONDS = 60f;

	/// <summary>
	/// One TCP connection and the lines its reader thread has received.
	/// </summary>
	private class Connection
	{
		public TcpClient client = new TcpClient();
		public Task connectTask;
		public StreamWriter writer;
		public bool started;
		public volatile bool closed;
		public readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
	}

	public bool IsConnected { get; private set; }
	public bool IsLoggedIn { get; set; }
	public string ServerIP { get; private set; }
	/// <summary>
	/// The key the server sent for this connection; passwords are hashed with it (SBCrypto).
	/// </summary>
	public string HashKey { get; private set; }
	public int UserID { get; private set; }

	private ServerEnvironment _environment;
	private Connection _connection;
	private string _zone;
	private int _roomId = INIT_ROOM_ID;
	private float _lastRequestTime;

	public override IEnumerator Init()
	{
		MessageDispatcher.AddListener("Network.rj", OnJoinRoom);
		yield break;
	}

	public override void MOnDestroy()
	{
		MessageDispatcher.RemoveListener("Network.rj", OnJoinRoom);
		Close();
	}

	#region Connection

	public void SetServerConfig(ServerEnvironment inEnvironment)
	{
		_environment = inEnvironment;
		ServerIP = inEnvironment.sfsURL;
	}

	/// <summary>
	/// The next Connect goes to this address instead.
	/// </summary>
	public void SwitchServerNode(string inServerIP)
	{
		ServerIP = inServerIP;
	}

	/// <summary>
	/// Starts connecting to ServerIP on the environment's port, or on the port ServerIP names
	/// ("host:port"); "Network.OnSfsConnected" tells the outcome.
	/// </summary>
	public void Connect()
	{
		Close();
		HashKey = null;
		string host = ServerIP;
		int port = _environment.sfsPort;
		int colon = host.LastIndexOf(':');
		if (colon >= 0)
		{
			port = int.Parse(host.Substring(colon + 1));
			host = host.Substring(0, colon);
		}
		_connection = new Connection();
		if (_environment.debug) { Log("Connect " + host + ":" + port); }
		_connection.connectTask = _connection.client.ConnectAsync(host, port);
	}

	/// <summary>
	/// Closes the connection, which posts "Network.OnSfsConnectionLost" as any loss does.
	/// </summary>
	public void Disconnect()
	{
		if (_connection != null)
		{
			LoseConnection();
		}
	}

	/// <summary>
	/// Requests go to the initial room until a room is joined.
	/// </summary>
	public void SetInitRoom()
	{
		_roomId = INIT_ROOM_ID;
	}

	private void OnJoinRoom(IMessage inMsg)
	{
		_roomId = ((RoomInfo)((DictionaryMessage)inMsg)["room"]).id;
	}

	public override void MUpdate()
	{
		base.MUpdate();
		if (_connection == null)
		{
			return;
		}
		if (!_connection.started)
		{
			if (!_connection.connectTask.IsCompleted)
			{
				return;
			}
			if (_connection.connectTask.IsFaulted || !_connection.client.Connected)
			{
				if (_environment.debug) { Log("Connect failed: " + _connection.connectTask.Exception); }
				Close();
				MessageDispatcher.SendDictionaryMessage("Network.OnSfsConnected", "success", false);
				return;
			}
			StartConnection(_connection);
		}

		Connection connection = _connection;
		string line;
		while (_connection == connection && connection.received.TryDequeue(out line))
		{
			Receive(line);
		}
		if (_connection == connection && connection.closed && connection.received.IsEmpty)
		{
			LoseConnection();
			return;
		}

		if (IsConnected && Time.time - _lastRequestTime >= KEEP_ALIVE_SECONDS)
		{
			Send("%sys%ka%");
			_lastRequestTime = Time.time;
		}
	}

	private void StartConnection(Connection inConnection)
	{
		inConnection.started = true;
		NetworkStream stream = inConnection.client.GetStream();
		inConnection.writer = new StreamWriter(stream, new UTF8Encoding(false));
		inConnection.writer.NewLine = "\n";
		inConnection.writer.AutoFlush = true;
		Thread reader = new Thread(() => ReadLines(inConnection, stream));
		reader.IsBackground = true;
		reader.Start();
	}

	/// <summary>
	/// Runs on the reader thread until the connection ends.
	/// </summary>
	private static void ReadLines(Connection inConnection, NetworkStream inStream)
	{
		try
		{
			StreamReader reader = new StreamReader(inStream, Encoding.UTF8);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				inConnection.received.Enqueue(line);
			}
		}
		catch (Exception)
		{
			// A closed or broken connection ends the reading the same way as the server closing it.
		}
		inConnection.closed = true;
	}

	private void LoseConnection()
	{
		if (_environment.debug) { Log("Connection lost"); }
		Close();
		MessageDispatcher.SendMessage("Network.OnSfsConnectionLost");
	}

	private void Close()
	{
		IsConnected = false;
		IsLoggedIn = false;
		if (_connection != null)
		{
			_connection.client.Close();
			_connection = null;
		}
	}

	private void Send(string inLine)
	{
		if (_connection == null || _connection.writer == null)
		{
			Dbg.LogWarning("RealServerManager: not connected, dropped " + inLine);
			return;
		}
		if (debugVerbose) { Log("> " + inLine); }
		try
		{
			_connection.writer.WriteLine(inLine);
		}
		catch (Exception)
		{
			_connection.closed = true;
		}
	}

	private void Receive(string inLine)
	{
		if (debugVerbose) { Log("< " + inLine); }
		if (inLine.StartsWith("%xt%"))
		{
			NetworkManager.instance.OnStrMessageReceived(SplitFields(inLine.Substring(4)));
		}
		else if (inLine.StartsWith("{"))
		{
			NetworkManager.instance.OnJsonMsgReceived(JsonMapper.ToObject(inLine));
		}
		else if (inLine.StartsWith("%sys%key%"))
		{
			HashKey = SplitFields(inLine.Substring(9))[0];
			IsConnected = true;
			_lastRequestTime = Time.time;
			MessageDispatcher.SendDictionaryMessage("Network.OnSfsConnected", "success", true);
		}
		else
		{
			LogError("Unknown message: " + inLine);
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

	private static string JoinFields(string[] inFields)
	{
		StringBuilder sb = new StringBuilder();
		if (inFields != null)
		{
			for (int i = 0; i < inFields.Length; i++)
			{
				sb.Append(inFields[i]).Append('%');
			}
		}
		return sb.ToString();
	}

	#endregion

	#region Login

	/// <summary>
	/// Logs into the zone: the game zone with the user name and the web login's game auth token,
	/// or the account zone with empty ones to create an account.
	/// </summary>
	public void Login(string inZone, string inUserName, string inPassword)
	{
		_zone = inZone;
		Send("%sys%login%" + JoinFields(new string[] { inZone, inUserName, inPassword }));
	}

	/// <summary>
	/// The login reply. In the account zone it is posted as "Network.OnSfsLogin"; in the game zone
	/// a success hands the login params to NetworkManager and fetches the mail card list (the inbox
	/// shows the cards fetched then), and a failure is posted as "OnLogin".
	/// </summary>
	public void ProcessLoginEvent(JsonData inJsonData)
	{
		LoginStatus status = (LoginStatus)(int)inJsonData["status"];
		if (_zone == ACCOUNT_ZONE)
		{
			MessageDispatcher.SendDictionaryMessage("Network.OnSfsLogin", "success", status == LoginStatus.Success, "error", (status == LoginStatus.Success) ? string.Empty : status.ToString());
		}
		else if (status == LoginStatus.Success)
		{
			JsonData loginParams = inJsonData["params"];
			IsLoggedIn = true;
			UserID = (int)loginParams["dbUserId"];
			NetworkManager.instance.OnLoginParamsReceived(loginParams);
			JagXtHandler.RequestJagList();
		}
		else
		{
			MessageDispatcher.SendDictionaryMessage("OnLogin", "status", status);
		}
	}

	#endregion

	#region Requests

	/// <summary>
	/// Sends an extension request for the joined room. Every request goes to the joined room, so
	/// inUseSubRoom changes nothing; inRestartKeepAlive restarts the keep-alive wait.
	/// </summary>
	public void SetXtObject_Str(string inCmd, string[] inParams, bool inIsWorld, bool inUseSubRoom, bool inRestartKeepAlive)
	{
		Send("%xt%" + JoinFields(new string[] { inIsWorld ? "world" : "account", inCmd, _roomId.ToString() }) + JoinFields(inParams));
		if (inRestartKeepAlive)
		{
			_lastRequestTime = Time.time;
		}
	}

	/// <summary>
	/// Sends a raw message: inRoomId -2 is the joined room, inToUserId -1 everyone in it.
	/// </summary>
	public void SendMessage(string inMsg, int inRoomId, int inToUserId)
	{
		int roomId = (inRoomId == -2) ? _roomId : inRoomId;
		Send("%pub%" + JoinFields(new string[] { roomId.ToString(), inToUserId.ToString(), inMsg }));
	}

	#endregion
}
