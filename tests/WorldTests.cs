using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using FENSANOR.NGUI;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The ways into the world that the world's tests take.</summary>
static class World
{
	internal static LevelManager Levels { get { return SingletonManagerBase<LevelManager>.instance; } }

	/// <summary>Offline play on a new device, in the world; its last avatar one of inDefID when given.</summary>
	internal static void SkipAs(string inDefID = null)
	{
		TestGame.Start();
		if (inDefID != null) LocalSaveManager.SetString("last-avatar", AvatarInfo.CreateDefault(inDefID).ToBase64String());
		Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
		ServerTests.StepUntil(() => Levels.levelLoaded && Levels.currentLevelID == "1446" && Avatar_Local.instance != null);
	}

	/// <summary>Logs in as the stand-in's user inUser (password: the name and "123"), into the world.</summary>
	internal static void LogIn(string inUser)
	{
		TestGame.Start();
		TestGame.EnterLogIn(inUser, inUser + "123");
		ServerTests.StepUntil(() => Levels.levelLoaded && Avatar_Local.instance != null);
	}

	/// <summary>What the server says: a message for the handlers, as the network hands it on.</summary>
	internal static void Receive(params string[] inData)
	{
		SingletonManagerBase<NetworkManager>.instance.OnStrMessageReceived(inData);
	}

	/// <summary>Another player, a wolf, appears ("ac") and is built.</summary>
	internal static ActorBase Other(int inSfsUserId, string inUserName)
	{
		Receive("ac", "1", inSfsUserId.ToString(), "0", "0", "0", "0", "0", inUserName, "1", inUserName, "1002", "3001", "3002", "3003", "3004", "1990", "2956", "0", "", "2", "0");
		ServerTests.StepUntil(() => AvatarManager.GetByUserName(inUserName) != null);
		return AvatarManager.GetByUserName(inUserName);
	}

	/// <summary>The open window's popup, or null.</summary>
	internal static UIPopup Popup(string inWindowID = "UI_Popup_OK")
	{
		UIWindow window = WindowManager.GetWindow(inWindowID);
		return window != null && window.IsOpen ? window as UIPopup : null;
	}

	internal static bool IsOpen(string inWindowID)
	{
		UIWindow window = WindowManager.GetWindow(inWindowID);
		return window != null && (window.IsOpen || window.IsOpening);
	}

	/// <summary>Sends a request and steps until its answer, inType, comes: whether it succeeded.</summary>
	internal static bool Answer(string inType, Action inRequest)
	{
		bool? success = null;
		MessageHandler handler = message => success = (bool)((DictionaryMessage)message)["success"];
		MessageDispatcher.AddListener(inType, handler);
		try
		{
			inRequest();
			ServerTests.StepUntil(() => success != null);
		}
		finally { MessageDispatcher.RemoveListener(inType, handler); }
		return success == true;
	}

	/// <summary>Counts the messages of inType while inAction runs.</summary>
	internal static int Count(string inType, Action inAction)
	{
		int count = 0;
		MessageHandler handler = message => count++;
		MessageDispatcher.AddListener(inType, handler);
		try { inAction(); }
		finally { MessageDispatcher.RemoveListener(inType, handler); }
		return count;
	}
}

/// <summary>A raw client of the stand-in's line protocol: logged in on the web and the game server, in the world's room.</summary>
sealed class RawPlayer : IDisposable
{
	readonly TcpClient _client;
	readonly StreamReader _reader;
	readonly StreamWriter _writer;
	public readonly string roomId;

	public RawPlayer(string inUser)
	{
		string login = new HttpClient().PostAsync(Program.ServerURL + "login", new StringContent("screen_name=" + inUser + "&password=" + inUser + "123", Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
		JsonData web = JsonMapper.ToObject(login);
		string[] address = ((string)web["game_server"]["smartfoxServer"]).Split(':');
		_client = new TcpClient(address[0], int.Parse(address[1]));
		_client.ReceiveTimeout = 10000;
		_reader = new StreamReader(_client.GetStream());
		_writer = new StreamWriter(_client.GetStream()) { AutoFlush = true, NewLine = "\n" };
		ReadUntil("%sys%key%");
		_writer.WriteLine("%sys%login%fensanorLogin%" + inUser + "%" + (string)web["game_auth_token"] + "%");
		ReadUntil("{");
		_writer.WriteLine("%xt%world%rj%-1%World#1%0%");
		roomId = ReadUntil("%xt%rj%").Split('%')[3];
	}

	/// <summary>Reads lines until one starts with inStart, and returns it.</summary>
	public string ReadUntil(string inStart)
	{
		string line;
		while (!(line = _reader.ReadLine()).StartsWith(inStart)) { }
		return line;
	}

	public void Send(string inCmd, params string[] inFields)
	{
		_writer.WriteLine("%xt%world%" + inCmd + "%" + roomId + "%" + string.Join("%", inFields) + "%");
	}

	public void Dispose()
	{
		_client.Dispose();
	}
}

/// <summary>J7: walking the world with others in the room, its slides and secret gates.</summary>
public class WorldTests : IClassFixture<ServerFixture>
{
	[Fact]
	public void HoldWalksRoomSeesIt()
	{
		World.LogIn("alice");
		using RawPlayer bob = new RawPlayer("bob");

		Program.Run("press 900 600");
		Program.Step(60);
		Program.Run("release");

		// "%xt%au%room%1%sfs user%nodes%x%y%z%rotation%teleport%", sent as she goes.
		string[] au;
		do
		{
			au = bob.ReadUntil("%xt%au%").Split('%');
			Assert.Equal(UserInfo.Me.User.sfsUserId.ToString(), au[5]);
		}
		while (float.Parse(au[7]) < 1f || float.Parse(au[9]) < 1f);
	}

	[Fact]
	public void OwnAuSkippedTpTeleports()
	{
		World.SkipAs("1001");
		Vector3 start = Avatar_Local.instance.transform.position;
		World.Receive("au", "1", "1", UserInfo.Me.User.sfsUserId.ToString(), "1", "9", "0", "9", "0", "1");
		Program.Step(5);
		Assert.Equal(start, Avatar_Local.instance.transform.position);

		ActorBase bob = World.Other(7, "bob");
		World.Receive("au", "1", "1", "7", "2", "1", "0", "1", "9", "0", "9", "0", "1");
		Program.Step(1);
		Assert.Equal(new Vector3(9, 0, 9), bob.transform.position);
	}

	[Fact]
	public void ARemoveQueuedAfterAClearMidCreateIsCarriedOut()
	{
		// A create still running at a room's Clear no longer keeps later queued removes waiting.
		World.SkipAs("1001");
		World.Receive("ac", "1", "7", "0", "0", "0", "0", "0", "bob", "1", "bob", "1002", "3001", "3002", "3003", "3004", "1990", "2956", "0", "", "2", "0");
		AvatarManager.Clear();
		ServerTests.StepUntil(() => AvatarManager.GetByUserName("bob") != null);

		World.Receive("ac", "1", "8", "0", "0", "0", "0", "0", "carl", "1", "carl", "1002", "3001", "3002", "3003", "3004", "1990", "2956", "0", "", "2", "0");
		World.Receive("ar", "1", "8");
		Program.Step(150);
		Assert.Null(AvatarManager.GetByUserName("carl"));
	}

	[Fact]
	public void SecretGateRule()
	{
		// The world's gate lets bunnies through: a wolf that owns no bunny is told which avatar it takes.
		World.SkipAs("1002");
		Program.Run("click UI_InteractiveButtonSecretArea.BtnClicked");
		Assert.True(World.IsOpen("UI_Popup_RequiredAvatar"));
		Program.Run("click UI_Popup_RequiredAvatar.BtnClicked_Cancel");

		// Owning one, it is asked to switch.
		AvatarXtHandler.RequestAvatarAdd("1001", "1", "2", "3");
		Program.Step(5);
		Program.Run("click UI_InteractiveButtonSecretArea.BtnClicked");
		Assert.Equal(LocalizationChartData.Format("19922", "Bunny"), World.Popup("UI_Popup_YesNo")._title.text);
		Program.Run("click UIPopup.BtnClicked_No");
		Assert.Equal("1446", World.Levels.currentLevelID);

		// A bunny goes through, to the gate's level.
		World.SkipAs("1001");
		Program.Run("click UI_InteractiveButtonSecretArea.BtnClicked");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "18713");
		Assert.Equal("18713", World.Levels.currentLevelID);
	}

	[Fact]
	public void SlideSendsUs()
	{
		World.LogIn("alice");
		using RawPlayer bob = new RawPlayer("bob");

		Program.Run("click UI_InteractiveButtonSlide.BtnClicked");
		ServerTests.StepUntil(() => Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld);

		Assert.Equal("%xt%us%" + bob.roomId + "%" + UserInfo.Me.User.sfsUserId + "%1%", bob.ReadUntil("%xt%us%"));
		Assert.Same(SingletonManagerBase<AvatarManager>.instance.AvatarGroup, Avatar_Local.instance.transform.parent);
	}
}
