using UnityEngine;
using UnityEngine.UI;

public static partial class GameStart
{
	/// <summary>
	/// The online controllers and panels: multiplayer, network, arenas, friends, requests, lobby
	/// chat and emotes.
	/// </summary>
	static void BuildOnline(GameController gc, HudController hud)
	{
		GameObject root = gc.gameObject;
		root.AddComponent<PhotonView>();
		gc.multiplayer = root.AddComponent<MultiplayerController>();
		gc.networkController = root.AddComponent<NetworkController>();
		gc.arenaController = root.AddComponent<ArenaController>();
		gc.pvpArenaController = root.AddComponent<PVPArenaController>();

		Transform parent = hud.transform;
		hud.ui_FriendsList = OnlinePanel<UI_FriendsList>(parent, Prefab<UI_FriendListRow>("UI_FriendListRow").gameObject);
		hud.ui_FriendsList.transform.Find("onlineOnly").GetComponent<Toggle>().isOn = false;
		hud.ui_FriendRequest = OnlinePanel<UI_FriendRequest>(parent, Prefab<UI_FriendRequestRow>("UI_FriendRequestRow").gameObject);
		hud.ui_LobbyChat = OnlinePanel<UI_LobbyChat>(parent, Prefab<UI_ChatText>("UI_ChatText").gameObject, "chatPrefab");
		hud.ui_LobbyChat.GetComponent<CanvasGroup>().alpha = 0f;
		hud.ui_LobbyChat.GetComponent<CanvasGroup>().blocksRaycasts = false;
		hud.ui_Emotes = OnlinePanel<UI_Emotes>(parent, Prefab<UI_Emote>("UI_Emote").gameObject);
		Set(hud.ui_Emotes, "emotes", Blanks("emote", 8));
		hud.ui_Leaderboard = OnlinePanel<UI_Leaderboard>(parent, null);
		hud.ui_Multiplayer = OnlinePanel<UI_Multiplayer>(parent, null);
		hud.ui_MultiplayerOptions = OnlinePanel<UI_MultiplayerOptions>(parent, null);
	}

	/// <summary>
	/// A panel named after its class with its row prefab; panels show and hide through their
	/// canvas group.
	/// </summary>
	static T OnlinePanel<T>(Transform parent, GameObject prefab, string prefabField = "prefab") where T : Component
	{
		T c = Node(typeof(T).Name, parent).AddComponent<T>();
		if (prefab != null)
			Set(c, prefabField, prefab);
		Fill(c);
		UI_Panel panel = c as UI_Panel;
		if (panel != null)
			panel.useCanvas = true;
		return c;
	}
}
