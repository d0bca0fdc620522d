/*
 * Plays the online panels against the local backend that Play starts; the constructor opens the
 * multiplayer panel and connects. Helpers read labels and active list rows by object path, type a
 * friend id, and build remote PhotonPlayers with a nickname property. A nested chat listener
 * connects in-process as a second lobby user, and the lobby test pumps it with Service to collect
 * what it received. Requests from others are injected by calling the request panel directly. The
 * arena and room tests drive the player or the controllers and then check flags and the Photon
 * room.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The online jobs played through the game: the lobby of the local game server, friends, the
/// lobby chat (with a second chat user in this process), the PVP arena's master and emotes.
/// </summary>
public class OnlineTests
{
	readonly Play play;
	HudController Hud { get { return play.Gc.hud; } }
	Dictionary<string, string> Friends { get { return FriendsController.instance.friendsList; } }

	public OnlineTests()
	{
		play = new Play();
		play.StartWorld();
		play.Call("UI_Multiplayer", "Show");
		play.Call("UI_Multiplayer", "Connect");
		play.Wait(0.5f);
	}

	/// <summary>
	/// An InputField is checked first, because its text is the typed value. A legacy Text comes
	/// next, and a TextMeshPro label is the fallback.
	/// </summary>
	static string Text(string obj)
	{
		GameObject go = EngineHost.Find(obj);
		if (go.GetComponent<InputField>() != null)
			return go.GetComponent<InputField>().text;
		return go.GetComponent<Text>() != null ? go.GetComponent<Text>().text : go.GetComponent<TMPro.TextMeshProUGUI>().text;
	}

	/// <summary>
	/// Only active rows count, so a row that was deactivated reads as gone.
	/// </summary>
	static List<string> Rows(string list)
	{
		List<string> rows = new List<string>();
		foreach (Transform row in EngineHost.Find(list).transform)
			if (row.gameObject.activeSelf)
				rows.Add(row.GetComponentInChildren<Text>().text);
		return rows;
	}

	void AddFriend(string id)
	{
		EngineHost.Type("UI_FriendsList/input", id);
		play.Call("UI_FriendsList", "AddFriend");
	}

	static PhotonPlayer Other(string userId, string nickname)
	{
		// The request panel shows the nickname property, so the rows below read "Cy".
		PhotonPlayer player = new PhotonPlayer(false, nickname) { userId = userId };
		player.customProperties["nickname"] = nickname;
		return player;
	}

	[Fact]
	public void FriendsAreAddedFoundAskedJoinedAndRemoved()
	{
		play.Call("UI_Multiplayer", "Friends");
		AddFriend("BoB123");
		Assert.Equal("", Text("UI_FriendsList/input"));
		play.Call("UI_FriendsList", "Refresh");
		play.Wait(0.2f);
		// The id typed as "BoB123" is stored and shown lowercase, and the input is cleared after
		// adding.
		Assert.Equal("bob123", Text("UI_FriendListRow(Clone)/uid"));
		Assert.False(EngineHost.Find("UI_FriendListRow(Clone)/onlineStatus").GetComponent<Image>().enabled);

		play.Call("UI_FriendListRow(Clone)", "Join");
		play.Wait(0.2f);
		// Joining a friend who is in no room hides the connect mask again and logs the failure.
		Assert.False(EngineHost.Find("UI_Multiplayer/connectMask").activeSelf);
		Assert.Contains("Message: Unable to join room", play.Log.ToString());

		// Another player's request arrives as its RPC delivers it.
		Hud.ui_FriendRequest.IncomingRequest(Other("cy7", "Cy"), "acc-cy");
		Assert.Equal(new[] { "Cy" }, Rows("UI_FriendRequest/transform"));
		play.Call("UI_FriendRequestRow(Clone)", "Accept");
		Assert.Equal("acc-cy", Friends["cy7"]);
		Assert.Empty(Rows("UI_FriendRequest/transform"));
		Assert.Contains("Message: Friend request accepted", play.Log.ToString());

		play.Call("UI_FriendListRow(Clone)", "Remove");
		play.Call("UI_Confirm", "No");
		Assert.True(Friends.ContainsKey("bob123"));
		play.Call("UI_FriendListRow(Clone)", "Remove");
		play.Call("UI_Confirm", "Yes");
		Assert.Equal(new[] { "cy7" }, FriendsController.instance.Friends);
		play.NoExceptions();

		// A new Play on the same data folder restarts from the saved files, so the list read after
		// it comes from storage.
		new Play(play.DataDir);
		Assert.Equal(new[] { "cy7" }, FriendsController.instance.Friends);
	}

	[Fact]
	public void AMissingIdYourOwnIdAndADuplicateAddNoFriend()
	{
		AddFriend("");
		Assert.Contains("Message: Please enter your friend's UID", play.Log.ToString());
		// Adding your own UID adds nothing and leaves the id in the input.
		AddFriend(play.Gc.UID);
		Assert.Empty(Friends);
		Assert.Equal(play.Gc.UID, Text("UI_FriendsList/input"));
		int updates = 0;
		FriendsController.instance.onUpdated += () => updates++;
		AddFriend("dan1");
		AddFriend("DAN1");
		// "dan1" and "DAN1" count as one friend, so the updated event fires once.
		Assert.Equal(1, updates);
		Assert.Equal(new[] { "dan1" }, FriendsController.instance.Friends);
	}

	[Fact]
	public void AnotherRequestFromTheSamePlayerWaitsNinetySeconds()
	{
		PhotonPlayer cy = Other("cy7", "Cy");
		Hud.ui_FriendRequest.IncomingRequest(cy, "acc-cy");
		play.Call("UI_FriendRequestRow(Clone)", "No");
		// After a "No", a second request from the same player shows no row. Once 91 s have passed,
		// a request shows again.
		Hud.ui_FriendRequest.IncomingRequest(cy, "acc-cy");
		Assert.Empty(Rows("UI_FriendRequest/transform"));
		play.Wait(91f);
		Hud.ui_FriendRequest.IncomingRequest(cy, "acc-cy");
		Assert.Equal(new[] { "Cy" }, Rows("UI_FriendRequest/transform"));
		Assert.Empty(Friends);
	}

	/// <summary>A second chat user in this process, on the lobby channel.</summary>
	class Peer : IChatClientListener
	{
		public readonly ChatClient client;
		public readonly List<string> got = new List<string>();
		/// <summary>
		/// Nothing arrives until Service is called on client, so the test pumps it after each
		/// exchange.
		/// </summary>
		public Peer(string id) { client = new ChatClient(this); client.Connect("app", "1.0", new AuthenticationValues(id)); }
		public void OnConnected() { client.Subscribe(new[] { "lobby" }); }
		/// <summary>
		/// Only the first sender and message of each batch are recorded, as "sender:message".
		/// </summary>
		public void OnGetMessages(string channelName, string[] senders, object[] messages) { got.Add(senders[0] + ":" + messages[0]); }
		public void OnPrivateMessage(string sender, object message, string channelName) { got.Add("@" + sender + ":" + message); }
		public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message) { }
		public void OnDisconnected() { }
		public void OnChatStateChange(ChatState state) { }
		public void OnSubscribed(string[] channels, bool[] results) { }
		public void OnUnsubscribed(string[] channels) { }
		public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
	}

	void Say(string line)
	{
		EngineHost.Type("UI_LobbyChat/input", line);
		play.Call("UI_LobbyChat", "SendChat");
		play.Wait(0.1f);
	}

	[Fact]
	public void LobbyChatSendsPublicAndPrivateLinesReceivesAndLeaves()
	{
		string me = play.Gc.multiplayer.AccountID;
		Peer bob = new Peer("bob");
		bob.client.Service();
		play.Call("UI_Multiplayer", "LobbyChat");
		Assert.Equal(new[] { me + " I have returned!" }, Rows("UI_LobbyChat/list"));

		Say("hello all");
		// "@bob hi bob" goes privately to bob with the text " hi bob", keeping the leading space.
		// A bare "@bob" has no text after the name, so it goes to the channel as a public line.
		Say("@bob hi bob");
		Say("@bob");
		bob.client.PublishMessage("lobby", "hi Ann");
		bob.client.SendPrivateMessage(me, "psst");
		play.Wait(0.1f);
		bob.client.Service();
		Assert.Equal(new[] { me + ":hello all", "@" + me + ": hi bob", me + ":@bob", "bob:hi Ann", "@bob:psst" }, bob.got);
		// Public lines show the sender in its hero colour, private ones in purple. The first row
		// is the join line posted on entering the lobby chat.
		Assert.Equal(new[] { me + " I have returned!", Definitions.HeroColor(me) + ": hello all", "<color=purple>" + me + ":  hi bob</color>",
			Definitions.HeroColor(me) + ": @bob", Definitions.HeroColor("bob") + ": hi Ann", "<color=purple>bob: psst</color>" }, Rows("UI_LobbyChat/list"));

		play.Call("UI_Multiplayer", "Leave");
		play.Wait(0.5f);
		bob.client.Service();
		// Leaving posts a farewell line to the channel and clears the chat list.
		Assert.Equal(me + ":I will be back!", bob.got[^1]);
		Assert.Empty(Rows("UI_LobbyChat/list"));
		play.NoExceptions();
	}

	void HitArenaMaster()
	{
		// The arena master is reached by hitting while standing at (13, 24) facing left, which
		// opens its confirmation.
		play.Stand(13f, 24f, -1f, 0f);
		play.Hit();
		Assert.Equal("Are you ready?", Text("UI_Confirm/message"));
	}

	[Fact]
	public void TheArenaMasterStartsTheBattleAfterTheCountdownAndEmotesShow()
	{
		HitArenaMaster();
		play.Call("UI_Confirm", "Yes");
		play.Wait(2.5f);
		// The countdown has not finished at 2.5 s but has by 3.5 s, and the last count logged is
		// 1.
		Assert.False(play.Gc.pvpArenaController.BattleMode);
		play.Wait(1f);
		Assert.True(play.Gc.pvpArenaController.BattleMode);
		Assert.Contains("Message: Match starts in 1", play.Log.ToString());

		play.Call("UI_MultiplayerOptions", "Show");
		play.Call("UI_MultiplayerOptions", "Emotes");
		play.Call("UI_Emote(Clone)#3", "SendEmote");
		Assert.False(Hud.ui_Emotes.Active || Hud.ui_MultiplayerOptions.Active);
		// The third emote button shows the sprite the assertion names above the player, and it is
		// removed after 3.2 s.
		Assert.Equal("emote_2", play.Gc.player.transform.Find("Emote").GetComponent<SpriteRenderer>().sprite.name);
		play.Wait(3.2f);
		Assert.Null(play.Gc.player.transform.Find("Emote"));
		play.NoExceptions();
	}

	[Fact]
	public void ACancelledEntryStartsNoBattleAndDeathEndsIt()
	{
		HitArenaMaster();
		play.Call("UI_Confirm", "No");
		play.Wait(4f);
		Assert.False(play.Gc.pvpArenaController.BattleMode);
		// After a cancelled entry, EnterBattle starts the same countdown directly; a lethal hit
		// then ends battle mode.
		play.Gc.pvpArenaController.EnterBattle();
		play.Wait(3.5f);
		Assert.True(play.Gc.pvpArenaController.BattleMode);
		play.Gc.player.TakeDamage(10000, null);
		Assert.False(play.Gc.pvpArenaController.BattleMode);
		play.NoExceptions();
	}

	[Fact]
	public void AHostedRoomIsClosedToFourByTheDungeonAndReopenedByADeath()
	{
		play.Call("UI_Multiplayer/hostButton", "onClick");
		play.Wait(0.1f);
		// Hosting names the room after the player's UID.
		Assert.True(play.Gc.multiplayer.online && play.Gc.multiplayer.IsMaster && !Hud.ui_Multiplayer.Active);
		Assert.Equal(play.Gc.UID, PhotonNetwork.room.name);
		play.Gc.dungeonController.TurnOn();
		play.Gc.dungeonController.InitDungeon(0);
		Assert.Equal(4, Object.FindObjectsOfType<Unit>().Length);
		// Starting the dungeon closes the room and sets four players; a death opens it again.
		Assert.False(PhotonNetwork.room.open);
		Assert.Equal(4, PhotonNetwork.room.maxPlayers);
		play.Gc.player.TakeDamage(10000, null);
		Assert.True(PhotonNetwork.room.open);
		play.Call("UI_Multiplayer", "Leave");
		Assert.False(play.Gc.multiplayer.inRoom);
		play.NoExceptions();
	}
}
