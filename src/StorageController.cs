using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The storage chests of the slot, by the chest's instance id. The open chest's slots are managed
/// here; the panel shows a view of them (CurrentStorage), and every move changes both.
/// </summary>
public class StorageController : MonoBehaviour
{
	public delegate void OnItemSelected(InventorySlot inventorySlot);
	public event OnItemSelected onItemSelected;

	Dictionary<int, StorageSavesSlotData> storages = new Dictionary<int, StorageSavesSlotData>();
	InventorySlot[] current;
	InventorySlot[] managed;

	void Start()
	{
		current = new InventorySlot[Definitions.MAXSLOTS];
		for (int i = 0; i < current.Length; i++)
		{
			current[i] = new InventorySlot();
			GameController.instance.hud.ui_Storage.AddUISlot(current[i], i).onSelectSlot += Slot_onSelectSlot;
		}
	}

	public InventorySlot[] CurrentStorage { get { return current; } }
	public InventorySlot[] ManagedStorage { get { return managed; } }

	string Tag { get { return "&tag=storage"; } }

	/// <summary>
	/// Opens a chest beside the inventory; a chest never opened before starts empty.
	/// </summary>
	public void OpenStorage(int instanceId, StorageAsset asset)
	{
		StorageSavesSlotData data;
		if (!storages.TryGetValue(instanceId, out data))
		{
			data = new StorageSavesSlotData();
			data.slots = new InventorySlot[asset.slots];
			for (int i = 0; i < data.slots.Length; i++)
				data.slots[i] = new InventorySlot();
			storages.Add(instanceId, data);
		}
		GameController.instance.hud.ToggleShop(new List<InventorySlot>(data.slots), data.slots.Length, asset.Title);
	}

	/// <summary>
	/// The panel shows these slots: they become the managed ones and the view is loaded from them.
	/// </summary>
	public void Manage(List<InventorySlot> slots, int count)
	{
		managed = slots.ToArray();
		for (int i = 0; i < current.Length; i++)
		{
			if (i < count)
				current[i].LoadSlot(managed[i].item, managed[i].properties);
			else
				current[i].Clear();
		}
	}

	public void FromInventoryToStorage(int inv, int storage)
	{
		Switch(GameController.instance.inventory.GetInventorySlot(inv), storage);
	}

	public void FromHotKeyToStorage(int hotkey, int storage)
	{
		Switch(GameController.instance.hotkey.GetInventorySlot(hotkey), storage);
	}

	public void FromStorageToStorage(int from, int to)
	{
		InventorySlot slot = new InventorySlot();
		slot.LoadSlot(current[from].item, current[from].properties);
		Switch(slot, to);
		current[from].LoadSlot(slot.item, slot.properties);
		managed[from].LoadSlot(slot.item, slot.properties);
	}

	/// <summary>
	/// Merges equal stackable items that fit in one stack, otherwise swaps with the storage slot.
	/// </summary>
	void Switch(InventorySlot from, int storage)
	{
		ObjectAsset item = from.item;
		ObjectAsset item2 = current[storage].item;
		if (item == null)
			return;
		ItemProperties properties = from.properties;
		ItemProperties properties2 = current[storage].properties;
		if (item == item2 && item.stackable && properties.Quantity + properties2.Quantity <= item.stackSize)
		{
			current[storage].AddQty(properties.Quantity);
			from.Clear();
		}
		else
		{
			from.LoadSlot(item2, properties2);
			current[storage].LoadSlot(item, properties);
		}
		managed[storage].LoadSlot(current[storage].item, current[storage].properties);
		GameController.instance.sound.PlaySfx(Sfx.click);
	}

	void Slot_onSelectSlot(int slot)
	{
		if (onItemSelected != null)
			onItemSelected(current[slot]);
	}

	/// <summary>
	/// Every chest of the slot, written with the world.
	/// </summary>
	public void SaveData()
	{
		foreach (StorageSavesSlotData data in storages.Values)
		{
			for (int i = 0; i < data.slots.Length; i++)
				data.slots[i].Presave();
		}
		ES2.Save<int, StorageSavesSlotData>(storages, GameController.instance.SlotSavePath + Tag);
	}

	/// <summary>
	/// Reads the chests of the played slot; items whose id is unknown leave their slot empty.
	/// </summary>
	public void Load()
	{
		GameController.instance.hud.ui_Storage.Close();
		storages.Clear();
		Dictionary<int, StorageSavesSlotData> saved = ValidateStorages(GameController.instance.SlotSavePath);
		if (saved == null)
			return;
		foreach (KeyValuePair<int, StorageSavesSlotData> entry in saved)
		{
			for (int i = 0; i < entry.Value.slots.Length; i++)
			{
				InventorySlot slot = entry.Value.slots[i];
				slot.Load();
				slot.LoadSlot(GameController.instance.world.itemAssetList.Item(slot.properties.Id), slot.properties);
				if (slot.item == null)
					slot.Clear();
			}
			storages.Add(entry.Key, entry.Value);
		}
	}

	/// <summary>
	/// The chests saved under a slot's save path, as saved, or null when it has none.
	/// </summary>
	public Dictionary<int, StorageSavesSlotData> ValidateStorages(string slotPath)
	{
		if (!ES2.Exists(slotPath + Tag))
			return null;
		return ES2.LoadDictionary<int, StorageSavesSlotData>(slotPath + Tag);
	}
}
