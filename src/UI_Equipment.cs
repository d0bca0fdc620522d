/*
 * Equipment bar of five slots. AddUISlot creates each slot widget, wiring hover to this class and
 * press, drag and release to the inventory. When an inventory slot is released over an equipment
 * slot, OnInventorySlotUpSlot asks the equipment controller to equip it there.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Equipment : MonoBehaviour {

	public GameObject slotPrefab;
	public Transform list;

	/// <summary>
	/// Fixed at five, so AddUISlot needs an index from 0 to 4.
	/// </summary>
	UI_EquipmentSlot[] slots = new UI_EquipmentSlot[5];

	int CurrentHoverSlot = -1;

	public UI_EquipmentSlot AddUISlot(InventorySlot slot, int index){
		GameObject newSlot = Instantiate(slotPrefab) as GameObject;
		newSlot.transform.SetParent(list, false);
		slots[index] = newSlot.GetComponent<UI_EquipmentSlot>();
		slots[index].Init(slot, false, index);

		slots [index].onEnterSlot += OnEnterSlot;
		slots [index].onExitSlot += OnExitSlot;
		slots [index].onSelectSlot += DeselectAllBut;
		slots [index].onUpSlot += GameController.instance.hud.ui_Inventory.OnEquipmentUpSlot;
		slots [index].onDownSlot += GameController.instance.hud.ui_Inventory.OnDownSlot;
		slots [index].onDragging += GameController.instance.hud.ui_Inventory.OnDragging;

		return slots[index];
	}

	public void DeselectAllBut(int slot){

		// Every slot must have been added first, or an empty entry throws.
		for (int i = 0; i < slots.Length; i++) {
			if (i == slot)
				continue;
			slots [i].Deselect ();
		}

	}

	public void OnInventorySlotUpSlot(int up){
		if (CurrentHoverSlot != -1)
			GameController.instance.equipment.EquipSlot (up, CurrentHoverSlot);
		CurrentHoverSlot = -1;
	}




	public void OnEnterSlot(int enter){
		CurrentHoverSlot = enter;
	}

	public void OnExitSlot (int exit){
		CurrentHoverSlot = -1;
	}
}
