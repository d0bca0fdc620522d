/*
 * Lists incoming friend requests as pooled rows. Each player is recorded when a request arrives
 * and forgotten 90 seconds later, so repeat requests within that window are ignored. Handled rows
 * go back to the pool, and Clear returns every tracked row and forgets all players.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class UI_FriendRequest : MonoBehaviour {

	[SerializeField]
	private Transform transform;
	[SerializeField]
	private GameObject prefab;

	private List<UI_FriendRequestRow> friendRequest = new List<UI_FriendRequestRow>();
	private List<PhotonPlayer> requested = new List<PhotonPlayer>();

	public void Clear(){
		for (int i = 0; i < friendRequest.Count; i++) {
			FastPoolManager.GetPool (prefab, true).FastDestroy (friendRequest[i].gameObject);
		}
		requested.Clear ();
	}

	public void IncomingRequest(PhotonPlayer player, string accountId){
		if (requested.Contains (player))
			return;
		requested.Add (player);
		// One timer per accepted request; it removes the player, so a request after 90 seconds
		// shows a new row.
		Timing.RunCoroutine (_RemoveRequestedIn (player));

		var go = FastPoolManager.GetPool (prefab, true).FastInstantiate (null);
		UI_FriendRequestRow friendRow = go.GetComponent<UI_FriendRequestRow> ();
		friendRow.Init(player, accountId);
		go.transform.SetParent (transform, false);
		// The pool can hand back the same row component; the list check keeps onHandled from being
		// subscribed twice, and Clear keeps the list so reused rows keep their one subscription.
		if (!friendRequest.Contains (friendRow)) {
			friendRow.onHandled += Row_onHandled;
			friendRequest.Add (friendRow);
		}
	}

	IEnumerator<float> _RemoveRequestedIn(PhotonPlayer player){
		yield return Timing.WaitForSeconds (90.0f);
		if (requested.Contains (player))
			requested.Remove (player);
	}

	void Row_onHandled (GameObject go){
		FastPoolManager.GetPool (prefab, true).FastDestroy(go);
	}
}
