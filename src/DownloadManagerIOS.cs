/*
 * Performs the same socket-based HTTP download as DownloadManagerDefault: a synchronous connect
 * and header check in DownloadLevel, then a per-frame body copy in Update. It differs in its
 * larger read buffer and in finishing inside Update itself. Once the full body is written, the zip
 * is extracted into the iOS folder under persistentDataPath and deleted in that same frame, with
 * no loading screen or delay, before the completion event fires.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class DownloadManagerIOS : MonoBehaviour
{
    private bool isDownloadInitiated;
    private int contentLength;
    private int n;
    private int read;
    private NetworkStream networkStream;
    private FileStream fileStream;
    private Socket client;
    private string destinationFile;

    public event OnDownloadEvent OnDownloadStart;
	public event OnDownloadEvent OnDownloadCompleted;
	public event OnDownloadProgressEvent OnDownloadProgress;
	public event OnDownloadErrorEvent OnDownloadError;
	
	public delegate void OnDownloadEvent();
	public delegate void OnDownloadProgressEvent(int progress);
	public delegate void OnDownloadErrorEvent(String error);

    void Start()
    {
    }

    /// <summary>
    /// The start event is raised and the counters reset before connecting. A failed connect reports
    /// the socket message and leaves isDownloadInitiated false.
    /// </summary>
    public void DownloadLevel(string urlLevelFile)
    {
        try 
        {
            OnDownloadStart();
        } 
        catch (NullReferenceException){}

        n = 0;
        read = 0;

        Uri uri = new Uri(urlLevelFile);

        string msg = "GET " + urlLevelFile.Replace(" ", "%20") + " HTTP/1.1\r\n" +
                                "Host: " + uri.Host + " \r\n" +
                                "User-Agent: undefined\r\n" +
                                "Connection: close\r\n\r\n";
		
		DebugHelpers.Log(msg);

        client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
        try
        {
            client.Connect(uri.Host, 80);
        }
        catch (SocketException e)
        {
			try 
			{
				OnDownloadError(e.Message);
			} 
			catch (NullReferenceException){}
            return;
        }
        
        isDownloadInitiated = true;
        networkStream = new NetworkStream(client);

        byte[] outputBytes = Encoding.Default.GetBytes(msg);
        networkStream.Write(outputBytes, 0, outputBytes.Length);


        BinaryReader reader = new BinaryReader(networkStream, Encoding.Default);

        char ch;
        string line;
        string header = string.Empty;


        //Read the header.
        try
        {
            // Each header line ends at CR. The loop stops at the empty line that closes the
            // headers.
            do
            {
                // Read the header character by character.
                line = string.Empty;
                while ((ch = reader.ReadChar()) != '\r')
                {
                    line += ch;
                }
            
                // Read an extra LF character.
                ch = reader.ReadChar();
                header = header + line + "\r\n";

            } while (line.Length > 0);
        }
        // A reply cut short has no 200 status or length below, or ends at the body's first read.
        catch (IOException) {}


        DebugHelpers.Log(header);

		//Regex search string
        Regex search = new Regex(@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);
        // A 200 status and a Content-Length are both required, because the copy loop needs a byte
        // count. Otherwise the header text becomes the error message.
        if (!Regex.IsMatch(header, @"^HTTP/\d\.\d 200\b") || !search.IsMatch(header))
        {
            isDownloadInitiated = false;
            client.Close();

			try 
			{
				OnDownloadError(header);
			} 
			catch (NullReferenceException){}
			
            return;
        }
		
		
        //Parse the length from the response message.
        contentLength = (int)uint.Parse(search.Match(header).Value);



        // Spaces in the URL's last segment are encoded, so 'a b.zip' is saved as 'a%20b.zip'; any
        // earlier partial file is overwritten.
        destinationFile = Application.persistentDataPath + "/" + Path.GetFileName(urlLevelFile.Replace(" ", "%20"));
        DebugHelpers.Log(destinationFile);

        fileStream = new FileStream(destinationFile, FileMode.Create);
    }

    void Update()
    {
		if (isDownloadInitiated)
		{
			byte[] buffer = new byte[256*1024]; //256Kb buffer.
			if (n < contentLength)
			{
				try 
				{
					// The zero-timeout Poll keeps a frame with no data from blocking.
					if (client.Poll(0, SelectMode.SelectRead))
					{
						read = networkStream.Read(buffer, 0, buffer.Length);
						// A zero-byte read before contentLength is reached becomes an
						// EndOfStreamException, which the IOException handler reports.
						if (read == 0) throw new EndOfStreamException();
						n += read;
						fileStream.Write(buffer, 0, read);
					}
				} 
				catch (IOException e)
				{
					isDownloadInitiated = false;
					fileStream.Close();
					client.Close();
					try 
					{
						OnDownloadError(e.Message);
					} 
					catch (NullReferenceException){}
					return;
				}
						
				// For 6,000,000 of 24,000,000 bytes this gives 25.
				int progress = (int)(((double)n / contentLength) * 100);
				DebugHelpers.Log("Downloaded: " + n + " of " + contentLength + " bytes (" + progress + ") ...");

                try 
                {
                	OnDownloadProgress(progress);
                } 
                catch (NullReferenceException){}
			}
			else
			{
			    // The file must be closed before ZipUtil reads it. Unzip and delete run
			    // synchronously, so this frame lasts as long as extraction takes.
			    fileStream.Flush();
                fileStream.Close();
                client.Close();
                isDownloadInitiated = false;

				ZipUtil.Unzip(destinationFile, Application.persistentDataPath + "/iOS");
                File.Delete(destinationFile);

				try 
				{
					OnDownloadCompleted();
				} 
				catch (NullReferenceException){}
			}
		}
    }
}
