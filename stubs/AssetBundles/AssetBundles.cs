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
		private readonly AsyncOperation request;

		public AssetBundleLoadLevelOperation (AsyncOperation request)
		{
			this.request = request;
		}

		public override bool IsDone ()
		{
			return request.isDone;
		}
	}

	public static class AssetBundleManager
	{
		private static string sourceFolder = string.Empty;

		/// <summary>
		/// Bundles are read from this folder (a file URL), under the platform's name.
		/// </summary>
		public static void SetSourceAssetBundleURL (string url)
		{
			sourceFolder = url.StartsWith ("file://") ? url.Substring ("file://".Length) : url;
		}

		/// <summary>
		/// Nothing to set up: returns an operation that is already done.
		/// </summary>
		public static AssetBundleLoadOperation Initialize ()
		{
			return new AssetBundleLoadDoneOperation ();
		}

		/// <summary>
		/// Opens the level when its bundle file exists; otherwise reports the missing bundle, opens
		/// nothing and returns an operation that is already done.
		/// </summary>
		public static AssetBundleLoadOperation LoadLevelAsync (string assetBundleName, string levelName, bool isAdditive)
		{
			string bundlePath = Path.Combine (sourceFolder, Utility.GetPlatformName (), assetBundleName);
			if (!File.Exists (bundlePath)) {
				Debug.Log ("AssetBundleManager: asset bundle '" + assetBundleName + "' not found at " + bundlePath + "; level '" + levelName + "' not loaded");
				return new AssetBundleLoadDoneOperation ();
			}

			return new AssetBundleLoadLevelOperation (isAdditive ? Application.LoadLevelAdditiveAsync (levelName) : Application.LoadLevelAsync (levelName));
		}
	}
}
