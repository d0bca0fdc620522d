/*
 * Previews a locked chest's possible drops: slots are created only when a chest has more drops
 * than any earlier one, then reused, each filled with the drop's item at its maximum quantity
 * while surplus slots are hidden. Selecting one unmarks the others and raises onItemSelected with
 * its backing inventory slot.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows what a selected locked chest may hold; each possible item can be selected for its info.
/// </summary>
public class UI_Treasure : UI_Panel
{
	public delegate void OnItemSelected(InventorySlot inventorySlot);
	public event OnItemSelected onItemSelected;

	public Transform list;
	public GameObject slotPrefab;

	private List<InventorySlot> treasures = new List<InventorySlot>();
	private List<UI_InventorySlot> slots = new List<UI_InventorySlot>();

	protected override void Setup()
	{
		useCanvas = true;
		CanvasOn(false);
	}

	public void ShowTreasureChest(ItemDrop[] drops)
	{
		for (int i = 0; i < drops.Length; i++)
		{
			// Example: a first chest of 3 drops makes 3 slots; a later one of 5 adds 2; one of 2
			// hides the third.
			if (i == slots.Count)
			{
				treasures.Add(new InventorySlot());
				GameObject go = Instantiate(slotPrefab);
				go.transform.SetParent(list, false);
				UI_InventorySlot slot = go.GetComponent<UI_InventorySlot>();
				slot.Init(treasures[i], false, i);
				go.name = "TreasureSlot_" + i;
				slot.onSelectSlot += Slot_onSelectSlot;
				slots.Add(slot);
			}
			treasures[i].Clear();
			treasures[i].UpdateItem(drops[i].item, drops[i].MaxQty, default(ItemProperties));
		}
		for (int i = 0; i < slots.Count; i++)
			slots[i].gameObject.SetActive(i < drops.Length);
		Show();
	}

	void Slot_onSelectSlot(int slot)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (i != slot)
				slots[i].Deselect();
		}
		if (onItemSelected != null)
			onItemSelected(treasures[slot]);
	}
}
