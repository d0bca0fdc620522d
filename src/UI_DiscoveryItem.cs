/*
 * One entry in the discoveries grid. It starts locked, shown as a faint black icon with a disabled
 * button, and Unlock turns it white and clickable. Show reports its item to listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_DiscoveryItem : MonoBehaviour {

	public delegate void OnSelected(ObjectAsset recipe);
	public event OnSelected onSelected;

	[SerializeField]
	private Image icon;
	[SerializeField]
	private Button button;
	private ObjectAsset item;

	void Awake(){
		var color = Color.black;
		color.a = 0.1f;
		icon.color = color;
		button.interactable = false;
	}

	public void Init(ObjectAsset item, bool unlocked){
		this.item = item;
		icon.sprite = item.sprite;
		if (unlocked) {
			Unlock ();
		}
	}

	void Unlock(){
		button.interactable = true;
		icon.color = Color.white;
	}

	public bool Unlock(ObjectAsset item){

		// Compared with ==, so only the same asset matches; the result tells the caller whether to
		// count an unlock.
		if (item == this.item) {
			Unlock ();
			return true;
		}
		return false;

	}

	public void Show(){
		if (onSelected != null)
			onSelected (item);
	}

}
