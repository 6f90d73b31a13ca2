// Stand-in for the game's asset download server, written for this project. It answers
// GET <any path>/high/<name> and GET <any path>/low/<name>, where name is
// "mommygoose.<platform>.<batch>.zip", with a zip holding a blank placeholder file for each scene of
// that batch (batches and file names from DownloadManagerBase.sceneLevels); anything else is a 404.
// It speaks just enough HTTP/1.1 for the game's raw-socket client: one request per connection.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GooseGame.AssetServer
{
	public class AssetServer
	{
		private readonly int port;
		private TcpListener listener;

		public AssetServer (int port = 80)
		{
			this.port = port;
		}

		/// <summary>
		/// Listens on the loopback address; each connection is served on a background task.
		/// </summary>
		public void Start ()
		{
			listener = new TcpListener (IPAddress.Loopback, port);
			listener.Start ();
			TcpListener started = listener;
			Task.Run (async () => {
				while (true) {
					TcpClient client;
					try {
						client = await started.AcceptTcpClientAsync ();
					} catch (Exception) {
						return;
					}
					_ = Task.Run (() => Serve (client));
				}
			});
		}

		public void Stop ()
		{
			listener.Stop ();
		}

		/// <summary>
		/// The zip that a request path asks for, or null when the path names no batch.
		/// </summary>
		public static byte[] BatchZip (string path)
		{
			Match match = Regex.Match (path, @"/(high|low)/mommygoose\.[a-z]+\.([a-z]+)\.zip$");
			if (!match.Success) {
				return null;
			}
			int files = 0;
			using (MemoryStream memory = new MemoryStream ()) {
				using (ZipArchive zip = new ZipArchive (memory, ZipArchiveMode.Create, true)) {
					foreach (string[] level in DownloadManagerBase.sceneLevels) {
						if (level [2] == match.Groups [2].Value) {
							using (StreamWriter writer = new StreamWriter (zip.CreateEntry (level [1]).Open ())) {
								writer.Write ("placeholder");
							}
							files++;
						}
					}
				}
				return files == 0 ? null : memory.ToArray ();
			}
		}

		private static void Serve (TcpClient client)
		{
			try {
				using (client) {
					NetworkStream stream = client.GetStream ();
					string head = string.Empty;
					int value;
					while (!head.EndsWith ("\r\n\r\n") && (value = stream.ReadByte ()) >= 0) {
						head += (char)value;
					}

					// The request target may be an absolute URL, as the game's client sends it.
					string[] requestLine = head.Split ('\r') [0].Split (' ');
					string target = requestLine.Length > 1 ? requestLine [1] : "/";
					Uri uri;
					string path = Uri.TryCreate (target, UriKind.Absolute, out uri) ? uri.AbsolutePath : target;
					byte[] body = requestLine [0] == "GET" ? BatchZip (path) : null;

					string status = body == null ? "404 Not Found" : "200 OK";
					body = body ?? new byte[0];
					byte[] header = Encoding.ASCII.GetBytes ("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length +
						"\r\nContent-Type: application/zip\r\nConnection: close\r\n\r\n");
					stream.Write (header, 0, header.Length);
					stream.Write (body, 0, body.Length);
					Console.WriteLine ("AssetServer: GET " + target + " -> " + status);

					// Done sending; read what the client still sends so closing does not reset the reply.
					client.Client.Shutdown (SocketShutdown.Send);
					while (stream.Read (new byte[4096], 0, 4096) > 0) {
					}
				}
			} catch (IOException) {
			} catch (SocketException) {
			}
		}
	}
}
