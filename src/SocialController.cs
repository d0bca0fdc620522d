using UnityEngine;

/// <summary>
/// Google sign-in for the cloud saves, kept to the Google account first used on this install,
/// and sharing.
/// </summary>
public class SocialController : MonoBehaviour
{
	public delegate void GoogleAuthenticated();
	public event GoogleAuthenticated googleAuthenticated;

	static SocialController _instance;
	public static SocialController instance { get { return _instance; } }

	void Awake()
	{
		_instance = this;
	}

	public void SigninGoogle()
	{
		if (Social.localUser.authenticated)
		{
			GameController.instance.hud.ui_Message.Show(Translations.kAlreadySignedIn, true);
			return;
		}
		Social.localUser.Authenticate(OnAuthenticated);
	}

	void OnAuthenticated(bool success)
	{
		if (!success)
		{
			GameController.instance.hud.ui_Message.Show(Translations.kInvalidGoogle, true);
			return;
		}
		if (googleAuthenticated != null)
			googleAuthenticated();
	}

	/// <summary>
	/// The first signed-in account is stored in the global save; a later different account is not
	/// valid.
	/// </summary>
	public bool ValidateGoogleId
	{
		get
		{
			string path = Definitions.kSavePath_g + "&tag=ggid";
			if (!ES2.Exists(path))
				ES2.Save<string>(Social.localUser.id, path);
			return ES2.Load<string>(path) == Social.localUser.id;
		}
	}

	public void PostFacebook()
	{
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + ShareLink);
	}

	public void ShareOthers()
	{
		Application.OpenURL("sms:?body=" + ShareLink);
	}

	string ShareLink
	{
		get { return "https://play.google.com/store/apps/details?id=" + Application.identifier; }
	}
}
