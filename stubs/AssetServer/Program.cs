// Stand-in for the game's asset download server, written for this project: the console start.
// Usage: AssetServer [port]. Listens on the loopback address, port 80 unless given, until stopped.
using System;
using System.Threading;

namespace GooseGame.AssetServer
{
	public static class Program
	{
		public static void Main (string[] args)
		{
			int port = args.Length > 0 ? int.Parse (args [0]) : 80;
			new AssetServer (port).Start ();
			Console.WriteLine ("AssetServer listening on http://127.0.0.1:" + port + "/");
			Thread.Sleep (Timeout.Infinite);
		}
	}
}
