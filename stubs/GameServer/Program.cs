// Stand-in for the game's server, run on its own: dotnet run --project stubs/GameServer -- [PORT]
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : Server.DefaultPort;
			var server = new Server(port);
			server.Start();
			Console.WriteLine("Game server stand-in on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
