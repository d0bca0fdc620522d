/*
 * One row of the friends list. Init fills in the name, uid and online marker and keeps the uid and
 * room name. The join button is visible and clickable only for friends in a game. Remove asks for
 * confirmation before removing the friend by uid, and Join joins the stored room and shows the
 * connect mask.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_FriendListRow : MonoBehaviour {

	[SerializeField]
	private Text nickname;
	[SerializeField]
	private TextMeshProUGUI uid;
	[SerializeField]
	private CanvasGroup joinButton;
	private string actualUid;
	private string roomname;
	[SerializeField]
	private Image onlineStatus;

	public void Init(string uid, string nickname, bool online, bool inGame, string roomname){
		this.nickname.text = nickname;
		this.uid.text = uid;
		actualUid = uid;
		this.roomname = roomname;
		if (online) {
			onlineStatus.enabled = true;
		} else {
			onlineStatus.enabled = false;
		}
		if (inGame) {
			joinButton.alpha = 1;
			joinButton.blocksRaycasts = true;
		} else {
			joinButton.alpha = 0;
			joinButton.blocksRaycasts = false;
		}
	}

	public void Remove(){
		GameController.instance.sound.PlayClick ();
		// ConfirmDelete is passed as the yes callback, so removal happens only after confirming.
		GameController.instance.hud.ui_Confirm.ShowConfirm (
			LanguageController.instance.Translate (Translations.kConfirmDeleteFriend),
			ConfirmDelete,
			LanguageController.instance.Translate (Translations.kYes),null, 
			LanguageController.instance.Translate (Translations.kCancel),null,true,true);
	}

	void ConfirmDelete(){
		FriendsController.instance.RemoveFriend (actualUid);
	}


	public void Join(){
		GameController.instance.sound.PlayClick ();
		GameController.instance.networkController.JoinFriendGame (roomname);
		GameController.instance.hud.ui_Multiplayer.ShowConnectMask ();
	}

}
