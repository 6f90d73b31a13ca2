// Stand-in for the native zip plugin's ZipUtil, written for this project: hands the work on to
// System.IO.Compression.
using System.IO;
using System.IO.Compression;

public class ZipUtil
{
	/// <summary>
	/// Extracts every entry of the zip into location, creating the folder and overwriting files
	/// that are already there.
	/// </summary>
	public static void Unzip (string zipFilePath, string location)
	{
		Directory.CreateDirectory (location);
		ZipFile.ExtractToDirectory (zipFilePath, location, true);
	}
}
