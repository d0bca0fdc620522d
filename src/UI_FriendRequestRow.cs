/*
 * One incoming friend request row, showing the player's nickname custom property. No only hands
 * the row back. Accept accepts over multiplayer, stores the friend, hands the row back and then
 * tells the multiplayer options panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_FriendRequestRow : MonoBehaviour {

	public delegate void OnHandled (GameObject go);
	public event OnHandled onHandled;

	[SerializeField]
	private Text nickname;

	private PhotonPlayer player;
	private string accountId;

	public void Init(PhotonPlayer player, string accountId){
		this.player = player;
		this.accountId = accountId;
		nickname.text = (string)player.customProperties ["nickname"];
	}

	public void No(){
		if (onHandled != null)
			onHandled (this.gameObject);
	}

	public void Accept(){
		GameController.instance.multiplayer.AcceptFriendRequest (player);
		// Stored by the player's user id, with the account id from the request.
		FriendsController.instance.AddFriend (player.userId, accountId);

		if (onHandled != null)
			onHandled (this.gameObject);

		GameController.instance.hud.ui_MultiplayerOptions.GameController_instance_multiplayer_onFriendAdded (player);
	}

}
