/*
 * Item stack state kept in obscured integers, with plain-int mirrors used for saving: Presave
 * copies the obscured values out, Load copies them back, and Clear resets to an empty slot whose
 * hit points are -1.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public struct ItemProperties
{
    public ObjectAsset item;
    public ObscuredInt id;
    public ObscuredInt quantity;
    public ObscuredInt enchant;
    public ObscuredInt maxHP;
    public ObscuredInt currentHP;
    public ItemProperty property;
    
	public int saveId;
	public int saveQuantity;
	public int saveEnchant;
	public int saveHP;
	public int saveMaxHP;
	public bool loaded;

	public void Clear()
	{    
        item = null;
        id = 0;
		quantity = 0;
		enchant = 0;
        maxHP = -1;
        currentHP = -1;
        property = ItemProperty.None;
	}

	public void Presave()
	{
		// Empty slots (id 0 or below) save zero quantity and enchant with -1 hit points, matching
		// what Clear sets.
		if(id > 0)
		{
			saveId = id;
			saveQuantity = quantity;
			saveEnchant = enchant;
			saveHP = currentHP;
            saveMaxHP = maxHP;
		}
		else
		{
			saveId = 0;
			saveQuantity = 0;
			saveEnchant = 0;
			saveHP = -1;
			saveMaxHP = -1;
		}
	}

	public void Load()
	{
		id = saveId;
		quantity = saveQuantity;
		enchant = saveEnchant;
		currentHP = saveHP;
		maxHP = saveMaxHP;
	}

    public bool DecreaseLife()
    {
        // Items without durability are left alone: no item, an asset HP of 0, or a max of -1 from
        // Clear all return false.
        if (item == null || item.HP == 0 || MaxHP < 0)
            return false;

        currentHP--;

        return true;
    }

    public bool IncreaseLife(int hp)
    {
        if (item == null || item.HP == 0)
            return false;

        currentHP += hp;

        // Healing is capped at the maximum, so 8 + 5 with a max of 10 stores 10.
        if (CurrentHP > MaxHP)
            currentHP = maxHP;

        return true;
    }

	public int Enchant
	{
        get{return enchant;}
	}

	public int Id
	{
        get{return id;}
	}

    public int Quantity
    {
        get {return quantity;}
    }

    public int CurrentHP
    {
        get { return currentHP; }
    }

    public int MaxHP
    {
        get { return maxHP; }
    }

    public bool HaveLife
    {
        get { return maxHP > 0; }
    }
}

[Serializable]
public struct ItemRequirement
{
    public ObjectAsset item;
    public ObscuredInt quantity;

    public int Quantity
    {
        get {return quantity;}
    }
}
