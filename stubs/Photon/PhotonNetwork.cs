// Stand-in for Photon Unity Networking (PhotonNetwork, PhotonView, PhotonPlayer, PunRPC ...): a local single-player game server in this process.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's hashtable: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out var v) ? v : null; }
            set { base[key] = value; }
        }
    }

    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }
}

public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, None = byte.MaxValue }

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
    public string UserId;
    public AuthenticationValues() { }
    public AuthenticationValues(string userId) { UserId = userId; }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient }

public class PhotonPlayer
{
    public readonly bool isLocal;
    public string name;
    public string userId;
    public object TagObject;
    public readonly Hashtable customProperties = new Hashtable();

    public PhotonPlayer(bool isLocal, string name) { this.isLocal = isLocal; this.name = name; }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var kv in propertiesToSet) customProperties[kv.Key] = kv.Value;
    }

    public override string ToString() => "'" + name + "'";
}

/// <summary>A room of the server; changes to who may join are logged as the server takes them.</summary>
public class Room
{
    bool isOpen = true;
    int max;
    public string name;
    public bool open { get => isOpen; set { isOpen = value; Debug.Log("Photon: room '" + name + "' " + (value ? "open" : "closed")); } }
    public int maxPlayers { get => max; set { max = value; Debug.Log("Photon: room '" + name + "' takes at most " + value + " players"); } }
}

public class FriendInfo
{
    public string Name;
    public bool IsOnline;
    public string Room = "";
    public bool IsInRoom => IsOnline && !string.IsNullOrEmpty(Room);
}

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
    public PhotonView photonView;
    public double timestamp;
}

/// <summary>Carries an object's state between clients: written as a queue, read back in order.</summary>
public class PhotonStream
{
    readonly Queue<object> data = new Queue<object>();
    public PhotonStream(bool write) { isWriting = write; }
    public bool isWriting { get; }
    public void SendNext(object obj) => data.Enqueue(obj);
    public object ReceiveNext() => data.Dequeue();
}

/// <summary>A networked object's identity; every view here is owned by the local player.</summary>
public class PhotonView : MonoBehaviour
{
    public PhotonPlayer owner => PhotonNetwork.player;

    /// <summary>All and MasterClient (this client is master) run the [PunRPC] method here at once; Others reach nobody, there being no other players.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target != PhotonTargets.Others) Execute(methodName, parameters);
    }

    /// <summary>Runs the RPC when the target is the local player; any other player is not in this game.</summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer != null && targetPlayer.isLocal) Execute(methodName, parameters);
        else Debug.LogWarning("RPC " + methodName + ": player " + targetPlayer + " is not in this game");
    }

    // Calls every [PunRPC] method of that name on this object's components whose parameters match
    // (a trailing PhotonMessageInfo gets the sender's info).
    void Execute(string methodName, object[] parameters)
    {
        parameters = parameters ?? new object[0];
        bool found = false;
        foreach (var c in GetComponents<MonoBehaviour>())
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
                    var ps = m.GetParameters();
                    object[] args = parameters;
                    if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                    {
                        args = new object[ps.Length];
                        parameters.CopyTo(args, 0);
                        args[ps.Length - 1] = new PhotonMessageInfo { sender = PhotonNetwork.player, photonView = this, timestamp = Time.time };
                    }
                    if (ps.Length != args.Length) continue;
                    found = true;
                    try { m.Invoke(c, args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            }
        }
        if (!found) Debug.LogError("PhotonView on " + name + " has no [PunRPC] method " + methodName + " taking " + parameters.Length + " argument(s)");
    }
}

/// <summary>
/// The local game server. Offline (not connected) the local player is master of its own world.
/// ConnectUsingSettings connects and joins the lobby at once (OnConnectedToPhoton, OnJoinedLobby);
/// FindFriends finds every friend offline (OnUpdatedFriendList); CreateRoom makes the player's own
/// room, which it joins as master alone (OnCreatedRoom, OnJoinedRoom, a frame later); no room exists
/// but the player's, so JoinRoom fails (OnPhotonJoinRoomFailed, a frame later, as the server
/// answers); Disconnect ends it (OnLeftRoom in a room, OnDisconnectedFromPhoton). Callbacks go by
/// name to every active MonoBehaviour, as Photon sends them. A new scene starts offline.
/// </summary>
public static class PhotonNetwork
{
    static GameObject scene; // hidden marker: gone when a new scene starts
    static Handler handler; // on the marker: runs the server's later answers
    sealed class Handler : MonoBehaviour { }
    static PhotonPlayer localPlayer;
    static AuthenticationValues authValues;
    static bool isConnected;
    static Room currentRoom;
    static List<FriendInfo> friends;

    static void NewSceneCheck()
    {
        if (scene != null) return;
        scene = new GameObject("[PhotonNetwork]") { hideFlags = HideFlags.HideAndDontSave };
        UnityEngine.Object.DontDestroyOnLoad(scene);
        handler = scene.AddComponent<Handler>();
        localPlayer = new PhotonPlayer(true, "");
        authValues = null;
        isConnected = false;
        currentRoom = null;
        friends = null;
    }

    static void Send(string method, object arg = null)
    {
        var done = new HashSet<GameObject>();
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            if (mb != null && done.Add(mb.gameObject)) mb.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
    }

    public static PhotonPlayer player { get { NewSceneCheck(); return localPlayer; } }
    public static string playerName { get => player.name; set => player.name = value; }
    public static AuthenticationValues AuthValues { get { NewSceneCheck(); return authValues; } set { NewSceneCheck(); authValues = value; } }
    public static bool connected { get { NewSceneCheck(); return isConnected; } }
    public static bool inRoom { get { NewSceneCheck(); return currentRoom != null; } }
    public static Room room { get { NewSceneCheck(); return currentRoom; } }
    public static bool isMasterClient => !connected || inRoom;
    public static PhotonPlayer[] playerList => new[] { player };
    public static PhotonPlayer[] otherPlayers => new PhotonPlayer[0];
    public static List<FriendInfo> Friends { get { NewSceneCheck(); return friends; } }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        NewSceneCheck();
        if (isConnected) return false;
        isConnected = true;
        localPlayer.userId = authValues?.UserId ?? Guid.NewGuid().ToString();
        Debug.Log("Photon: connected (" + gameVersion + ") as " + localPlayer.userId + ", in the lobby");
        Send("OnConnectedToPhoton");
        Send("OnJoinedLobby");
        return true;
    }

    public static void Disconnect()
    {
        NewSceneCheck();
        if (!isConnected) return;
        bool wasInRoom = currentRoom != null;
        isConnected = false;
        currentRoom = null;
        Debug.Log("Photon: disconnected");
        if (wasInRoom) Send("OnLeftRoom");
        Send("OnDisconnectedFromPhoton");
    }

    public static bool FindFriends(string[] friendsToFind)
    {
        if (!connected || inRoom || friendsToFind == null) return false;
        friends = new List<FriendInfo>();
        foreach (var id in friendsToFind) friends.Add(new FriendInfo { Name = id, IsOnline = false });
        Send("OnUpdatedFriendList");
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!connected || inRoom)
        {
            Debug.LogError("Photon: JoinRoom needs a connection, outside a room");
            return false;
        }
        Debug.Log("Photon: no room '" + roomName + "'");
        handler.StartCoroutine(NextFrame(() => Send("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" })));
        return true;
    }

    public static bool CreateRoom(string roomName)
    {
        if (!connected || inRoom)
        {
            Debug.LogError("Photon: CreateRoom needs a connection, outside a room");
            return false;
        }
        handler.StartCoroutine(NextFrame(() =>
        {
            currentRoom = new Room { name = roomName };
            Debug.Log("Photon: created room '" + roomName + "', joined as master");
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        }));
        return true;
    }

    static System.Collections.IEnumerator NextFrame(Action answer)
    {
        yield return null;
        answer();
    }

    public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);

    /// <summary>The master client in a room makes a scene object from a prefab under Resources.</summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (!inRoom || !isMasterClient)
        {
            Debug.LogError("Photon: InstantiateSceneObject needs the master client in a room");
            return null;
        }
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Photon: no prefab '" + prefabName + "' in Resources");
            return null;
        }
        return UnityEngine.Object.Instantiate(prefab, position, rotation);
    }
}
