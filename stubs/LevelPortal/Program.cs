// Stands in for the Level Portal server (a game's server: not here).
// `LevelPortal <port>`: serves on http://127.0.0.1:<port>/ until the process is killed (Ctrl+C, kill).
using System;
using System.Threading;

namespace LevelPortal
{
	internal static class Program
	{
		static int Main(string[] args)
		{
			int port;
			if (args.Length != 1 || !int.TryParse(args[0], out port) || port < 1 || port > 65535)
			{
				Console.Error.WriteLine("usage: LevelPortal <port>");
				return 2;
			}
			using (PortalServer server = new PortalServer(port))
			{
				Console.WriteLine("Level Portal stand-in listening on " + server.BaseUrl);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
