/*
 * One inventory slot that pairs an ObjectAsset with its ItemProperties and reports changes to
 * listeners through events. UpdateItem places or stacks items, Use and AddQty change the count,
 * DecreaseLife and RepairItem change durability, and Clear empties the slot. Count and item
 * changes end in Refresh, which raises onChange with the item's sprite, or null when the slot is
 * empty. A properties id of 0 marks a slot that holds nothing yet.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class InventorySlot
{
	public delegate void OnChange(Sprite i, ItemProperties properties);
    public delegate void OnDecreaseLife(int currentHP);
	public delegate void OnEnchant(int value);
	public delegate void OnRemove();

	public event OnChange onChange;
	public event OnEnchant onEnchant;
	public event OnRemove onRemove;
	public event OnDecreaseLife onDecreaseLife;

	public ObjectAsset item;
	public ItemProperties properties;

	public void UpdateItem(ObjectAsset i, int qty, ItemProperties properties)
	{
		item = i;
		if (i == null)
		{
			this.properties = properties;
			return;
		}
		// An id of 0 means the slot is empty, so the slot takes over the incoming properties.
		// Properties that are not yet loaded are then filled in from the asset.
		if (this.properties.id == 0)
		{
			this.properties = properties;
			if (!this.properties.loaded) {
				this.properties.id = i.id;	// Need to save the id for new item
				this.properties.quantity = qty;
				this.properties.item = i;
                if (i.Tool || i.Weapon)
                {
                    // Tools and weapons start at the asset's full HP; other items get -1, meaning
                    // they have no durability.
                    this.properties.maxHP = i.HP;
                    this.properties.currentHP = i.HP;
                }
                else
                {
                    this.properties.maxHP = -1;
                    this.properties.currentHP = -1;
                }
                    
                    
				this.properties.loaded = true;
			}
		}
		else	// Existing properties, adding into a stack
		{
			// A positive quantity on the incoming properties takes priority over qty. For example,
			// 5 in the slot plus properties.quantity 3 and qty 1 gives 8.
			qty = properties.quantity > 0 ? (int)properties.quantity : qty;	// Needed for respawn
			this.properties.quantity += qty;
		}
		Refresh();
	}

	public void LoadSlot(ObjectAsset asset, ItemProperties properties)
	{
		item = asset;
		this.properties = properties;
		Refresh();
	}

	public bool Use(int qty = 1)
	{
		properties.quantity -= qty;
		// For example, with quantity 2, Use(2) reaches 0, clears the slot and returns false.
		if (properties.quantity <= 0)
		{
			Clear();
		}
		else
		{
			Refresh();
		}
		return Quantity > 0;
	}

	public bool RepairItem(int hp)
	{
		if (properties.IncreaseLife(hp)) {
			if (onDecreaseLife != null) {
				onDecreaseLife(properties.CurrentHP);
			}
			return true;
		}
		return false;
	}

	public bool AddQty(int qty = 1)
	{
		properties.quantity += qty;
		// Extra above stackSize is dropped.
		if (properties.quantity > item.stackSize)
		{
			// With stackSize 20, 18 + 5 ends at 20, and the method still returns true.
			properties.quantity = (int)item.stackSize;
		}
		Refresh();
		return true;
	}

	public void Clear()
	{
		item = null;
		properties.Clear();
		Refresh();
	}

	public bool CanDrop {
		get {
			if (item != null && item.Weapon) {
				// A weapon with no enchant of its own falls back to its asset's default, so a
				// default of EnchantSeal also blocks dropping.
				ItemProperty prop = properties.property == ItemProperty.None ? item.Asset<WeaponAsset> ().defaultEnchant : properties.property;
				return prop != ItemProperty.EnchantSeal;
			} else {
				return true;
			}
		}
	}

	public void Refresh()
	{
		// Keeps properties.item pointing at the current asset, which is null after Clear, before
		// listeners read it.
		properties.item = item;
		if (onChange != null)
		{
			if (item == null)
			{
				onChange(null, properties);
			}
			else
			{
				onChange(item.sprite, properties);
			}
		}
	}

	public void DecreaseLife()
	{
		if (properties.DecreaseLife()) {
			// The slot is emptied before listeners receive the new HP.
			if (properties.CurrentHP <= 0) {
				Clear();
			}
			if (onDecreaseLife != null) {
				onDecreaseLife(properties.CurrentHP);
			}
		}
	}

	public int ItemLife {
		get { return properties.CurrentHP; }
	}

	public void Enchant(int value = 1)
	{
			properties.enchant += value;
			if (onEnchant != null) {
				onEnchant((int)properties.enchant);
			}
	}

	public void EnchantWithProperty(ItemProperty prop) {
		properties.property = prop;
	}

	public int EnchantValue {
		get { return properties.Enchant; }
	}

	public ItemProperty EnchantmentProperty {
		get { return properties.property; }
	}

	public ItemProperty AccessoryProperty {
		get { return item == null ? ItemProperty.None:item.Asset<AccessoryAsset>().itemProperty; }
	}

	public bool MagicWeapon {
		get { 
			return WeaponEnchantmentProperty == ItemProperty.MagicEnchant;
		}
	}

	public ItemProperty WeaponEnchantmentProperty {
		// Reads item's WeaponAsset, so it expects a weapon in the slot. MagicWeapon relies on this
		// property too.
		get { return properties.property == ItemProperty.None ? item.Asset<WeaponAsset> ().defaultEnchant : properties.property; }
	}

	public void Presave() {
		properties.Presave ();
	}

	public void Load() {
		properties.Load ();
	}

	public Sprite Sprite {
		get { return item == null ? null : item.sprite ; }
	}

	public int Quantity {
		get {return properties.quantity;}
	}
}
