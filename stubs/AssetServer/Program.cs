// Stand-in for the game's asset download server, written for this project: the console entry
// point. Usage: AssetServer [port] [--ignore-stdin]. Listens on the loopback address (port 80
// unless given) until standard input closes, Ctrl+C, or SIGTERM; with --ignore-stdin, standard
// input is not watched (for running it in the background with no input).
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace GooseGame.AssetServer
{
	public static class Program
	{
		public static int Main (string[] args)
		{
			int port = AssetServer.DefaultPort;
			bool watchStdin = true;
			foreach (string arg in args) {
				if (arg == "--ignore-stdin") {
					watchStdin = false;
				} else if (!int.TryParse (arg, out port) || port < 0 || port > 65535) {
					Console.Error.WriteLine ("usage: AssetServer [port] [--ignore-stdin]");
					return 2;
				}
			}

			ManualResetEventSlim stop = new ManualResetEventSlim (false);
			Console.CancelKeyPress += (sender, e) => {
				e.Cancel = true;
				stop.Set ();
			};
			using PosixSignalRegistration onTerm = PosixSignalRegistration.Create (PosixSignal.SIGTERM, context => {
				context.Cancel = true;
				stop.Set ();
			});

			using (AssetServer server = new AssetServer (port)) {
				server.Log = line => Console.WriteLine (line);
				try {
					server.Start ();
				} catch (SocketException e) {
					Console.Error.WriteLine ("AssetServer: cannot listen on " + server.BaseUrl + ": " + e.Message);
					return 1;
				}
				Console.WriteLine ("AssetServer listening on " + server.BaseUrl
					+ " (GET <any path>/high|low/mommygoose.<platform>.<" + string.Join ("|", AssetServer.Batches) + ">.zip)");

				if (watchStdin) {
					Thread reader = new Thread (() => {
						try {
							while (Console.In.Read () >= 0) {
							}
						} catch (Exception) {
						}
						stop.Set ();
					});
					reader.IsBackground = true;
					reader.Start ();
				}

				stop.Wait ();
				server.Stop ();
			}
			return 0;
		}
	}
}
