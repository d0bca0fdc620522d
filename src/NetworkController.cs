using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The connection to the game server: joins its lobby, finds which friends are online and where,
/// joins a friend's room, opens and closes the room, and passes friend requests to the HUD.
/// Photon calls the On... methods by name.
/// </summary>
public class NetworkController : MonoBehaviour
{
	public delegate void OnConnected(bool master);
	/// <summary>
	/// In a room, as its master or as a guest.
	/// </summary>
	public event OnConnected onConnected;
	public delegate void OnConnectedToLobby();
	public event OnConnectedToLobby onConnectedToLobby;
	public delegate void OnDisconnected();
	public event OnDisconnected onDisconnected;

	[SerializeField]
	private string gameVersion = "1.0";

	PhotonView photonView;

	void Awake()
	{
		photonView = GetComponent<PhotonView>();
	}

	/// <summary>
	/// Connects as the install's UID, the id friends add, with the character's name as nickname.
	/// </summary>
	public void Connect()
	{
		PhotonNetwork.AuthValues = new AuthenticationValues(GameController.instance.UID);
		PhotonNetwork.playerName = GameController.instance.character.CharName;
		Hashtable properties = new Hashtable();
		properties["nickname"] = GameController.instance.character.CharName;
		PhotonNetwork.player.SetCustomProperties(properties);
		PhotonNetwork.ConnectUsingSettings(gameVersion);
	}

	public void Disconnect()
	{
		PhotonNetwork.Disconnect();
	}

	public void FindFriends()
	{
		PhotonNetwork.FindFriends(FriendsController.instance.Friends);
	}

	public void JoinFriendGame(string room)
	{
		PhotonNetwork.JoinRoom(room);
	}

	/// <summary>
	/// Lets players join the room again.
	/// </summary>
	public void OpenRoom()
	{
		if (PhotonNetwork.inRoom)
			PhotonNetwork.room.open = true;
	}

	/// <summary>
	/// Closes the room to joining players, keeping at most maxPlayers in it.
	/// </summary>
	public void CloseRoom(int maxPlayers)
	{
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.room.open = false;
			PhotonNetwork.room.maxPlayers = maxPlayers;
		}
	}

	/// <summary>
	/// Asks a player in the room to be friends.
	/// </summary>
	public void SendFriendRequest(PhotonPlayer player)
	{
		photonView.RPC("RpcFriendRequest", player, GameController.instance.multiplayer.AccountID);
	}

	[PunRPC]
	void RpcFriendRequest(string accountId, PhotonMessageInfo info)
	{
		GameController.instance.hud.ui_FriendRequest.IncomingRequest(info.sender, accountId);
	}

	void OnJoinedLobby()
	{
		if (onConnectedToLobby != null)
			onConnectedToLobby();
	}

	void OnJoinedRoom()
	{
		if (onConnected != null)
			onConnected(PhotonNetwork.isMasterClient);
	}

	void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		GameController.instance.hud.ui_Multiplayer.HideConnectMask();
		GameController.instance.hud.ui_Message.Show(Translations.kUnableToJoinRoom, true);
	}

	void OnDisconnectedFromPhoton()
	{
		if (onDisconnected != null)
			onDisconnected();
	}

	void OnUpdatedFriendList()
	{
		GameController.instance.hud.ui_FriendsList.ShowFriendsList(PhotonNetwork.Friends);
	}
}
