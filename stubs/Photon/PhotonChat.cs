// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): a chat server in this process; clients get channel and private messages on Service().
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExitGames.Client.Photon.Chat
{
    /// <summary>
    /// Only three states here. Photon Chat's ChatState also has name-server, authenticating and
    /// disconnecting steps, so a listener's OnChatStateChange never receives those states from this
    /// stub.
    /// </summary>
    public enum ChatState { Uninitialized, ConnectedToFrontEnd, Disconnected }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    /// <summary>
    /// Connect always succeeds. Callbacks (connected, subscribed, messages) wait in the client's
    /// inbox until its Service(); a published message reaches every client subscribed to the
    /// channel, the sender included; a private one reaches the clients with the target user id and
    /// the sender. Disconnect answers at once. The connected clients are dropped on a new scene.
    /// </summary>
    public class ChatClient
    {
        static readonly List<ChatClient> online = new List<ChatClient>();
        static GameObject scene; // hidden marker: gone when a new scene starts

        readonly IChatClientListener listener;
        readonly Queue<Action> inbox = new Queue<Action>();
        readonly HashSet<string> channels = new HashSet<string>();

        public ChatClient(IChatClientListener listener) { this.listener = listener; }

        public string ChatRegion { get; set; } = "EU";
        string UserId;
        ChatState State = ChatState.Uninitialized;
        bool Connected => State == ChatState.ConnectedToFrontEnd && online.Contains(this);

        /// <summary>
        /// appId and appVersion are ignored here and no server is reached, whereas Photon Chat uses
        /// them to find the application's chat servers.
        /// </summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (scene == null)
            {
                online.Clear();
                scene = new GameObject("[PhotonChat]") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(scene);
            }
            if (Connected) return false;
            UserId = authValues?.UserId ?? Guid.NewGuid().ToString();
            State = ChatState.ConnectedToFrontEnd;
            online.Add(this);
            Debug.Log("Chat: " + UserId + " connected (" + ChatRegion + ")");
            inbox.Enqueue(() => { listener.OnChatStateChange(ChatState.ConnectedToFrontEnd); listener.OnConnected(); });
            return true;
        }

        /// <summary>Delivers what waits in the inbox.</summary>
        public void Service()
        {
            while (inbox.Count > 0) inbox.Dequeue()();
        }

        public bool Subscribe(string[] channels)
        {
            if (!Connected || channels == null) return false;
            foreach (var c in channels) this.channels.Add(c);
            var results = new bool[channels.Length];
            // Every channel is reported as subscribed here; in Photon Chat the results come back
            // from the server.
            for (int i = 0; i < results.Length; i++) results[i] = true;
            inbox.Enqueue(() => listener.OnSubscribed(channels, results));
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!Connected || channels == null) return false;
            foreach (var c in channels) this.channels.Remove(c);
            inbox.Enqueue(() => listener.OnUnsubscribed(channels));
            return true;
        }

        public bool PublishMessage(string channelName, object message)
        {
            if (!Connected || !channels.Contains(channelName)) return false;
            string from = UserId;
            foreach (var c in online)
                if (c.channels.Contains(channelName))
                {
                    var to = c;
                    c.inbox.Enqueue(() => to.listener.OnGetMessages(channelName, new[] { from }, new[] { message }));
                }
            return true;
        }

        public bool SendPrivateMessage(string target, object message)
        {
            if (!Connected || string.IsNullOrEmpty(target)) return false;
            string from = UserId, channel = from + ":" + target;
            foreach (var c in online)
                if (c == this || c.UserId == target)
                {
                    var to = c;
                    c.inbox.Enqueue(() => to.listener.OnPrivateMessage(from, message, channel));
                }
            return true;
        }

        public void Disconnect()
        {
            if (State != ChatState.ConnectedToFrontEnd) return;
            online.Remove(this);
            channels.Clear();
            inbox.Clear();
            State = ChatState.Disconnected;
            Debug.Log("Chat: " + UserId + " disconnected");
            listener.OnChatStateChange(ChatState.Disconnected);
            listener.OnDisconnected();
        }
    }
}
