// Stand-in for the game's asset download server, written for this project. It answers
// GET <any path>/high/<name> and GET <any path>/low/<name>, where name is
// "mommygoose.<platform>.<batch>.zip", with a zip holding one placeholder file per scene of that
// batch (batches and file names from DownloadManagerBase.sceneLevels). Anything else gets a 404.
// It speaks just enough HTTP/1.1 for the game's raw-socket client: one request per connection,
// the request target may be an absolute URL, and the reply always closes the connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GooseGame.AssetServer
{
	public class AssetServer : IDisposable
	{
		public const int DefaultPort = 80;

		/// <summary>
		/// What a placeholder scene file holds.
		/// </summary>
		public const string PlaceholderContent = "placeholder";

		private const int MaxHeaderBytes = 16 * 1024;
		private static readonly TimeSpan ReadTimeout = TimeSpan.FromSeconds (10);
		private static readonly DateTimeOffset EntryTime = new DateTimeOffset (2016, 1, 1, 0, 0, 0, TimeSpan.Zero);

		// <any path>/high|low/mommygoose.<platform>.<batch>.zip
		private static readonly Regex BatchPath = new Regex (
			@"(?:^|/)(?<quality>high|low)/mommygoose\.(?<platform>[a-z]+)\.(?<batch>[a-z0-9]+)\.zip$",
			RegexOptions.CultureInvariant);

		private readonly object sync = new object ();
		private TcpListener listener;
		private CancellationTokenSource stopping;
		private Task acceptLoop;

		/// <param name="port">The loopback port to listen on; 0 picks a free one (see Port after Start).</param>
		public AssetServer (int port = DefaultPort)
		{
			if (port < 0 || port > 65535) {
				throw new ArgumentOutOfRangeException (nameof (port));
			}
			Port = port;
		}

		/// <summary>
		/// The port listened on: the one given, or the one picked once started with port 0.
		/// </summary>
		public int Port { get; private set; }

		public IPAddress Address {
			get { return IPAddress.Loopback; }
		}

		public bool IsRunning {
			get { lock (sync) { return listener != null; } }
		}

		/// <summary>
		/// Where requests go, e.g. "http://127.0.0.1:80/".
		/// </summary>
		public string BaseUrl {
			get { return "http://" + Address + ":" + Port + "/"; }
		}

		/// <summary>
		/// Gets one line per request served (method, target, status), when set.
		/// </summary>
		public Action<string> Log { get; set; }

		/// <summary>
		/// The batch names of DownloadManagerBase.sceneLevels (third column), in table order.
		/// </summary>
		public static IReadOnlyList<string> Batches {
			get {
				List<string> batches = new List<string> ();
				foreach (string[] level in DownloadManagerBase.sceneLevels) {
					if (!batches.Contains (level [2])) {
						batches.Add (level [2]);
					}
				}
				return batches;
			}
		}

		/// <summary>
		/// The bundle file names (second column) of the scenes of a batch, in table order; empty for
		/// an unknown batch.
		/// </summary>
		public static IReadOnlyList<string> GetBatchFiles (string batch)
		{
			List<string> files = new List<string> ();
			foreach (string[] level in DownloadManagerBase.sceneLevels) {
				if (level [2] == batch) {
					files.Add (level [1]);
				}
			}
			return files;
		}

		/// <summary>
		/// Finds the batch a request path asks for; false when the path is not one this server
		/// serves.
		/// </summary>
		public static bool TryGetBatch (string path, out string batch)
		{
			batch = null;
			if (path == null) {
				return false;
			}
			Match match = BatchPath.Match (path);
			if (!match.Success || GetBatchFiles (match.Groups ["batch"].Value).Count == 0) {
				return false;
			}
			batch = match.Groups ["batch"].Value;
			return true;
		}

		/// <summary>
		/// The zip served for a batch: one placeholder entry per scene file of that batch.
		/// </summary>
		public static byte[] BuildBatchZip (string batch)
		{
			IReadOnlyList<string> files = GetBatchFiles (batch);
			if (files.Count == 0) {
				throw new ArgumentException ("Unknown batch: " + batch, nameof (batch));
			}
			byte[] zip = BuildZip (files, null);
			// The game's client takes any header holding "404" for a Not Found, so the length must
			// not spell it: pad the archive comment until it does not.
			string padding = string.Empty;
			while (zip.Length.ToString ().Contains ("404")) {
				padding += " ";
				zip = BuildZip (files, padding);
			}
			return zip;
		}

		private static byte[] BuildZip (IReadOnlyList<string> files, string comment)
		{
			using (MemoryStream memory = new MemoryStream ()) {
				using (ZipArchive archive = new ZipArchive (memory, ZipArchiveMode.Create, true)) {
					foreach (string file in files) {
						ZipArchiveEntry entry = archive.CreateEntry (file, CompressionLevel.NoCompression);
						entry.LastWriteTime = EntryTime;
						using (Stream stream = entry.Open ()) {
							byte[] content = Encoding.ASCII.GetBytes (PlaceholderContent);
							stream.Write (content, 0, content.Length);
						}
					}
					if (comment != null) {
						archive.Comment = comment;
					}
				}
				return memory.ToArray ();
			}
		}

		/// <summary>
		/// The path of a request target: the path of an absolute URL, or an origin-form target
		/// without its query.
		/// </summary>
		public static string GetRequestPath (string target)
		{
			if (string.IsNullOrEmpty (target)) {
				return null;
			}
			if (target.StartsWith ("/", StringComparison.Ordinal)) {
				int end = target.IndexOfAny (new[] { '?', '#' });
				return end < 0 ? target : target.Substring (0, end);
			}
			Uri uri;
			if (Uri.TryCreate (target, UriKind.Absolute, out uri)) {
				return uri.AbsolutePath;
			}
			return null;
		}

		/// <summary>
		/// Starts listening on the loopback address; connections are served on background tasks.
		/// </summary>
		public void Start ()
		{
			lock (sync) {
				if (listener != null) {
					throw new InvalidOperationException ("The asset server is already running.");
				}
				// No ReuseAddress here: on Linux .NET would then also let a second server bind the
				// same port. A restart while old connections sit in TIME_WAIT works without it.
				TcpListener started = new TcpListener (IPAddress.Loopback, Port);
				started.Start ();
				Port = ((IPEndPoint)started.LocalEndpoint).Port;
				listener = started;
				stopping = new CancellationTokenSource ();
				acceptLoop = Task.Run (() => AcceptLoop (started, stopping.Token));
			}
		}

		/// <summary>
		/// Stops listening. Connections already accepted finish on their own.
		/// </summary>
		public void Stop ()
		{
			Task loop;
			lock (sync) {
				if (listener == null) {
					return;
				}
				stopping.Cancel ();
				listener.Stop ();
				listener = null;
				loop = acceptLoop;
				acceptLoop = null;
			}
			try {
				loop.Wait (TimeSpan.FromSeconds (5));
			} catch (AggregateException) {
			}
		}

		public void Dispose ()
		{
			Stop ();
		}

		private async Task AcceptLoop (TcpListener server, CancellationToken token)
		{
			while (!token.IsCancellationRequested) {
				TcpClient client;
				try {
					client = await server.AcceptTcpClientAsync (token).ConfigureAwait (false);
				} catch (OperationCanceledException) {
					return;
				} catch (ObjectDisposedException) {
					return;
				} catch (SocketException) {
					if (token.IsCancellationRequested) {
						return;
					}
					continue;
				}
				_ = Task.Run (() => Serve (client));
			}
		}

		private void Serve (TcpClient client)
		{
			try {
				using (client) {
					client.ReceiveTimeout = (int)ReadTimeout.TotalMilliseconds;
					client.SendTimeout = (int)ReadTimeout.TotalMilliseconds;
					NetworkStream stream = client.GetStream ();
					string requestLine = ReadHead (stream);
					if (requestLine == null) {
						return;
					}

					string[] parts = requestLine.Split (' ', StringSplitOptions.RemoveEmptyEntries);
					string method = parts.Length > 0 ? parts [0] : string.Empty;
					string target = parts.Length > 1 ? parts [1] : string.Empty;
					string batch;
					byte[] response;
					string status;
					if (method == "GET" && TryGetBatch (GetRequestPath (target), out batch)) {
						byte[] body = BuildBatchZip (batch);
						response = Concat (Encoding.ASCII.GetBytes (
							"HTTP/1.1 200 OK\r\n" +
							"Content-Length: " + body.Length + "\r\n" +
							"Content-Type: application/zip\r\n" +
							"Connection: close\r\n\r\n"), body);
						status = "200 (" + body.Length + " bytes)";
					} else {
						response = Encoding.ASCII.GetBytes (
							"HTTP/1.1 404 Not Found\r\n" +
							"Content-Length: 0\r\n" +
							"Connection: close\r\n\r\n");
						status = "404";
					}

					stream.Write (response, 0, response.Length);
					stream.Flush ();
					Action<string> log = Log;
					if (log != null) {
						log (method + " " + target + " -> " + status);
					}

					// Close gracefully: say we are done sending, then drain what the client still
					// sends, so closing does not reset the connection before it has read the reply.
					client.Client.Shutdown (SocketShutdown.Send);
					Drain (stream);
				}
			} catch (IOException) {
			} catch (SocketException) {
			} catch (ObjectDisposedException) {
			}
		}

		/// <summary>
		/// Reads the request head up to its empty line and returns the request line; null when the
		/// client closed first or the head is too long.
		/// </summary>
		private static string ReadHead (NetworkStream stream)
		{
			StringBuilder head = new StringBuilder ();
			int count = 0;
			while (count < MaxHeaderBytes) {
				int value = stream.ReadByte ();
				if (value < 0) {
					return null;
				}
				count++;
				head.Append ((char)value);
				int length = head.Length;
				bool crlfEnd = length >= 4 && head [length - 4] == '\r' && head [length - 3] == '\n'
					&& head [length - 2] == '\r' && head [length - 1] == '\n';
				bool lfEnd = length >= 2 && head [length - 2] == '\n' && head [length - 1] == '\n';
				if (crlfEnd || lfEnd) {
					string text = head.ToString ();
					int lineEnd = text.IndexOf ('\n');
					return text.Substring (0, lineEnd).TrimEnd ('\r');
				}
			}
			return null;
		}

		private static void Drain (NetworkStream stream)
		{
			byte[] buffer = new byte[4096];
			try {
				while (stream.Read (buffer, 0, buffer.Length) > 0) {
				}
			} catch (IOException) {
			}
		}

		private static byte[] Concat (byte[] first, byte[] second)
		{
			byte[] result = new byte[first.Length + second.Length];
			Buffer.BlockCopy (first, 0, result, 0, first.Length);
			Buffer.BlockCopy (second, 0, result, first.Length, second.Length);
			return result;
		}
	}
}
