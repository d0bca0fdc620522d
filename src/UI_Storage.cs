using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Storage chest panel beside the inventory: shows the open chest's (or a shop's) slots. Items are
/// dragged between it, the inventory and the hotbar; a drop acts only over a hovered slot.
/// </summary>
public class UI_Storage : UI_Panel
{
	public Transform list;
	public GameObject slotPrefab;
	[SerializeField] private TextMeshProUGUI title;

	private List<UI_InventorySlot> slots = new List<UI_InventorySlot>();
	private int currentHoverSlot = -1;

	protected override void Setup()
	{
		useCanvas = true;
		CanvasOn(false);
	}

	void Start()
	{
		GameController.instance.hud.ui_Inventory.onInventoryClose += Close;
	}

	public UI_InventorySlot AddUISlot(InventorySlot invSlot, int slotIndex)
	{
		GameObject go = Instantiate(slotPrefab);
		go.transform.SetParent(list, false);
		UI_InventorySlot slot = go.GetComponent<UI_InventorySlot>();
		slot.Init(invSlot, false, slotIndex);
		go.name = "StorageSlot_" + slotIndex;
		slots.Add(slot);
		slot.onSelectSlot += DeselectAllBut;
		slot.onEnterSlot += OnEnterSlot;
		slot.onExitSlot += OnExitSlot;
		slot.onUpSlot += OnUpSlot;
		slot.onDownSlot += GameController.instance.hud.ui_Inventory.OnDownSlot;
		slot.onDragging += GameController.instance.hud.ui_Inventory.OnDragging;
		slot.onUpSlot += GameController.instance.hud.ui_Inventory.OnStorageUpSlot;
		slot.onUpSlot += GameController.instance.hud.ui_HotKeys.OnStorageUpSlot;
		return slot;
	}

	/// <summary>
	/// Shows the first count of these slots under a title; they become the managed slots.
	/// </summary>
	public void ShowSlots(List<InventorySlot> slots, int count, string title)
	{
		GameController.instance.storage.Manage(slots, count);
		for (int i = 0; i < this.slots.Count; i++)
			this.slots[i].gameObject.SetActive(i < count);
		this.title.text = title;
		Show();
	}

	public void DeselectAllBut(int slot)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (i != slot)
				slots[i].Deselect();
		}
	}

	public void OnInventorySlotUpSlot(int up)
	{
		if (currentHoverSlot != -1)
			GameController.instance.storage.FromInventoryToStorage(up, currentHoverSlot);
		currentHoverSlot = -1;
	}

	public void OnHotKeyUpSlot(int up)
	{
		if (currentHoverSlot != -1)
		{
			GameController.instance.storage.FromHotKeyToStorage(up, currentHoverSlot);
			GameController.instance.hud.ui_HotKeys.ReselectCurrentHotkey();
		}
		currentHoverSlot = -1;
	}

	public void OnUpSlot(int up)
	{
		if (currentHoverSlot != -1 && currentHoverSlot != up)
			GameController.instance.storage.FromStorageToStorage(up, currentHoverSlot);
		currentHoverSlot = -1;
	}

	public void OnEnterSlot(int enter)
	{
		currentHoverSlot = enter;
	}

	public void OnExitSlot(int exit)
	{
		currentHoverSlot = -1;
	}
}
