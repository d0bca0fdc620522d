/*
 * One emote button: SendEmote sends its index over multiplayer and then raises onClick for the
 * owning panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Emote : MonoBehaviour {

	public delegate void OnClick ();
	public event OnClick onClick;

	private int index;
	[SerializeField]
	private Image image;

	public void Init(int index, Sprite sprite){
		this.index = index;
		image.sprite = sprite;
	}

	public void SendEmote(){
		GameController.instance.multiplayer.SendEmote (index);
		if (onClick != null) {
			onClick ();
		}
	}

}
