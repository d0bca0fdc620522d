/*
 * Shows the catalogue of discoverable items with a count of how many are unlocked. Init builds one
 * pooled widget per asset, unlocked when its id is in the given list, and routes each selection to
 * the controller and to the info box. Unlock later unlocks the first widget holding a given asset
 * and updates the count. Hiding the panel also closes the info box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_Discovery : UI_Panel {

	[SerializeField]
	private GameObject prefab;
	[SerializeField]
	private Transform list;
	private UI_DiscoveryItem[] discoveries;
	[SerializeField]
	private TextMeshProUGUI discovered;
	private int unlocked;
	private int max;
	[SerializeField]
	private GameObject infoBox;
	[SerializeField]
	private TextMeshProUGUI infoBoxTitle;
	[SerializeField]
	private TextMeshProUGUI infoBoxReq;
	[SerializeField]
	private GameObject menu;
	[SerializeField]
	private GameObject tabletBar;

	void Start(){
		CanvasOn (false);
		infoBox.SetActive (false);
		if (GameController.instance.PaidMode) {
			menu.SetActive (false);
		}

		float width = Screen.width;
		float height = Screen.height;
		var ratio = width / height;

		// Same tablet test as the crafting panel: width over height of 1.35 or less.
		if (ratio <= 1.35f) {
			tabletBar.SetActive(true);
		} else {
			tabletBar.SetActive (false);
		}
	}

	public void Init(ItemAsset[] list, List<int> unlocked, CraftableController controller){
		discoveries = new UI_DiscoveryItem [list.Length];
		max = list.Length;
		for (int i = 0; i < discoveries.Length; i++) {
			GameObject go = FastPoolManager.GetPool (prefab, true).FastInstantiate (null);
			// Parented with worldPositionStays false, so the widget takes the list's layout.
			go.transform.SetParent (this.list, false);
			discoveries [i] = go.GetComponent<UI_DiscoveryItem> ();
			bool unlock = unlocked.Contains (list [i].id);
			discoveries [i].Init (list [i], unlock);
			// On selection, the controller hears first and then the info box opens.
			discoveries [i].onSelected += controller.ShowDiscovery;
			discoveries [i].onSelected += ShowInfoBox;
			if (unlock)
				this.unlocked++;
		}
		discovered.text = Helpers.ItemsDiscoveredText (this.unlocked, max);
	}

	protected override void HidePanel (){
		base.HidePanel ();
		infoBox.SetActive (false);
	}

	public void Unlock(ObjectAsset item){
		for (int i = 0; i < discoveries.Length; i++) {
			// Stops at the first match, so the count rises by one at most; an asset that no widget
			// holds leaves the count unchanged.
			if (discoveries [i].Unlock (item)) {
				unlocked++;
				discovered.text = Helpers.ItemsDiscoveredText (unlocked, max);
				break;
			}
		}
	}

	void ShowInfoBox(ObjectAsset item){
		infoBoxTitle.text = Helpers.ItemTitleString (item);
		infoBoxReq.text = Helpers.UpdateStatsText (item);
		infoBox.SetActive (true);
	}

	public void HideInfoBox(){
		GameController.instance.sound.PlayClick ();
		infoBox.SetActive (false);
	}
}
