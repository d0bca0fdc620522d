/*
 * Fills a reusable list of InventorySlot objects with shop items and asks the HUD to show them; a
 * selected slot index is forwarded as its InventorySlot through onItemSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopController : MonoBehaviour {
	public delegate void OnItemSelected(InventorySlot inventorySlot);
	public event OnItemSelected onItemSelected;

	private HudController hud;

	private List<InventorySlot> shopSlots = new List<InventorySlot>();

	void Start () {
		hud = GameController.instance.hud;
		hud.ui_Storage.onClosed += Hud_ui_Storage_onClosed;
	}

	void Slot_onSelectSlot (int slot) {
		if (onItemSelected != null)
			onItemSelected (shopSlots [slot]);
	}

	void Hud_ui_Storage_onClosed () {
	}

	public void OnShopItemSelected(int slot){
		print (slot);
	}

	/// <summary>
	/// Reuses existing slots up to the item count and appends new ones for the rest. Slots past
	/// items.Length stay in the list, so the count is passed to ToggleShop. For example, 5 slots
	/// and 3 items means 3 are reused and ToggleShop gets 3; 2 slots and 4 items means 2 are reused
	/// and 2 are added.
	/// </summary>
	public void ShowShop (ObjectAsset[] items, string title){
		int reuse = 0;
		for (int i = 0; i < items.Length; i++) {
			if (i < shopSlots.Count) {
				shopSlots [i].Clear ();
				shopSlots [i].UpdateItem (items[i], 1, shopSlots[i].properties);
				reuse++;
			} else
				break;
		}
		for (int i = reuse; i < items.Length; i++) {
			shopSlots.Add (new InventorySlot ());
			shopSlots[i].UpdateItem(items[i], 1, new ItemProperties());
		}
		hud.ToggleShop (shopSlots, items.Length,title);
	}
}
