using UnityEngine;

/// <summary>
/// The support mail, addressed to the translated support address with the account ids in the body.
/// </summary>
public class OptionsController : MonoBehaviour
{
	static OptionsController _instance;
	public static OptionsController instance { get { return _instance; } }

	void Awake()
	{
		_instance = this;
	}

	public void SupportEmail()
	{
		GameController gc = GameController.instance;
		string body = "UID: " + gc.UID + "\nAID: " + gc.multiplayer.AccountID + "\nV: " + (string)Definitions.AppBuildVersion;
		Application.OpenURL("mailto:" + gc.lang.Translate(Translations.kAccountSupport2) + "?subject=" + System.Uri.EscapeDataString(gc.lang.Translate(Translations.kAccountSupport))
			+ "&body=" + System.Uri.EscapeDataString(body));
	}
}
