using UnityEngine;

/// <summary>
/// The hotbar's nine slots. The selected slot is the equipped item the player acts with; selecting
/// a slot equips it. Slots and their UI are made once in Init; every Init reloads the slot's save
/// (tag hkeys).
/// </summary>
public class HotkeyController : MonoBehaviour
{
	public delegate void OnWeaponChanged(InventorySlot weapon);
	public event OnWeaponChanged onWeaponChanged;

	public delegate void OnItemSelected(InventorySlot inventorySlot);
	public event OnItemSelected onItemSelected;

	public delegate void OnHotKeyItemClear();
	public event OnHotKeyItemClear onHotKeyItemClear;

	InventorySlot[] hotkeys;
	int selected;
	bool inited;

	void Start()
	{
		GameController.instance.hud.ui_DeleteSlot.onDelete += OnDelete;
		GameController.instance.hud.ui_IAP.onSell += OnSell;
	}

	public string Tag { get { return "&tag=hkeys"; } }

	string SavePath { get { return GameController.instance.SlotSavePath + Tag; } }

	public void Init()
	{
		if (!inited)
		{
			hotkeys = new InventorySlot[Definitions.MAXHOTKEY];
			for (int i = 0; i < hotkeys.Length; i++)
			{
				hotkeys[i] = new InventorySlot();
				GameController.instance.hud.ui_HotKeys.AddUISlot(hotkeys[i], i).onSelectSlot += SelectSlot;
				// Whatever empties the selected slot (crafting grid, storage, inventory) frees the hands.
				int slot = i;
				hotkeys[i].onChange += (sprite, properties) => { if (slot == selected && properties.item == null) Reselect(); };
			}
			inited = true;
		}
		Load();
		// The player's weapon listens from its Start, a frame after the slot start.
		StartCoroutine(_SelectAfterStart());
	}

	System.Collections.IEnumerator _SelectAfterStart()
	{
		yield return null;
		Reselect();
	}

	void Load()
	{
		for (int i = 0; i < hotkeys.Length; i++)
			hotkeys[i].Clear();
		if (!ES2.Exists(SavePath))
			return;
		InventorySlot[] data = ES2.LoadArray<InventorySlot>(SavePath);
		for (int i = 0; i < data.Length && i < hotkeys.Length; i++)
		{
			data[i].Load();
			hotkeys[i].LoadSlot(GameController.instance.world.itemAssetList.Item((int)data[i].properties.id), data[i].properties);
			if (hotkeys[i].item == null)
				hotkeys[i].Clear();
		}
	}

	public void Save()
	{
		if (!inited)
			return;
		for (int i = 0; i < hotkeys.Length; i++)
			hotkeys[i].Presave();
		ES2.Save<InventorySlot>(hotkeys, SavePath);
		ES2.Save<InventorySlot>(hotkeys, GameController.instance.SlotSavePathRaw + Tag);
	}

	void SelectSlot(int slot)
	{
		selected = slot;
		if (onItemSelected != null)
			onItemSelected(hotkeys[slot]);
		WeaponChanged();
	}

	void WeaponChanged()
	{
		if (onWeaponChanged != null)
			onWeaponChanged(hotkeys[selected]);
	}

	/// <summary>
	/// After the hotbar's contents change the panel selects the current slot again, which shows
	/// its mark and equips what it now holds.
	/// </summary>
	void Reselect()
	{
		if (onHotKeyItemClear != null)
			onHotKeyItemClear();
	}

	/// <summary>
	/// A pickup joins a stack of the same item in the hotbar that has room; -1 when there is none,
	/// and the inventory takes it.
	/// </summary>
	public int AddToHotKey(ObjectAsset obj, int count, ItemProperties properties)
	{
		int qty = count >= properties.Quantity ? count : properties.Quantity;
		for (int i = 0; i < hotkeys.Length; i++)
		{
			if (hotkeys[i].item == obj && obj.stackable && hotkeys[i].Quantity + qty <= obj.stackSize)
			{
				hotkeys[i].UpdateItem(obj, count, properties);
				GameController.instance.sound.PlaySfx(Sfx.loot);
				return i;
			}
		}
		return -1;
	}

	public ObjectAsset EquippedItem
	{
		get { return hotkeys[selected].item; }
	}

	public InventorySlot WeaponSlot
	{
		get { return hotkeys[selected]; }
	}

	public InventorySlot GetInventorySlot(int slotIndex)
	{
		return hotkeys[slotIndex];
	}

	/// <summary>
	/// Uses one of the equipped item; an emptied slot leaves the hands free.
	/// </summary>
	public void UseEquippedSlot()
	{
		hotkeys[selected].Use(1);
	}

	/// <summary>
	/// The equipped item becomes another, as a filled or emptied bucket.
	/// </summary>
	public void ReplaceItem(ObjectAsset item)
	{
		hotkeys[selected].Clear();
		hotkeys[selected].UpdateItem(item, 1, default(ItemProperties));
		Reselect();
	}

	/// <summary>
	/// Removes qty of the item from the lowest slots up; returns what could not be removed, or -1
	/// when all was.
	/// </summary>
	public int RemoveItemsFromHotKeys(ObjectAsset item, int qty = 1)
	{
		for (int i = 0; i < hotkeys.Length && qty > 0; i++)
		{
			if (hotkeys[i].item != item)
				continue;
			int take = Mathf.Min(qty, hotkeys[i].Quantity);
			qty -= take;
			hotkeys[i].Use(take);
		}
		return qty > 0 ? qty : -1;
	}

	public void MoveInventoryToHotKey(int inv, int hotkey)
	{
		Switch(GameController.instance.inventory.GetInventorySlot(inv), hotkeys[hotkey]);
	}

	public void MoveFromHotKeyToHotKey(int from, int to)
	{
		Switch(hotkeys[from], hotkeys[to]);
	}

	public void MoveToInventory(int hotkey, int inv)
	{
		Switch(hotkeys[hotkey], GameController.instance.inventory.GetInventorySlot(inv));
	}

	public void FromDiscoveryToHotKey(int discovery, int hotkey)
	{
		Switch(GameController.instance.craft.DiscoverySlots[discovery], hotkeys[hotkey]);
		Reselect();
	}

	/// <summary>
	/// Like the inventory's move from storage: the chest's view and its managed copy change
	/// together.
	/// </summary>
	public void FromStorageToHotKey(int storage, int hotkey)
	{
		InventorySlot current = GameController.instance.storage.CurrentStorage[storage];
		Switch(current, hotkeys[hotkey]);
		GameController.instance.storage.ManagedStorage[storage].LoadSlot(current.item, current.properties);
		Reselect();
	}

	/// <summary>
	/// Merges equal stackable items that fit in one stack, otherwise swaps the slots.
	/// </summary>
	void Switch(InventorySlot from, InventorySlot to)
	{
		ObjectAsset item = from.item;
		ObjectAsset item2 = to.item;
		if (item == null)
			return;
		ItemProperties properties = from.properties;
		ItemProperties properties2 = to.properties;
		if (item == item2 && item.stackable && properties.Quantity + properties2.Quantity <= item.stackSize)
		{
			to.AddQty(properties.Quantity);
			from.Clear();
		}
		else
		{
			from.LoadSlot(item2, properties2);
			to.LoadSlot(item, properties);
		}
		GameController.instance.sound.PlaySfx(Sfx.click);
	}

	void OnDelete(int slot, bool hotkey)
	{
		if (!hotkey || hotkeys[slot].item == null)
			return;
		if (hotkeys[slot].item.deleteConfirmation)
		{
			GameController.instance.hud.ui_Confirm.ShowConfirm(Helpers.ConfirmDelete(Translations.kConfirmDelete, hotkeys[slot].item.Title), delegate
			{
				Trash(slot);
			}, LanguageController.instance.Translate(Translations.kYes), null, LanguageController.instance.Translate(Translations.kCancel), null, true, true);
		}
		else
			Trash(slot);
	}

	void Trash(int slot)
	{
		GameController.instance.sound.PlaySfx(Sfx.trash);
		hotkeys[slot].Clear();
		Reselect();
	}

	void OnSell(int slot, bool hotkey)
	{
		if (!hotkey || hotkeys[slot].item == null)
			return;
		GameController.instance.sound.PlaySfx(Sfx.coin);
		GameController.instance.inventory.SellItem(hotkeys[slot]);
		Reselect();
	}
}
