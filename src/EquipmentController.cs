/*
 * Keeps the player's five equipment slots, indexed by EquipmentSlots, and moves items between them
 * and the inventory. Init builds the slots once, registering a HUD slot for each whose selection
 * raises onItemSelected, then loads saved contents through ES2; Save writes them back after
 * Presave. EquipSlot and UnequipSlot check that the item fits the equipment slot involved. Switch
 * then either merges matching stackable projectiles or swaps the two slots, and raises
 * onEquipmentChanged with all five slots. The typed getters cast slot items to their asset types.
 */
using UnityEngine;

public class EquipmentController : MonoBehaviour
{
    public delegate void OnEquipmentChanged(InventorySlot helm, InventorySlot armor, InventorySlot ring, InventorySlot ring2, InventorySlot projectile);
    public event OnEquipmentChanged onEquipmentChanged;

    public delegate void OnItemSelected(InventorySlot inventorySlot);
    public event OnItemSelected onItemSelected;

    public enum EquipmentSlots
    {
        Helmet,
        Armor,
        Accessory,
        Accessory2,
        Projectile
    }

    /// <summary>
    /// Five slots created by SetupSlots; their index order follows EquipmentSlots and the
    /// positional arguments of onEquipmentChanged.
    /// </summary>
    InventorySlot[] invSlots;
    bool inited;

    private string SavePath
    {
        get
        {
            // The game's slot save path with the equipment tag appended.
            return GameController.instance.SlotSavePath + Tag; 
        }
    }

    public string Tag { get { return "&tag=eqm"; } }

    public void Save()
    {
        // Nothing is saved before Init has built the slots.
        if (!inited || invSlots == null)
            return;

        for (int i = 0; i < invSlots.Length; i++)
            invSlots[i].Presave();

        // The same array is written both to the raw slot path and to SavePath; Load reads only
        // SavePath.
        ES2.Save(invSlots, GameController.instance.SlotSavePathRaw + Tag);
        ES2.Save(invSlots, SavePath);
    }

    private void Load()
    {
        if (ES2.Exists(SavePath))
        {
            try
            {
                // Saved entries beyond the five slots are ignored, and if there are fewer entries
                // the remaining slots keep their current contents.
                InventorySlot[] data = ES2.LoadArray<InventorySlot>(SavePath);
                for (int i = 0; i < data.Length; i++)
                {
                    if (i >= invSlots.Length)
                        break;

                    data[i].Load();

                    // The item asset is looked up by the saved property id; a missing asset or an
                    // id of -1 leaves the slot cleared instead of refreshed.
                    invSlots[i].LoadSlot(GameController.instance.world.itemAssetList.Item((int)data[i].properties.id), data[i].properties);
                    if (invSlots[i].item == null || (int)invSlots[i].properties.id == -1)
                        invSlots[i].Clear();
                    else
                        invSlots[i].Refresh();
                }

                if (onEquipmentChanged != null)
                    onEquipmentChanged(invSlots[0], invSlots[1], invSlots[2], invSlots[3], invSlots[4]);

                if(GameController.instance.validateAccount)
                    Validate();
            }
            catch (System.IO.EndOfStreamException)
            {
                // A truncated save clears every slot rather than keeping a partial load; other
                // exception types are not caught here.
                Debug.Log("Equipment failed to load");
                ClearInvSlots();
            }
        }
        else
            ClearInvSlots();
    }

    void Validate()
    {
    }

    private void ClearInvSlots()
    {
        for (int i = 0; i < invSlots.Length; i++)
        {
            invSlots[i].Clear();
        }
    }

    void SetupSlots()
    {
        invSlots = new InventorySlot[5];
        for (int i = 0; i < invSlots.Length; i++)
        {
            invSlots[i] = new InventorySlot();
            AddEquipmentSlot(invSlots[i], i);
        }
    }

    public void Init()
    {
        // Slots are built only on the first call. Later calls just reload into the same slot
        // objects the HUD is bound to.
        if (!inited)
        {
            SetupSlots();
            inited = true;
        }

        Load();
    }

    public void Refresh()
    {
        if (onEquipmentChanged != null)
            onEquipmentChanged(invSlots[0], invSlots[1], invSlots[2], invSlots[3], invSlots[4]);
    }

    void AddEquipmentSlot(InventorySlot slot, int index)
    {
        // inited is still false throughout the first SetupSlots, so each HUD slot and its handler
        // is added exactly once.
        if (!inited)
        {
            UI_EquipmentSlot uiSlot = GameController.instance.hud.ui_Equipment.AddUISlot(slot, index);
            uiSlot.onSelectSlot += Slot_onSelectSlot;
        }
    }

    private void Slot_onSelectSlot(int slot)
    {
        if (onItemSelected != null)
            onItemSelected(invSlots[slot]);
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    public void DestroyRingOfDeath()
    {
        // At most one slot is cleared. The first accessory is checked first, so if both hold
        // DropProtect the second one stays.
        if (invSlots[(int)EquipmentSlots.Accessory].AccessoryProperty == ItemProperty.DropProtect)
        {
            invSlots[(int)EquipmentSlots.Accessory].Clear();
        }
        else if (invSlots[(int)EquipmentSlots.Accessory2].AccessoryProperty == ItemProperty.DropProtect)
        {
            invSlots[(int)EquipmentSlots.Accessory2].Clear();
        }
    }

    public void EquipSlot(int fromSlot, int toSlot)
    {
        InventorySlot inventorySlot = GameController.instance.inventory.GetInventorySlot(fromSlot);

        if (inventorySlot.item == null)
            return;

        // The source must be equipment or a projectile. The switch then checks it against the
        // target: Accessory accepts a ring or a shield, Accessory2 only a ring, and an index
        // outside the enum skips the checks.
        if (!(inventorySlot.item is EquipmentAsset) && !inventorySlot.item.Projectile)
            return;

        switch (toSlot)
        {
            case (int)EquipmentSlots.Helmet:
                if (!inventorySlot.item.Helmet)
                    return;
                break;
            case (int)EquipmentSlots.Armor:
                if (!inventorySlot.item.Armor)
                    return;
                break;
            case (int)EquipmentSlots.Accessory:
                if (!inventorySlot.item.Ring && !inventorySlot.item.Shield)
                    return;
                break;
            case (int)EquipmentSlots.Accessory2:
                if (!inventorySlot.item.Ring)
                    return;
                break;
            case (int)EquipmentSlots.Projectile:
                if (!inventorySlot.item.Projectile)
                    return;
                break;
        }

        Switch(inventorySlot, invSlots[toSlot]);
    }

    public AmmoAsset UseArrow()
    {
        // Returns null when the projectile slot is empty or not an arrow; otherwise it takes the
        // ammo asset and uses one from the stack.
        if (invSlots[(int)EquipmentSlots.Projectile].item == null || !invSlots[(int)EquipmentSlots.Projectile].item.Arrow)
            return null;

        AmmoAsset ammoAsset = ((ItemAsset)invSlots[(int)EquipmentSlots.Projectile].item).ammoAsset;

        invSlots[(int)EquipmentSlots.Projectile].Use(1);
        return ammoAsset;
    }

    void Switch(InventorySlot from, InventorySlot to)
    {
        ObjectAsset fromObject = from.item;
        ObjectAsset toObject = to.item;

        ItemProperties toProperties = to.properties;
        ItemProperties fromProperties = from.properties;

        // Merges only when both slots hold the same stackable projectile asset and the sum fits.
        // For example, 30 + 50 with stackSize 99 gives 80 in to and clears from, while 60 + 50
        // falls through to a plain swap.
        if (fromObject != null && toObject == fromObject && fromObject.Projectile && ((ItemAsset)toObject).stackable && fromProperties.Quantity + toProperties.Quantity <= ((ItemAsset)toObject).stackSize)
        {
            to.AddQty(fromProperties.Quantity);
            from.Clear();
        }
        else
        {
            // Swap: each slot loads the other's previous item and properties, which were captured
            // above before either slot changed.
            from.LoadSlot(toObject, toProperties);
            to.LoadSlot(fromObject, fromProperties);
        }

        if (onEquipmentChanged != null)
            onEquipmentChanged(invSlots[0], invSlots[1], invSlots[2], invSlots[3], invSlots[4]);
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    public void UnequipSlot(int fromSlot, int toSlot)
    {
        InventorySlot inventorySlot = GameController.instance.inventory.GetInventorySlot(toSlot);
        // An empty inventory target always accepts. An occupied one must hold an item that could
        // be equipped in fromSlot, because the swap moves it into equipment.
        if (inventorySlot.item != null && !(inventorySlot.item is EquipmentAsset) && !inventorySlot.item.Projectile)
            return;

        if (inventorySlot.item != null)
        {
            switch (fromSlot)
            {
                case (int)EquipmentSlots.Helmet:
                    if (!inventorySlot.item.Helmet)
                        return;
                    break;
                case (int)EquipmentSlots.Armor:
                    if (!inventorySlot.item.Armor)
                        return;
                    break;
                case (int)EquipmentSlots.Accessory:
                    if (!inventorySlot.item.Ring && !inventorySlot.item.Shield)
                        return;
                    break;
                case (int)EquipmentSlots.Accessory2:
                    if (!inventorySlot.item.Ring)
                        return;
                    break;
                case (int)EquipmentSlots.Projectile:
                    if (!inventorySlot.item.Projectile)
                        return;
                    break;
            }
        }

        Switch(invSlots[fromSlot], inventorySlot);
    }

    public HelmetAsset Helmet
    {
        get
        {
            // These getters cast directly, so a slot item of a different type throws
            // InvalidCastException; an empty slot gives null.
            return (HelmetAsset)invSlots[(int)EquipmentSlots.Helmet].item;
        }
    }

    public ArmorAsset Armor
    {
        get
        {
            return (ArmorAsset)invSlots[(int)EquipmentSlots.Armor].item;
        }
    }

    public AccessoryAsset Accessory1
    {
        get
        {
            return (AccessoryAsset)invSlots[(int)EquipmentSlots.Accessory].item;
        }
    }

    public AccessoryAsset Accessory2
    {
        get
        {
            return (AccessoryAsset)invSlots[(int)EquipmentSlots.Accessory2].item;
        }
    }

    public AmmoAsset Projectile
    {
        get
        {
            return (AmmoAsset)invSlots[(int)EquipmentSlots.Projectile].item;
        }
    }
}
