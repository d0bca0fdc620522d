using UnityEngine;

/// <summary>
/// The player's online options: emotes, and the notice that a friend request was accepted.
/// </summary>
public class UI_MultiplayerOptions : UI_Panel
{
	void Start()
	{
		CanvasOn(false);
		GameController.instance.multiplayer.onFriendAdded += GameController_instance_multiplayer_onFriendAdded;
	}

	public void GameController_instance_multiplayer_onFriendAdded(PhotonPlayer player)
	{
		GameController.instance.hud.ui_Message.Show(Translations.kFriendAccepted, true);
	}

	public void Emotes()
	{
		GameController.instance.hud.ui_Emotes.Show();
	}
}
