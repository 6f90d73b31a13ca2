using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Logging helpers: messages go to the engine log, and optionally to an on-screen Text.
/// </summary>
public class DebugHelpers {

	public static void Log(object message) {
		Debug.Log(message);
	}

	public static void Log(object message, Text outText) {
		Debug.Log(message);
		if (outText != null) {
			outText.text = message.ToString();
		}
	}

	/// <summary>
	/// The id by which the ad service knows this device: the MD5 of the device id, upper-case hex.
	/// </summary>
	public static string GetAndroidAdMobID() {
		using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create()) {
			byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));
			return System.BitConverter.ToString(hash).Replace("-", "").ToUpper();
		}
	}
}
