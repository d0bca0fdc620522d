using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The online menu: connect to the lobby, host the player's world as a room, the friends list, the
/// lobby chat and leaving. The connect mask covers the screen while a connection or a join is under
/// way.
/// </summary>
public class UI_Multiplayer : UI_Panel
{
	[SerializeField]
	private GameObject connectMask;
	[SerializeField]
	private Button hostButton;

	void Start()
	{
		CanvasOn(false);
		connectMask.SetActive(false);
		NetworkController network = GameController.instance.networkController;
		network.onConnectedToLobby += HideConnectMask;
		network.onConnected += GameController_instance_networkController_onConnected;
		network.onDisconnected += HideConnectMask;
	}

	void GameController_instance_networkController_onConnected(bool master)
	{
		HideConnectMask();
		Close();
	}

	public void ShowConnectMask()
	{
		connectMask.SetActive(true);
	}

	public void HideConnectMask()
	{
		connectMask.SetActive(false);
	}

	public void Connect()
	{
		GameController.instance.sound.PlayClick();
		ShowConnectMask();
		GameController.instance.networkController.Connect();
	}

	/// <summary>
	/// Opens the player's world as a room named by its UID, the id friends find it by; the player
	/// plays on there as master.
	/// </summary>
	public void Host()
	{
		GameController.instance.sound.PlayClick();
		if (PhotonNetwork.CreateRoom(GameController.instance.UID))
			ShowConnectMask();
	}

	public void Friends()
	{
		GameController.instance.hud.ui_FriendsList.Show();
	}

	public void LobbyChat()
	{
		GameController.instance.hud.ui_LobbyChat.Show();
	}

	public void Leave()
	{
		GameController.instance.sound.PlayClick();
		GameController.instance.networkController.Disconnect();
		GameController.instance.hud.ui_FriendsList.Close();
		GameController.instance.hud.ui_LobbyChat.Close();
		Close();
	}
}
