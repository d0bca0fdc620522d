/*
 * Fetches a comma-separated settings line from a server at startup, retrying every 5 seconds until
 * a non-empty reply arrives, and exposes each field through a static read-only property. Part of
 * the settings is also cached in the global save file, so Load can apply earlier values before the
 * live reply arrives.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class ServerController : MonoBehaviour {

	#region Settings
	/// <summary>
	/// Static, so every instance and every static property shares one set of values; the Obscured
	/// types convert implicitly to their plain types when read.
	/// </summary>
	private static ObscuredDouble TS;
	private static ObscuredBool UPDATED;
	private static ObscuredFloat SERVERVER;
	private static ObscuredBool NEEDUPDATE;
	private static ObscuredBool validated;
	private static ObscuredBool BLOCKSINGLEGOOGLE;
	private static ObscuredBool INTERSTITIAL;
	private static ObscuredString MYIP = string.Empty;
	private static ObscuredBool CUSTOMLOG = true;

	public ObscuredString url = "https://www.game-backend.example/app/check.php?a=psg3";
	private WaitForSeconds retry = new WaitForSeconds(5f);
	#endregion

	#region Properties
	public static double Timestamp {
		get { return (double)TS; }
	}
	public static bool CustomLog {
		get { return CUSTOMLOG; }
	}
	public static bool IsUpdated {
		get { return UPDATED; }
	}
	public static string IP {
		get { return MYIP; }
	}
	public static bool ServerChecked {
		// validated can come from the cached flag in Load, but UPDATED is only set by a live reply
		// in this run, so both are needed.
		get { return (bool)validated && (bool)UPDATED; }
	}
	public static bool BlockNoGoogleSingle {
		get { return BLOCKSINGLEGOOGLE; }
	}
	public static bool ForceUpdate {
		get { return NEEDUPDATE; }
	}
	public static float ServerVersion {
		get { return SERVERVER; }
	}
	public static bool Validated {
		get { return validated; }
	}
	public static bool HaveInterstitial {
		get { return INTERSTITIAL; }
	}
	#endregion

	#region Gameflow
	void Load(){
		if (ES2.Exists (Definitions.kSavePath_g + "&tag=vvdv")) {
			validated = true;
		} else {
			validated = false;
		}
		if (ES2.Exists (Definitions.kSavePath_g + "&tag=dddd")) {
			SERVERVER = ES2.Load<float> (Definitions.kSavePath_g + "&tag=dddd");
		}
		if (ES2.Exists (Definitions.kSavePath_g + "&tag=dddc")) {
			NEEDUPDATE = ES2.Load<bool> (Definitions.kSavePath_g + "&tag=dddc");
		}
		if (ES2.Exists (Definitions.kSavePath_g + "&tag=nongb")) {
			BLOCKSINGLEGOOGLE = ES2.Load<bool> (Definitions.kSavePath_g + "&tag=nongb");
		}
	}

	/// <summary>
	/// StartCoroutine runs Check until it yields on the request, then Load applies the cached
	/// values; a later reply overwrites them. TS keeps this fixed value until that reply arrives.
	/// </summary>
	void Awake () {
		UPDATED = false;
		TS = 1487456998d;
		StartCoroutine (Check ());
		Load ();
	}
	#endregion

	#region Server check
	private IEnumerator Check () {
		string myUrl = url;
		if (myUrl.StartsWith ("http://", System.StringComparison.OrdinalIgnoreCase)) {
			myUrl = "https://" + myUrl.Substring ("http://".Length);
		}
		// Non-Android platforms append "ios" to the last query value before the version is added.
		if (Application.platform != RuntimePlatform.Android) {
			myUrl += "ios";
		}
		myUrl = myUrl + "&v=" + (string)Definitions.AppBuildVersion;
		WWW hs_get = new WWW (myUrl);
		yield return hs_get;
		if (hs_get.error != null) {
			yield return retry;
			StartCoroutine (Check ());
		} else if (hs_get.text.Length <= 0 || hs_get.text == string.Empty) {
			yield return retry;
			StartCoroutine (Check ());
		} else {
			// The reply needs at least seven fields in this order: timestamp, version,
			// force-update flag, IP, Google block flag, interstitial flag and custom-log flag.
			// Flags are "1" for true, and the version is parsed with the invariant culture, so
			// "1.5" parses on every locale.
			string[] rows = hs_get.text.Split (","[0]);
			TS = (double)int.Parse (rows[0]);
			SERVERVER = float.Parse (rows[1], System.Globalization.CultureInfo.InvariantCulture);
			NEEDUPDATE = int.Parse (rows[2]) == 1;
			MYIP = rows[3];
			BLOCKSINGLEGOOGLE = int.Parse (rows[4]) == 1;
			INTERSTITIAL = int.Parse (rows[5]) == 1;
			CUSTOMLOG = int.Parse (rows[6]) == 1;
			UPDATED = true;
			validated = true;
			SaveSettings ();
		}
	}

	/// <summary>
	/// Only these four values are stored; TS, the IP, the interstitial flag and the custom-log flag
	/// fall back to their defaults on each launch.
	/// </summary>
	void SaveSettings () {
		ES2.Save<float> (SERVERVER, Definitions.kSavePath_g + "&tag=dddd");
		ES2.Save<bool> (NEEDUPDATE, Definitions.kSavePath_g + "&tag=dddc");
		ES2.Save<bool> (true, Definitions.kSavePath_g + "&tag=vvdv");
		ES2.Save<bool> (BLOCKSINGLEGOOGLE, Definitions.kSavePath_g + "&tag=nongb");
	}

	/// <summary>
	/// Clears the stored validation flag and the in-memory one.
	/// </summary>
	public static void Reset () {
		ES2.Delete (Definitions.kSavePath_g + "&tag=vvdv");
		validated = false;
	}
	#endregion
}
