// Stands in for the game's server, as a program of its own on 127.0.0.1: the web API (WebApi.cs)
// and the game server (GameServer.cs), sharing the accounts of a data file (Accounts.cs).
//   dotnet run --project stubs/Server -- [--web-port N] [--game-port M] [--users path]
// Port 0 takes a free port. The data file is users.json beside the program unless --users names
// another. Prints "server ready web=<port> game=<port>" once both listen; stops at the end of
// standard input or on SIGTERM. Its log goes to standard error.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

public static class Program
{
	public static int Main(string[] args)
	{
		int webPort = 9080;
		int gamePort = 9339;
		string usersPath = Path.Combine(AppContext.BaseDirectory, "users.json");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--web-port":
					webPort = int.Parse(args[i + 1]);
					break;
				case "--game-port":
					gamePort = int.Parse(args[i + 1]);
					break;
				case "--users":
					usersPath = args[i + 1];
					break;
				default:
					Console.Error.WriteLine("usage: Server [--web-port N] [--game-port M] [--users path]");
					return 2;
			}
		}

		Accounts accounts = Accounts.Load(usersPath);
		GameServer game = new GameServer(accounts, gamePort);
		game.Start();
		WebApi web = new WebApi(accounts, game.Port, webPort);
		web.Start();
		Console.WriteLine("server ready web=" + web.Port + " game=" + game.Port);

		ManualResetEvent stop = new ManualResetEvent(false);
		using (PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
		{
			context.Cancel = true;
			stop.Set();
		}))
		{
			Thread input = new Thread(() =>
			{
				while (Console.In.ReadLine() != null)
				{
				}
				stop.Set();
			});
			input.IsBackground = true;
			input.Start();
			stop.WaitOne();
		}
		web.Stop();
		game.Stop();
		Console.Error.WriteLine("server stopped");
		return 0;
	}
}
