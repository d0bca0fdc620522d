/*
 * Bridges the lobby to a Photon Chat "lobby" channel and raises events that other scripts
 * subscribe to for incoming chat and chat connection changes. Start hooks the network controller
 * so that reaching the lobby connects chat, and both a network connect and a network disconnect
 * close it again. Connecting starts a per-frame coroutine that pumps the chat client while the
 * chatting flag is set. Once connected, the client subscribes to the lobby channel and announces
 * the player there.
 */
using UnityEngine;
using ExitGames.Client.Photon.Chat;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using MovementEffects;

public class LobbyChatController : MonoBehaviour, IChatClientListener
{

    ChatClient chatClient;
    private string[] lobbySubscription;
    /// <summary>
    /// Gates the Service loop in _RefreshChat; cleared by _DisconnectLobbyChat and OnDisconnected,
    /// which ends that loop.
    /// </summary>
    private bool chatting;
    private static LobbyChatController _instance;
    AuthenticationValues authValues;

    public delegate void OnChatReceived(string from, string chat, bool priv);
    public event OnChatReceived onChatReceived;
    public delegate void OnDisconnectedChat();
    public event OnDisconnectedChat onDisconnectedChat;
    public delegate void OnConnectedChat();
    public event OnConnectedChat onConnectedChat;

    public static LobbyChatController instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        chatClient = new ChatClient(this);
        lobbySubscription = new string[] { "lobby" };
        authValues = new AuthenticationValues();
        authValues.AuthType = CustomAuthenticationType.None;
    }

    void Start()
    {
        GameController.instance.networkController.onConnectedToLobby += ConnectLobbyChat;
        GameController.instance.networkController.onConnected += GameController_instance_networkController_onConnected;
        GameController.instance.networkController.onDisconnected += GameController_instance_networkController_onDisconnected;
    }


    private void GameController_instance_networkController_onDisconnected()
    {
        Timing.RunCoroutine(_DisconnectLobbyChat());
    }

    private void GameController_instance_networkController_onConnected(bool master)
    {
        // Both network events close chat, not only the disconnect.
        Timing.RunCoroutine(_DisconnectLobbyChat());
    }

    private void ConnectLobbyChat()
    {
        // A missing key reads as an empty string, which falls through to the US default below.
        string region = PlayerPrefs.GetString("PUNCloudBestRegion");
        if (region == "us")
        {
            chatClient.ChatRegion = "US";
        }
        else if (region == "asia")
        {
            chatClient.ChatRegion = "ASIA";
        }
        else if (region == "eu")
        {
            chatClient.ChatRegion = "EU";
        }
        else
        {
            chatClient.ChatRegion = "US";
        }

        chatting = true;
        // The account ID becomes the chat user ID, so private messages are addressed by it.
        authValues.UserId = GameController.instance.multiplayer.AccountID;
        chatClient.Connect("YOUR_PHOTON_CHAT_APP_ID", "1.0", authValues);

        Timing.RunCoroutine(_RefreshChat());
    }

    IEnumerator<float> _DisconnectLobbyChat()
    {
        // The exit notice goes out before unsubscribing; the quarter-second wait lets the
        // still-running _RefreshChat loop service the client and send it before Disconnect.
        chatClient.PublishMessage("lobby", Translations.kExitLobby);
        yield return Timing.WaitForSeconds(0.25f);
        chatClient.Unsubscribe(lobbySubscription);
        chatClient.Disconnect();
        chatting = false;
    }

    IEnumerator<float> _RefreshChat()
    {
        // Yields before each Service call, so the first pump happens one frame after Connect.
        while (chatting)
        {
            yield return 0f;
            chatClient.Service();
        }
    }


    public void SendChat(string chat, string channel = "lobby")
    {
        string toName = string.Empty;
        // A leading "@" names a private recipient up to the first space; for "@bob hi", toName is
        // "bob" and chat becomes " hi", keeping the leading space. "@bob" with no space leaves
        // toName empty, so the whole text is published to the channel.
        if (chat.Length > 0 && chat.Substring(0, 1) == "@")
        {
            for (int i = 1; i < chat.Length; i++)
            {
                if (chat.Substring(i, 1) == " ")
                {
                    toName = chat.Substring(1, i - 1);
                    chat = chat.Substring(i, chat.Length - i); //chat text is whatever's left
                    break;
                }
            }

        }
        if (toName != string.Empty)
        {
            chatClient.SendPrivateMessage(toName, chat);
        }
        else
        {
            chatClient.PublishMessage(channel, chat);
        }

    }


    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        var msg = string.Empty;

        // Senders and messages are read in parallel by index, and each message is cast to string,
        // so a non-string payload would throw here.
        for (int i = 0; i < senders.Length; i++)
        {
            msg += senders[i] + "=" + messages[i] + ", ";
            if (onChatReceived != null)
                onChatReceived(senders[i], (string)messages[i], false);
        }
    }


    public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
    }



    #region IChatClientListener implementation

    public void OnDisconnected()
    {
        chatting = false;
        if (onDisconnectedChat != null)
            onDisconnectedChat();
    }

    public void OnConnected()
    {
        // Subscribing happens on every successful connect, so a reconnect re-enters the lobby
        // channel.
        chatClient.Subscribe(lobbySubscription);
        if (onConnectedChat != null)
            onConnectedChat();
    }

    public void OnChatStateChange(ChatState state)
    {
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        if (onChatReceived != null)
            onChatReceived(sender, (string)message, true);
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
        // Announces entry without checking the per-channel results.
        chatClient.PublishMessage("lobby", Translations.kEnteredLobby);
    }

    public void OnUnsubscribed(string[] channels)
    {

    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
    }




    #endregion





}
