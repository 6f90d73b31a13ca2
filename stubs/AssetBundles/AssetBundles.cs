// Stand-in for the engine's asset-bundle loading (AssetBundles: Utility, AssetBundleManager,
// AssetBundleLoadOperation), written for this project. No bundles are read: a level is opened
// through Application.LoadLevelAsync / LoadLevelAdditiveAsync when its bundle file exists.
using System.Collections;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
	public static class Utility
	{
		/// <summary>
		/// The folder name bundles of this platform are kept under: "Android", "iOS", "Windows",
		/// "OSX" or "Linux".
		/// </summary>
		public static string GetPlatformName ()
		{
			switch (Application.platform) {
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			case RuntimePlatform.WindowsPlayer:
				return "Windows";
			case RuntimePlatform.OSXPlayer:
				return "OSX";
			default:
				return "Linux";
			}
		}
	}

	/// <summary>
	/// A loading step a coroutine can wait on: it keeps going while IsDone() is false.
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current {
			get { return null; }
		}

		public bool MoveNext ()
		{
			return !IsDone ();
		}

		public void Reset ()
		{
		}

		public abstract bool IsDone ();
	}

	/// <summary>
	/// An operation that is done from the start (setup, or a load that failed).
	/// </summary>
	public class AssetBundleLoadDoneOperation : AssetBundleLoadOperation
	{
		/// <summary>
		/// Null on success; otherwise what went wrong.
		/// </summary>
		public string Error { get; private set; }

		public AssetBundleLoadDoneOperation (string error = null)
		{
			Error = error;
		}

		public override bool IsDone ()
		{
			return true;
		}
	}

	/// <summary>
	/// A level opened through the engine: done when the engine's operation is done.
	/// </summary>
	public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
	{
		public string AssetBundleName { get; private set; }
		public string LevelName { get; private set; }
		public bool IsAdditive { get; private set; }
		public AsyncOperation Request { get; private set; }

		public AssetBundleLoadLevelOperation (string assetBundleName, string levelName, bool isAdditive, AsyncOperation request)
		{
			AssetBundleName = assetBundleName;
			LevelName = levelName;
			IsAdditive = isAdditive;
			Request = request;
		}

		public override bool IsDone ()
		{
			return Request == null || Request.isDone;
		}
	}

	public static class AssetBundleManager
	{
		private const string FileScheme = "file://";

		/// <summary>
		/// The URL set by SetSourceAssetBundleURL, as given.
		/// </summary>
		public static string BaseDownloadingURL { get; private set; }

		public static void SetSourceAssetBundleURL (string url)
		{
			BaseDownloadingURL = url;
		}

		/// <summary>
		/// The folder bundles are read from: the source URL without its "file://".
		/// </summary>
		public static string SourceFolder {
			get {
				string url = BaseDownloadingURL ?? string.Empty;
				if (url.StartsWith (FileScheme, System.StringComparison.OrdinalIgnoreCase)) {
					url = url.Substring (FileScheme.Length);
				}
				return url;
			}
		}

		/// <summary>
		/// Nothing to set up: returns an operation that is already done.
		/// </summary>
		public static AssetBundleLoadOperation Initialize ()
		{
			return new AssetBundleLoadDoneOperation ();
		}

		/// <summary>
		/// Where the bundle file of that name is expected:
		/// &lt;source folder&gt;/&lt;platform name&gt;/&lt;bundle name&gt;.
		/// </summary>
		public static string GetBundlePath (string assetBundleName)
		{
			return Path.Combine (SourceFolder, Utility.GetPlatformName (), assetBundleName ?? string.Empty);
		}

		/// <summary>
		/// Opens the level when its bundle file exists; otherwise logs the missing bundle, opens
		/// nothing and returns an operation that is already done.
		/// </summary>
		public static AssetBundleLoadOperation LoadLevelAsync (string assetBundleName, string levelName, bool isAdditive)
		{
			string bundlePath = GetBundlePath (assetBundleName);
			if (string.IsNullOrEmpty (assetBundleName) || !File.Exists (bundlePath)) {
				string error = "AssetBundleManager: asset bundle '" + assetBundleName + "' not found at " + bundlePath
					+ "; level '" + levelName + "' not loaded";
				Debug.Log (error);
				return new AssetBundleLoadDoneOperation (error);
			}

			AsyncOperation request = isAdditive
				? Application.LoadLevelAdditiveAsync (levelName)
				: Application.LoadLevelAsync (levelName);
			return new AssetBundleLoadLevelOperation (assetBundleName, levelName, isAdditive, request);
		}
	}
}
