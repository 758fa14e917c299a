// Stand-in for the game server: the console program that runs GameServerStandIn on 127.0.0.1.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Usage: GameServerStandIn [port [stateFile]]. The port may also come from GAME_SERVER_PORT
	/// (default 8787), the state file from GAME_SERVER_STATE. Runs until Ctrl+C or SIGTERM, or until
	/// a terminal's input ends (Ctrl+D).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (!int.TryParse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
				port = GameServerStandIn.DefaultPort;
			string stateFile = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_STATE");

			var stopped = new ManualResetEventSlim();
			Action<PosixSignalContext> stop = context => { context.Cancel = true; stopped.Set(); };
			using (var server = new GameServerStandIn(null, stateFile))
			using (PosixSignalRegistration.Create(PosixSignal.SIGINT, stop))
			using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop))
			{
				server.Verbose = true;
				server.Start(port);
				Console.WriteLine("Game server stand-in listening on " + server.Url + "; start the game with GAME_SERVER_URL=" + server.Url);
				if (!Console.IsInputRedirected)
					new Thread(() => { while (Console.ReadLine() != null) { } stopped.Set(); }) { IsBackground = true }.Start();
				stopped.Wait();
			}
			return 0;
		}
	}
}
