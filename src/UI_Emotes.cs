/*
 * Builds one emote button per sprite at Start and gives each its array position as index, so
 * Emote(i) returns the sprite for an index sent by SendEmote. Clicking any emote closes the
 * multiplayer options and this panel.
 */
using UnityEngine;

public class UI_Emotes : UI_Panel {

	[SerializeField]
	private Sprite[] emotes;
	[SerializeField]
	private Transform list;
	[SerializeField]
	private GameObject prefab;

	void Start(){
		CanvasOn (false);
		Init ();
	}

	private void Init(){

		for (int i = 0; i < emotes.Length; i++) {
			GameObject emote = Instantiate (prefab) as GameObject;
			emote.GetComponent<UI_Emote> ().Init (i, emotes [i]);
			emote.GetComponent<UI_Emote>().onClick += EmoteClick;
			emote.transform.SetParent (list, false);
		}

	}

	private void EmoteClick(){
		GameController.instance.hud.ui_MultiplayerOptions.Close ();
		Close ();
	}

	public Sprite Emote(int emote){
		return emotes [emote];
	}
		
}
