/*
 * Friends panel. Showing it, or pressing refresh, asks the network controller to find friends.
 * ShowFriendsList rebuilds the rows from pooled prefabs, online friends first and offline ones
 * only when the online-only toggle is off. Connecting hides the panel, and AddFriend adds a typed
 * UID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_FriendsList : UI_Panel {

	[SerializeField]
	private Transform list;
	[SerializeField]
	private GameObject prefab;
	[SerializeField]
	private InputField input;
	[SerializeField]
	private Toggle onlineOnly;

	void Start(){
		GameController.instance.networkController.onConnected += GameController_instance_networkController_onConnected;
		CanvasOn (false);
	}

	void GameController_instance_networkController_onConnected (bool master){
		HidePanel ();
	}

	protected override void ShowPanel (){
		base.ShowPanel ();
		Refresh ();
	}

	public void Clear(){
		// Only active children are returned to the pool; inactive ones are skipped.
		for (int i = list.childCount - 1; i >= 0; i--) {
			if (list.GetChild (i).gameObject.activeSelf)
				FastPoolManager.GetPool (prefab, true).FastDestroy (list.GetChild (i).gameObject);
		}
	}

	public void ShowFriendsList(List<FriendInfo> friends){
		// Ignored while in a room; a null or empty list also leaves the current rows untouched.
		if (!GameController.instance.multiplayer.inRoom){
			if (friends == null || friends.Count == 0) {
				return;
			}

			Clear ();

			// Two passes keep online friends above offline ones. With A offline and B online, the
			// toggle off gives rows B then A; the toggle on gives only B.
			for (int i = 0; i < friends.Count; i++) {
				if (friends [i].IsOnline) {
					
					var go = FastPoolManager.GetPool (prefab, true).FastInstantiate (null);
					go.transform.SetParent (list, false);
					// The row shows the friend's Name as uid, along with the name
					// FriendsController returns for it.
					go.GetComponent<UI_FriendListRow> ().Init (friends [i].Name, FriendsController.instance.FriendName (friends [i].Name), friends [i].IsOnline, friends[i].IsInRoom, friends[i].Room);
				}
			}

			if (!onlineOnly.isOn) {
				for (int i = 0; i < friends.Count; i++) {
					if (!friends [i].IsOnline) {

						var go = FastPoolManager.GetPool (prefab, true).FastInstantiate (null);
						go.transform.SetParent (list, false);
						go.GetComponent<UI_FriendListRow> ().Init (friends [i].Name, FriendsController.instance.FriendName (friends [i].Name), friends [i].IsOnline, friends[i].IsInRoom, friends[i].Room);
					}
				}
			}
		}
	}

	public void AddFriend(){
		GameController.instance.sound.PlayClick ();
		// Adding your own UID, in any letter case, does nothing and leaves the text in the field;
		// other ids are lowercased before they are added.
		if (input.text == string.Empty || input.text == null) {
			// Only the message is shown; nothing is added.
			GameController.instance.hud.ui_Message.Show (Translations.kUIDMissing, true);
		}
		else if (input.text.ToLower () != GameController.instance.UID) {
			FriendsController.instance.AddFriend (input.text.ToLower (), string.Empty);
			input.text = string.Empty;
		}
	}

	public void Refresh(){
		GameController.instance.sound.PlayClick ();
		GameController.instance.networkController.FindFriends ();
	}

}
