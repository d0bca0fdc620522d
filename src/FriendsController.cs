/*
 * Holds a saved map from user id to a string, loads it from ES2 storage in Awake, writes it back
 * after each add or remove, and then notifies onUpdated listeners. Find matches a Photon player's
 * user id and replaces that entry's value in memory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FriendsController : MonoBehaviour {

	public delegate void OnUpdated();
	public event OnUpdated onUpdated;

	/// <summary>
	/// The key is a user id; the value starts as the nickname passed to AddFriend, but Find
	/// overwrites it with an account id.
	/// </summary>
	public Dictionary<string, string> friendsList = new Dictionary<string, string>();
	private static FriendsController _instance;
	public static FriendsController instance{
		get{return _instance;}
	}

	string path;

	void Awake(){
		_instance = this;

		path = Definitions.kSavePath_g + "&tag=fffl";

		Load();
	}

	public void Load(){
		if(ES2.Exists(path))
		{
			// Replaces the whole dictionary; when no save exists, the empty default stays.
			friendsList = ES2.LoadDictionary<string, string>(path);
		}
	}

	void MySave(){
		ES2.Save<string, string>(friendsList, path);
	}

	public void AddFriend(string uid, string nickname){
		// Empty ids and ids already present are ignored, so this never replaces a stored value.
		if(uid != string.Empty && !friendsList.ContainsKey(uid)){
			friendsList.Add(uid, nickname);
			MySave();
			if(onUpdated != null){
				onUpdated();
			}
		}
	}
	public void RemoveFriend(string uid){
		if(friendsList.ContainsKey(uid)){
			friendsList.Remove(uid);
			MySave();
			if(onUpdated != null){
				onUpdated();
			}
		}
	}

	public bool Find(PhotonPlayer player, string accountId){
		bool retVal = false;
		foreach (KeyValuePair<string, string> pair in friendsList)
		{
			if(pair.Key == player.userId){
				retVal = true;
			}
		}
        if (retVal)
        {
			// This change is saved only by the next add or remove.
			friendsList[player.userId] = accountId;
		}
		return retVal;
	}
    public string FriendName(string uid)
    {
        foreach (KeyValuePair<string, string> pair in friendsList)
        {
            if (pair.Key == uid){
                return pair.Value;
            }
        }
        // Empty string when the id is not a key.
        return string.Empty;
    }

	public bool HasFriends{
		get { return friendsList.Count > 0; }
	}

    public string[] Friends
    {
        get {
            return friendsList.Keys.ToArray();
        }
    }
}
