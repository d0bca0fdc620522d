using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The player's side of multiplayer: the account id, whether the game is online or in a room and
/// who is master there, the modes that change the rules (PVP, arena, dungeon, build lock), the
/// players of the game, emotes and accepted friend requests. Offline the local player is alone and
/// master of its own world.
/// </summary>
public class MultiplayerController : MonoBehaviour
{
	public delegate void OnFriendAdded(PhotonPlayer player);
	/// <summary>
	/// A player accepted this player's friend request.
	/// </summary>
	public event OnFriendAdded onFriendAdded;

	public bool PVP;
	public bool Arena;
	public bool Dungeon;
	public ObscuredBool buildLock;
	public List<PlayerController> players = new List<PlayerController>();

	[SerializeField]
	private float emoteTime = 3f;

	ObscuredString accountId;
	PhotonView photonView;

	void Awake()
	{
		photonView = GetComponent<PhotonView>();
		Load();
	}

	void Start()
	{
		GameController.instance.onPlayerCreated += GameController_instance_onPlayerCreated;
	}

	void GameController_instance_onPlayerCreated()
	{
		players.Clear();
		players.Add(GameController.instance.player);
	}

	public string AccountID
	{
		get { return accountId; }
	}

	/// <summary>
	/// In a game with other players, that is in a room of the game server; the lobby alone (friends,
	/// chat) leaves the world's rules as offline.
	/// </summary>
	public bool online
	{
		get { return PhotonNetwork.connected && PhotonNetwork.inRoom; }
	}

	public bool inRoom
	{
		get { return PhotonNetwork.inRoom; }
	}

	/// <summary>
	/// The room's master client decides for everyone; offline the player is its own master.
	/// </summary>
	public bool IsMaster
	{
		get { return !inRoom || PhotonNetwork.isMasterClient; }
	}

	/// <summary>
	/// This client sends the master's RPCs; offline they run locally.
	/// </summary>
	public bool MasterRpc
	{
		get { return IsMaster; }
	}

	public bool MyWorld
	{
		get { return GameController.instance.world.MyWorld; }
	}

	/// <summary>
	/// Playing in another player's world, whose map comes from its host.
	/// </summary>
	public bool OtherMode
	{
		get { return !IsMaster; }
	}

	/// <summary>
	/// The player whose world is played: the local player while master.
	/// </summary>
	public PlayerController hostPlayer
	{
		get { return IsMaster ? GameController.instance.player : null; }
	}

	/// <summary>
	/// The account id is made once and kept in the global save; a restored global save brings its
	/// own.
	/// </summary>
	public void Load()
	{
		string path = Definitions.kSavePath_g + "&tag=acid";
		if (ES2.Exists(path))
			accountId = ES2.Load<string>(path);
		else
		{
			accountId = Guid.NewGuid().ToString("N").Substring(0, 12);
			Save();
		}
	}

	public void Save()
	{
		ES2.Save<string>(accountId, Definitions.kSavePath_g + "&tag=acid");
	}

	public void SendEmote(int index)
	{
		photonView.RPC("RpcEmote", PhotonTargets.All, index);
	}

	[PunRPC]
	void RpcEmote(int index, PhotonMessageInfo info)
	{
		PlayerController player = PlayerOf(info.sender);
		if (player == null)
			return;
		GameObject emote = new GameObject("Emote");
		emote.AddComponent<SpriteRenderer>().sprite = GameController.instance.hud.ui_Emotes.Emote(index);
		emote.transform.SetParent(player.transform, false);
		emote.transform.localPosition = new Vector3(0f, 1.2f, 0f);
		Destroy(emote, emoteTime);
	}

	/// <summary>
	/// Tells the player who asked that the request is accepted, with this player's account id.
	/// </summary>
	public void AcceptFriendRequest(PhotonPlayer player)
	{
		photonView.RPC("RpcFriendAccepted", player, AccountID);
	}

	[PunRPC]
	void RpcFriendAccepted(string accountId, PhotonMessageInfo info)
	{
		FriendsController.instance.AddFriend(info.sender.userId, accountId);
		if (onFriendAdded != null)
			onFriendAdded(info.sender);
	}

	/// <summary>
	/// The player object that the sender owns; the local player for this client's own messages.
	/// </summary>
	PlayerController PlayerOf(PhotonPlayer sender)
	{
		if (sender == null || sender.isLocal)
			return GameController.instance.player;
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i] != null && players[i].GetComponent<PhotonView>().owner == sender)
				return players[i];
		}
		return null;
	}
}
