/*
 * Equipment version of an inventory slot: its index picks the slot type and background icon, it is
 * never a hotkey, and two positions get inset content.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_EquipmentSlot : UI_InventorySlot {

	public EquipmentController.EquipmentSlots slotType;

	public Image bgIcon;
	[SerializeField]
	private Sprite[] icons;

	public override void Init(InventorySlot slot, bool hotkey, int index){
		this.hotKey = false;

		// The index also serves as the equipment slot enum value, so slot order must match that
		// enum and the icons array.
		slotType = (EquipmentController.EquipmentSlots)index;

		bgIcon.sprite = icons [index];

		this.slotIndex = index;
		name = "EquipmentSlot" + slotIndex;
		slot.onChange += Slot_onChange;
		slot.onEnchant += Slot_onEnchant;
		slot.onDecreaseLife += Slot_onDecreaseLife;
		button.interactable = !locked;

		// Index 2 insets the first child by 5 on each side and index 4 by 10; other slots keep
		// their layout.
		if (index == 2) {
			transform.GetChild (0).GetComponent<RectTransform> ().offsetMin = new Vector2 (5f, 5f);
			transform.GetChild (0).GetComponent<RectTransform> ().offsetMax = new Vector2 (-5f, -5f);
		} 
		else if (index == 4) {
			transform.GetChild (0).GetComponent<RectTransform> ().offsetMin = new Vector2 (10f, 10f);
			transform.GetChild (0).GetComponent<RectTransform> ().offsetMax = new Vector2 (-10f, -10f);
		}
	}
		
}
