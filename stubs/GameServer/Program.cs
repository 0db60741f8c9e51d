// Stands in for the game server process: `dotnet run --project stubs/GameServer -- 8080` serves on
// http://127.0.0.1:8080 until Ctrl+C or the process is stopped.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			Server.Start(port);
			Console.WriteLine("Game server stand-in on " + Server.BaseUrl);
			var quit = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.Wait();
			Server.Stop();
		}
	}
}
