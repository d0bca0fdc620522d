/*
 * Holds the player's fixed-size slot inventory and carries out every change to it: adding loot,
 * stacking, selling, deleting, moving items between slots, storage and discovery slots, and using
 * keys, scrolls and repair items on other items. Each slot is built once by Init, which also
 * reloads the slots from the save file. Other components learn about changes only through the
 * events declared here, which include sounds and messages. Coins come in three tiers worth 1, 100
 * and 10000 copper. Adding copper or silver rolls full hundreds up into the next tier, and
 * ConsumeCoins breaks larger coins down to pay exact amounts.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class InventoryController : MonoBehaviour
{
    public delegate void OnInventoryFull(ObjectAsset item);

    public delegate void OnItemAddedToInventory(ObjectAsset item, bool silent);

    public delegate void OnItemSelected(InventorySlot inventorySlot);

    public delegate void OnPlaySound(Sfx sound);

    public delegate void OnShowMessage(string msg);

    public delegate void OnThrowingItem(int slot, InventorySlot inv);

    [SerializeField]
    private ItemAssetList itemsList;

    [SerializeField]
    private ObjectAsset copperCoin;

    [SerializeField]
    private ObjectAsset silverCoin;

    [SerializeField]
    private ObjectAsset goldCoin;

    [SerializeField]
    private ObjectAsset diamondAsset;

    /// <summary>
    /// Built once in SetupInventory with Definitions.MAXSLOTS entries, and no other code here
    /// assigns new slot objects. Slots are refilled with LoadSlot or emptied with Clear, so the UI
    /// slots bound to them in AddUIInventorySlot keep pointing at live data.
    /// </summary>
    private InventorySlot[] inventory;

    /// <summary>
    /// Set by OnUseOnItemUse to the selected slot, and reset to null when an item is used or the
    /// inventory closes.
    /// </summary>
    private InventorySlot usingItem;

    private bool inited;

    /// <summary>
    /// A value of -1 means nothing is selected. SelectedItem and TrashSelectedItem test for it, but
    /// UseSelectedSlot and OnUseOnItemUse index with it directly, so they need a selection to have
    /// been made first.
    /// </summary>
    private int selectedSlot = -1;

    private ObscuredInt extraRows = 0;

    public event OnInventoryFull onInventoryFull;

    public event OnItemAddedToInventory onItemAddedToInventory;

    public event OnItemSelected onItemSelected;

    public event OnThrowingItem onThrowingItem;

    public event OnShowMessage onShowMessage;

    public event OnPlaySound onPlaySound;

    /// <summary>
    /// Subscribes to HUD widgets through GameController.instance, so the HUD and its sub-panels
    /// must already exist when Start runs.
    /// </summary>
    private void Start()
    {
        GameController.instance.hud.ui_ItemInfo.onItemUse += OnItemUse;
        GameController.instance.hud.ui_ItemInfo.onUseOnItemUse += OnUseOnItemUse;
        GameController.instance.hud.ui_Inventory.onInventoryClose += OnInventoryClose;
        GameController.instance.hud.ui_IAP.onSell += GameController_instance_hud_ui_IAP_onSell;
        GameController.instance.hud.ui_DeleteSlot.onDelete += GameController_instance_hud_ui_DeleteSlot_onDelete;
    }

    /// <summary>
    /// Ignores hotkey-slot requests and empty slots. When the item asks for confirmation, the slot
    /// is cleared only inside the Yes callback, which captures the slot index. The two click-only
    /// callbacks just play a click sound.
    /// </summary>
    private void GameController_instance_hud_ui_DeleteSlot_onDelete(int slot, bool hotkey)
    {
        if (!hotkey && this.inventory[slot] != null && this.inventory[slot].item != null)
        {
            if (this.inventory[slot].item.deleteConfirmation)
            {
                GameController.instance.hud.ui_Confirm.ShowConfirm(Helpers.ConfirmDelete(Translations.kConfirmDelete, this.inventory[slot].item.Title), delegate
                {
                    this.PlaySfx(Sfx.trash);
                    this.inventory[slot].Clear();
                }, LanguageController.instance.Translate(Translations.kYes), delegate
                {
                    GameController.instance.sound.PlayClick();
                }, LanguageController.instance.Translate(Translations.kCancel), delegate
                {
                    GameController.instance.sound.PlayClick();
                }, true, true);
            }
            else
            {
                this.PlaySfx(Sfx.trash);
                this.inventory[slot].Clear();
            }
        }
    }

    private void GameController_instance_hud_ui_IAP_onSell(int slot, bool hotkey)
    {
        // Hotkey-slot requests and empty slots are ignored. The coin sound plays even if SellItem
        // later refuses the sale.
        if (!hotkey && this.inventory[slot] != null && this.inventory[slot].item != null)
        {
            this.PlaySfx(Sfx.coin);
            SellItem(this.inventory[slot]);
        }
    }

    /// <summary>
    /// Pays SellValue copper per unit. For example, SellValue 15 on a stack of 4 adds 60 copper,
    /// and that copper may then roll up into silver.
    /// </summary>
    public void SellItem(InventorySlot slot)
    {
        if (slot.item.CanSell)
        {
            int num = slot.item.SellValue;
            // An item with no positive sell value is simply removed without pay.
            if (num <= 0)
            {
                slot.Clear();
            }
            else if (this.AddToInventory(this.copperCoin, num * slot.Quantity, default(ItemProperties), false) != -1)
            {
                slot.Clear();
            }
        }
        else
        {
            this.ShowMessage(Translations.kCantSell);
        }
    }

    /// <summary>
    /// Must run only once, because it also creates the UI slots. Init guarantees this through the
    /// inited flag.
    /// </summary>
    private void SetupInventory(UI_Inventory ui_inventory)
    {
        this.inventory = new InventorySlot[Definitions.MAXSLOTS];
        for (int i = 0; i < this.inventory.Length; i++)
        {
            this.inventory[i] = new InventorySlot();
            this.inventory[i].item = null;
            this.inventory[i].properties = default(ItemProperties);
            this.AddUIInventorySlot(ui_inventory, this.inventory[i], i);
        }
    }

    /// <summary>
    /// Does nothing before Init. Presave runs on each slot before the array is written, and the
    /// same array is written to two paths: SavePath and the raw slot path with the same Tag.
    /// </summary>
    public void Save()
    {
        if (this.inited && this.inventory != null)
        {
            for (int i = 0; i < this.inventory.Length; i++)
            {
                this.inventory[i].Presave();
            }
            ES2.Save<InventorySlot>(this.inventory, this.SavePath);
            ES2.Save<InventorySlot>(this.inventory, GameController.instance.SlotSavePathRaw + this.Tag);
        }
    }

    /// <summary>
    /// Needs the slot array from SetupInventory to exist. Saved entries beyond the current slot
    /// count are dropped. Each slot is rebuilt from the asset looked up by its saved id, and a slot
    /// whose asset is missing or whose id is -1 is cleared. A truncated file throws
    /// EndOfStreamException and empties every slot, and having no file at all also empties every
    /// slot.
    /// </summary>
    private void Load(UI_Inventory ui_inventory)
    {
        if (ES2.Exists(this.SavePath))
        {
            try
            {
                InventorySlot[] array = ES2.LoadArray<InventorySlot>(this.SavePath);
                for (int i = 0; i < array.Length; i++)
                {
                    if (i >= this.inventory.Length)
                    {
                        break;
                    }
                    array[i].Load();
                    this.inventory[i].LoadSlot(this.itemsList.Item((int)array[i].properties.id), array[i].properties);
                    if (this.inventory[i].item == null || (int)this.inventory[i].properties.id == -1)
                    {
                        this.inventory[i].Clear();
                    }
                    else
                    {
                        this.inventory[i].Refresh();
                    }
                }
                if (GameController.instance.validateAccount)
                {
                    this.Validate();
                }
            }
            catch (global::System.IO.EndOfStreamException)
            {
                this.ClearInvSlots();
                Debug.Log("Inventory failed to load");
            }
            return;
        }
        this.ClearInvSlots();
    }

    private void Validate()
    {
        for (int i = 0; i < this.inventory.Length; i++)
        {
        }
    }

    private void ClearInvSlots()
    {
        for (int i = 0; i < this.inventory.Length; i++)
        {
            this.inventory[i].Clear();
        }
    }

    /// <summary>
    /// Wires the UI slot's selection event to OnSlotSelected. It is skipped once inited is true, so
    /// reloading never adds duplicate UI slots.
    /// </summary>
    private void AddUIInventorySlot(UI_Inventory ui_inventory, InventorySlot slot, int index)
    {
        if (!this.inited)
        {
            UI_InventorySlot ui_InventorySlot = ui_inventory.AddUISlot(slot, index);
            ui_InventorySlot.onSelectSlot += this.OnSlotSelected;
        }
    }

    /// <summary>
    /// The first call builds the slots and UI, and every call then reloads from disk. Calling it
    /// again therefore discards in-memory changes that were not saved.
    /// </summary>
    public void Init(UI_Inventory ui_inventory)
    {
        if (!this.inited)
        {
            this.SetupInventory(ui_inventory);
            this.inited = true;
        }
        this.Load(ui_inventory);
    }

    private string SavePath
    {
        get
        {
            return GameController.instance.SlotSavePath + this.Tag;
        }
    }

    public string Tag
    {
        get
        {
            return "&tag=inventory";
        }
    }

    private void OnInventoryClose()
    {
        this.usingItem = null;
    }

    /// <summary>
    /// Returns the index of the slot that received the item, or -1 when no slot has room, in which
    /// case onInventoryFull fires.
    /// </summary>
    public int AddToInventory(ObjectAsset obj, int count, ItemProperties properties = default(ItemProperties), bool silent = false)
    {
        // Diamonds outside paid mode go straight to the diamond counter in CheckDiamond, and 0 is
        // returned without any slot being touched. In paid mode the diamond is swapped for another
        // itemsList entry and stored as a normal item.
        if (this.CheckDiamond(obj, count))
        {
            if (!GameController.instance.PaidMode)
            {
                return 0;
            }
            obj = this.itemsList.Item(263);
        }
        // Room is checked for the larger of count and the quantity already in properties. For
        // example, count 3 with properties.Quantity 5 needs space for 5, while UpdateItem still
        // receives both values.
        int qty = (count >= properties.Quantity) ? count : properties.Quantity;
        int sameOrEmptySlot = this.GetSameOrEmptySlot(obj, qty);
        if (sameOrEmptySlot == -1)
        {
            if (this.onInventoryFull != null)
            {
                this.onInventoryFull(obj);
            }
            return -1;
        }
        this.inventory[sameOrEmptySlot].UpdateItem(obj, count, properties);
        // The roll-up runs before the added event and the loot sound, and it may itself call
        // AddToInventory recursively for the next coin tier.
        this.CoinAddedCheck(sameOrEmptySlot, obj);
        if (this.onItemAddedToInventory != null)
        {
            this.onItemAddedToInventory(obj, silent);
        }
        this.PlaySfx(Sfx.loot);
        return sameOrEmptySlot;
    }

    /// <summary>
    /// Returns true for any diamond. In paid mode it has no side effects; otherwise it credits the
    /// diamonds, plays the purchase sound and raises the added event itself.
    /// </summary>
    private bool CheckDiamond(ObjectAsset obj, int count)
    {
        if (obj == this.diamondAsset)
        {
            if (GameController.instance.PaidMode)
            {
                return true;
            }
            GameController.instance.diamond.AddDiamond(count);
            this.PlaySfx(Sfx.purchase);
            if (this.onItemAddedToInventory != null)
            {
                this.onItemAddedToInventory(obj, false);
            }
            return true;
        }
        return false;
    }

    private void CoinAddedCheck(int slot, ObjectAsset obj)
    {
        // Once a coin stack reaches 100 or more, each full hundred becomes one coin of the next
        // tier and the remainder stays. For example, 250 copper leaves 50 copper and adds 2
        // silver. Adding the silver can recurse into the silver-to-gold roll-up. With no room for
        // the next coin and a remainder, the stack stays as it is until a later roll-up.
        if (obj == this.copperCoin)
        {
            if (this.inventory[slot].Quantity > 99)
            {
                int qty = this.inventory[slot].Quantity / 100;
                int num = this.inventory[slot].Quantity % 100;
                // An exact multiple clears the stack first, which frees this slot so the silver
                // that follows can land there if no other slot fits.
                if (num == 0)
                {
                    this.inventory[slot].Clear();
                }
                else
                {
                    int qty2 = this.inventory[slot].Quantity - num;
                    if (this.GetSameOrEmptySlot(this.silverCoin, qty) == -1)
                        return;
                    // RemoveItemsFromInventory takes copper from stacks in slot order, so the
                    // hundreds may come out of an earlier copper stack than the one just filled.
                    this.RemoveItemsFromInventory(obj, qty2);
                }
                this.AddToInventory(this.silverCoin, qty, default(ItemProperties), false);
            }
        }
        else if (obj == this.silverCoin && this.inventory[slot].Quantity > 99)
        {
            int qty3 = this.inventory[slot].Quantity / 100;
            int num2 = this.inventory[slot].Quantity % 100;
            if (num2 == 0)
            {
                this.inventory[slot].Clear();
            }
            else
            {
                int qty4 = this.inventory[slot].Quantity - num2;
                if (this.GetSameOrEmptySlot(this.goldCoin, qty3) == -1)
                    return;
                this.RemoveItemsFromInventory(obj, qty4);
            }
            this.AddToInventory(this.goldCoin, qty3, default(ItemProperties), false);
        }
    }

    /// <summary>
    /// Returns the first slot that already holds the same stackable item and can take qty more
    /// without passing stackSize. Failing that, it returns the first empty slot seen, and -1 if
    /// there is neither. The explicit cast requires items that match a slot to be ItemAsset
    /// instances.
    /// </summary>
    public int GetSameOrEmptySlot(ObjectAsset item, int qty = 1)
    {
        int result = -1;
        for (int i = 0; i < this.inventory.Length; i++)
        {
            bool flag = this.inventory[i].item == item && this.ItemAsset(item).stackable && (int)this.inventory[i].properties.quantity + qty <= this.ItemAsset(item).stackSize;
            if (flag)
            {
                return i;
            }
            if (this.inventory[i].item == null && result == -1)
            {
                result = i;
            }
        }
        return result;
    }

    public void DropAllItems(Vector2 position)
    {
        for (int i = 0; i < this.inventory.Length; i++)
        {
            if (this.inventory[i].item != null && this.inventory[i].item.DropOnDeath)
            {
                GameController.instance.map.SpawnItemCopy(this.inventory[i], position, position, true);
                this.inventory[i].Clear();
            }
        }
    }

    /// <summary>
    /// Subtracts matching stacks from qty and stops as soon as enough is found. For example, asking
    /// for 5 with stacks of 3 and 4 succeeds on the second stack.
    /// </summary>
    public bool HasEnoughItems(ObjectAsset item, int qty = 1)
    {
        int num = qty;
        for (int i = 0; i < this.inventory.Length; i++)
        {
            if (this.inventory[i].item == item)
            {
                num -= this.inventory[i].Quantity;
            }
            if (num <= 0)
            {
                return true;
            }
        }
        return false;
    }

    public int GetQuantityOf(ObjectAsset item)
    {
        int num = 0;
        for (int i = 0; i < this.inventory.Length; i++)
        {
            if (this.inventory[i].item == item)
            {
                num += this.inventory[i].Quantity;
            }
        }
        return num;
    }

    /// <summary>
    /// Drains matching stacks in slot order and returns -1 once qty is covered. If the items run
    /// out, the matching stacks are already cleared and the amount still missing is returned. For
    /// example, removing 5 from stacks of 3 and 4 clears the first stack, takes 2 from the second
    /// and returns -1.
    /// </summary>
    public int RemoveItemsFromInventory(ObjectAsset item, int qty = 1)
    {
        int num = qty;
        for (int i = 0; i < this.inventory.Length; i++)
        {
            int num2 = num;
            if (this.inventory[i].item == item)
            {
                num -= this.inventory[i].Quantity;
                if (num <= 0)
                {
                    // num2 is the amount that was still needed before this stack, so only that
                    // many are taken from it.
                    this.inventory[i].Use(num2);
                    return -1;
                }
                this.inventory[i].Clear();
            }
        }
        return num;
    }

    /// <summary>
    /// When Use reports false, listeners are told the selection is gone by passing null. This needs
    /// a subscriber, because the event is invoked without a null check.
    /// </summary>
    public void UseSelectedSlot()
    {
        if (!this.inventory[this.selectedSlot].Use(1))
        {
            this.onItemSelected(null);
        }
    }

    public void ClearInventorySlot(int slot)
    {
        // Only the upper bound is checked against MAXSLOTS.
        if (slot < Definitions.MAXSLOTS)
        {
            this.inventory[slot].Clear();
        }
    }

    public bool HasItem(int slot)
    {
        return this.inventory[slot].item != null && (int)this.inventory[slot].properties.quantity > 0;
    }

    /// <summary>
    /// Selecting a locked treasure opens the treasure preview with its possible contents, and
    /// selecting any other slot closes that preview.
    /// </summary>
    private void OnSlotSelected(int slot)
    {
        this.PlaySfx(Sfx.click);
        this.selectedSlot = slot;
        if (this.onItemSelected != null)
        {
            this.onItemSelected(this.inventory[slot]);
        }
        if (this.inventory[slot].item != null && this.inventory[slot].item is LockedTreasureAsset)
        {
            GameController.instance.hud.ui_Treasure.ShowTreasureChest(this.inventory[slot].item.Asset<LockedTreasureAsset>().Treasures);
        }
        else
        {
            GameController.instance.hud.ui_Treasure.Close();
        }
    }

    private void PlaySfx(Sfx sfx)
    {
        if (this.onPlaySound != null)
        {
            this.onPlaySound(sfx);
        }
    }

    public ObjectAsset SelectedItem()
    {
        if (this.selectedSlot > -1)
        {
            return this.inventory[this.selectedSlot].item;
        }
        return null;
    }

    /// <summary>
    /// Every path makes a sound: a click when nothing is selected or the slot is empty, and the
    /// trash sound when the item is deleted.
    /// </summary>
    public void TrashSelectedItem()
    {
        if (this.selectedSlot > -1)
        {
            if (this.HasItem(this.selectedSlot))
            {
                if (this.inventory[this.selectedSlot].item.deleteConfirmation)
                {
                    GameController.instance.hud.ui_Confirm.ShowConfirm(Helpers.ConfirmDelete(Translations.kConfirmDelete, this.inventory[this.selectedSlot].item.Title), delegate
                    {
                        this.ConfirmDelete();
                    }, LanguageController.instance.Translate(Translations.kYes), null, LanguageController.instance.Translate(Translations.kCancel), null, true, true);
                }
                else
                {
                    this.ConfirmDelete();
                }
            }
            else
            {
                this.PlaySfx(Sfx.click);
            }
        }
        else
        {
            this.PlaySfx(Sfx.click);
        }
    }

    /// <summary>
    /// Clears whichever slot is selected at the moment of confirmation, not necessarily the one
    /// selected when the dialog opened.
    /// </summary>
    private void ConfirmDelete()
    {
        this.ClearInventorySlot(this.selectedSlot);
        this.PlaySfx(Sfx.trash);
    }

    /// <summary>
    /// Totals the coins in copper units, with silver worth 100 and gold worth 10000. For example, 2
    /// gold, 3 silver and 45 copper give 20345.
    /// </summary>
    public int GetCurrency
    {
        get
        {
            int num = 0;
            for (int i = 0; i < this.inventory.Length; i++)
            {
                if (this.inventory[i] != null && !(this.inventory[i].item == null))
                {
                    if (this.inventory[i].item == this.copperCoin)
                    {
                        num += this.inventory[i].Quantity;
                    }
                    else if (this.inventory[i].item == this.silverCoin)
                    {
                        num += this.inventory[i].Quantity * 100;
                    }
                    else if (this.inventory[i].item == this.goldCoin)
                    {
                        num += this.inventory[i].Quantity * 10000;
                    }
                }
            }
            return num;
        }
    }

    public void TestConsumeCoins(int value)
    {
        this.ConsumeCoins(value);
    }

    /// <summary>
    /// Returns false and changes nothing when the total is too small. Otherwise it splits the value
    /// into tiers, so 12345 means 1 gold, 23 silver and 45 copper. Each tier is paid from coins of
    /// that tier, and a missing amount is covered by breaking one coin of the next tier and adding
    /// back the change.
    /// </summary>
    public bool ConsumeCoins(int value)
    {
        if (this.GetCurrency < value)
        {
            return false;
        }
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        num3 = value / 10000;
        value -= num3 * 10000;
        num2 = value / 100;
        num = value % 100;
        if (num3 > 0)
        {
            this.RemoveItemsFromInventory(this.goldCoin, num3);
        }
        if (num2 > 0)
        {
            int quantityOf = this.GetQuantityOf(this.silverCoin);
            if (quantityOf >= num2)
            {
                this.RemoveItemsFromInventory(this.silverCoin, num2);
            }
            else
            {
                // Breaking a gold adds 100 minus the silver needed on top of the silver already
                // held. For example, 5 silver and a need of 23 adds 77, leaving 82.
                this.RemoveItemsFromInventory(this.goldCoin, 1);
                int num4 = quantityOf + 100 - num2;
                this.AddToInventory(this.silverCoin, num4 - quantityOf, default(ItemProperties), true);
            }
        }
        if (num > 0)
        {
            int quantityOf2 = this.GetQuantityOf(this.copperCoin);
            if (quantityOf2 >= num)
            {
                this.RemoveItemsFromInventory(this.copperCoin, num);
            }
            else
            {
                // Copper is short, so one silver is broken into 100 copper minus the need. For
                // example, 10 copper and a need of 45 adds 55, leaving 65.
                int quantityOf3 = this.GetQuantityOf(this.silverCoin);
                if (quantityOf3 > 0)
                {
                    this.RemoveItemsFromInventory(this.silverCoin, 1);
                    int num5 = quantityOf2 + 100 - num;
                    this.AddToInventory(this.copperCoin, num5 - quantityOf2, default(ItemProperties), true);
                }
                else
                {
                    // With no silver, one gold becomes 99 silver plus the copper change, so the
                    // whole 100 silver of value is accounted for.
                    this.RemoveItemsFromInventory(this.goldCoin, 1);
                    this.AddToInventory(this.silverCoin, 99, default(ItemProperties), false);
                    int num6 = quantityOf2 + 100 - num;
                    this.AddToInventory(this.copperCoin, num6 - quantityOf2, default(ItemProperties), true);
                }
            }
        }
        return true;
    }

    private void OnItemUse()
    {
        this.usingItem = null;
    }

    private void OnUseOnItemUse()
    {
        this.usingItem = this.inventory[this.selectedSlot];
    }

    /// <summary>
    /// Dropping onto an empty slot splits a stack. The target gets a full copy, then Use removes
    /// half (rounded down) from the source and removes the source's remaining count from the copy.
    /// For example, 5 becomes 3 in the source and 2 in the target. Every other case goes to Switch,
    /// and the result is always true.
    /// </summary>
    public bool SwitchInventorySlotContent(int from, int to)
    {
        if (this.inventory[to].item == null && this.inventory[from].Quantity > 1)
        {
            int qty = this.inventory[from].Quantity / 2;
            this.inventory[to].LoadSlot(this.inventory[from].item, this.inventory[from].properties);
            this.inventory[from].Use(qty);
            this.inventory[to].Use(this.inventory[from].Quantity);
            this.PlaySfx(Sfx.loot);
            return true;
        }
        this.Switch(this.inventory[from], this.inventory[to]);
        return true;
    }

    /// <summary>
    /// The craft discovery slot acts as the source, so the same merge, swap and item-use rules as
    /// Switch apply.
    /// </summary>
    public bool FromDiscoveryToInventory(int discovery, int inv)
    {
        InventorySlot inventorySlot = GameController.instance.craft.DiscoverySlots[discovery];
        this.Switch(inventorySlot, this.inventory[inv]);
        return true;
    }

    /// <summary>
    /// Consumes one key and one chest only when the roll gives an item, and then saves at once. A
    /// roll with no item still returns true but consumes nothing.
    /// </summary>
    private bool OpenTreasure(InventorySlot from, InventorySlot to)
    {
        if (FController.Instance.AnyHacker)
        {
            return false;
        }
        if (from.item.Asset<TreasureKeyAsset>().CanOpen(to.item))
        {
            RolledItem rolledItem = to.item.Asset<LockedTreasureAsset>().RollItem();
            if (rolledItem.item != null)
            {
                this.PlaySfx(Sfx.openTreasure);
                from.Use(1);
                to.Use(1);
                this.AddToInventory(rolledItem.item, rolledItem.qty, default(ItemProperties), false);
                GameController.instance.QuickSave(false, true, true);
                GameController.instance.iap.KeyUsed();
            }
            return true;
        }
        this.ShowMessage(Translations.kWrongKey);
        return false;
    }

    /// <summary>
    /// Weapons accept the level-up scroll, bounded by MaxEnchant, or one of the property scrolls.
    /// Armor accepts the armor level-up scroll or an immunity scroll. Any other pairing shows the
    /// cannot-enchant message. A true result only means a confirmation dialog was offered.
    /// </summary>
    private bool EnchantItem(InventorySlot from, InventorySlot to)
    {
        if (FController.Instance.AnyHacker)
        {
            return false;
        }
        ScrollProperty scrollProperty = from.item.Asset<ItemAsset>().scrollProperty;
        if (to.item.Weapon)
        {
            if (scrollProperty == ScrollProperty.EnchantWeapon)
            {
                if (to.item.Weapon && to.EnchantValue >= to.item.Asset<WeaponAsset>().MaxEnchant)
                {
                    this.ShowMessage(Translations.kMaxEnchantReached);
                    return false;
                }
                this.EnchanceItem(from, to);
            }
            else if (scrollProperty == ScrollProperty.EnchantFire)
            {
                this.EnchantWeapon(from, to, ItemProperty.FireEnchanted);
            }
            else if (scrollProperty == ScrollProperty.EnchantPoison)
            {
                this.EnchantWeapon(from, to, ItemProperty.PoisonEnchanted);
            }
            else if (scrollProperty == ScrollProperty.EnchantBleed)
            {
                this.EnchantWeapon(from, to, ItemProperty.BleedEnchanted);
            }
            else if (scrollProperty == ScrollProperty.EnchantIce)
            {
                this.EnchantWeapon(from, to, ItemProperty.IceEnchanted);
            }
            else if (scrollProperty == ScrollProperty.EnchantPVP)
            {
                this.EnchantWeapon(from, to, ItemProperty.PVPEnchanted);
            }
            else if (scrollProperty == ScrollProperty.EnchantSeal)
            {
                this.EnchantWeapon(from, to, ItemProperty.EnchantSeal);
            }
            else
            {
                if (scrollProperty != ScrollProperty.EnchantMagic)
                {
                    this.ShowMessage(Translations.kCantEnchant);
                    return false;
                }
                this.EnchantWeapon(from, to, ItemProperty.MagicEnchant);
            }
        }
        else
        {
            if (!to.item.Armor)
            {
                this.ShowMessage(Translations.kCantEnchant);
                return false;
            }
            if (scrollProperty == ScrollProperty.EnchantArmor)
            {
                if (to.item.Armor && to.EnchantValue >= to.item.Asset<ArmorAsset>().MaxEnchant)
                {
                    this.ShowMessage(Translations.kMaxEnchantReached);
                    return false;
                }
                this.EnchanceItem(from, to);
            }
            else if (scrollProperty == ScrollProperty.ImmunePoison)
            {
                this.EnchantArmor(from, to, ItemProperty.ImmunePoison);
            }
            else if (scrollProperty == ScrollProperty.ImmuneBleed)
            {
                this.EnchantArmor(from, to, ItemProperty.ImmuneBleed);
            }
            else
            {
                if (scrollProperty != ScrollProperty.ImmuneFire)
                {
                    this.ShowMessage(Translations.kCantEnchant);
                    return false;
                }
                this.EnchantArmor(from, to, ItemProperty.ImmuneFire);
            }
        }
        return true;
    }

    /// <summary>
    /// Nothing changes unless the player confirms. The scroll is then used, the target's enchant
    /// level rises by 1, the selection view is refreshed with the target and the game is saved.
    /// </summary>
    private void EnchanceItem(InventorySlot from, InventorySlot to)
    {
        this.PlaySfx(from.item.useSound);
        GameController.instance.hud.ui_Confirm.ShowConfirm(Helpers.UseXYText(from.item.Title, to.item.Title), delegate
        {
            this.PlaySfx(Sfx.magicFertilizer);
            from.Use(1);
            to.Enchant(1);
            if (this.onItemSelected != null)
            {
                this.onItemSelected(to);
            }
            GameController.instance.QuickSave(false, true, true);
        }, LanguageController.instance.Translate(Translations.kYes), null, LanguageController.instance.Translate(Translations.kCancel), null, true, true);
    }

    /// <summary>
    /// An item holds at most one enchantment property, so an item that already has one is refused
    /// before the dialog is shown.
    /// </summary>
    private void EnchantWeapon(InventorySlot from, InventorySlot to, ItemProperty itemProperty)
    {
        if (to.EnchantmentProperty != ItemProperty.None)
        {
            this.ShowMessage(Translations.kAlreadyEnchanted);
            return;
        }
        if (!to.item.Asset<WeaponAsset>().Enchantable)
        {
            this.ShowMessage(Translations.kCantEnchant);
            return;
        }
        this.PlaySfx(from.item.useSound);
        GameController.instance.hud.ui_Confirm.ShowConfirm(Helpers.UseXYText(from.item.Title, to.item.Title), delegate
        {
            this.PlaySfx(Sfx.magicFertilizer);
            from.Use(1);
            to.EnchantWithProperty(itemProperty);
            if (this.onItemSelected != null)
            {
                this.onItemSelected(to);
            }
            GameController.instance.QuickSave(false, true, true);
        }, LanguageController.instance.Translate(Translations.kYes), null, LanguageController.instance.Translate(Translations.kCancel), null, true, true);
    }

    private void EnchantArmor(InventorySlot from, InventorySlot to, ItemProperty itemProperty)
    {
        if (to.EnchantmentProperty != ItemProperty.None)
        {
            this.ShowMessage(Translations.kAlreadyEnchanted);
            return;
        }
        if (!to.item.Asset<ArmorAsset>().Enchantable)
        {
            this.ShowMessage(Translations.kCantEnchant);
            return;
        }
        this.PlaySfx(from.item.useSound);
        GameController.instance.hud.ui_Confirm.ShowConfirm(Helpers.UseXYText(from.item.Title, to.item.Title), delegate
        {
            this.PlaySfx(Sfx.magicFertilizer);
            from.Use(1);
            to.EnchantWithProperty(itemProperty);
            if (this.onItemSelected != null)
            {
                this.onItemSelected(to);
            }
            GameController.instance.QuickSave(false, true, true);
        }, LanguageController.instance.Translate(Translations.kYes), null, LanguageController.instance.Translate(Translations.kCancel), null, true, true);
    }

    /// <summary>
    /// The repair scroll is consumed and the game saved only when the target reports that the
    /// repair, sized by the scroll's HP, was applied.
    /// </summary>
    private void RepairItem(InventorySlot from, ObjectAsset fromAsset, InventorySlot to)
    {
        if (to.RepairItem((int)fromAsset.HP))
        {
            this.PlaySfx(from.item.useSound);
            from.Use(1);
            GameController.instance.QuickSave(false, true, true);
        }
    }

    /// <summary>
    /// Does nothing when the source is empty. A scroll or key dropped on a different item, or a
    /// repair item dropped on a weapon, is used instead of moved. Otherwise matching stackable
    /// items merge when the total fits stackSize, and anything else swaps contents.
    /// </summary>
    private void Switch(InventorySlot from, InventorySlot to)
    {
        ObjectAsset item = from.item;
        ObjectAsset item2 = to.item;
        if (!(item == null) && (!(item == null) || !(item2 == null)))
        {
            if (item.Scroll && to != null && item2 != null && item2 != item)
            {
                this.EnchantItem(from, to);
                return;
            }
            if (item.Key && to != null && item2 != null && item2 != item)
            {
                this.OpenTreasure(from, to);
                return;
            }
            if (item.Repair && to != null && item2 != null && item2.Weapon)
            {
                this.RepairItem(from, item, to);
                return;
            }
            ItemProperties properties = from.properties;
            ItemProperties properties2 = to.properties;
            if (item != null && item == item2 && item.stackable && properties.Quantity + properties2.Quantity <= ((ItemAsset)item).stackSize)
            {
                to.AddQty(properties.Quantity);
                from.Clear();
            }
            else
            {
                from.LoadSlot(item2, properties2);
                to.LoadSlot(item, properties);
            }
            this.PlaySfx(Sfx.click);
            return;
        }
    }

    /// <summary>
    /// Storage is held twice, as current and managed slots at the same index, and both are updated
    /// together so they stay in step. Merging and swapping follow the same rules as Switch.
    /// </summary>
    public void FromStorageToInventory(int storage, int inv)
    {
        InventorySlot inventorySlot = GameController.instance.storage.CurrentStorage[storage];
        InventorySlot inventorySlot2 = GameController.instance.storage.ManagedStorage[storage];
        ObjectAsset item = inventorySlot.item;
        ObjectAsset item2 = this.inventory[inv].item;
        if (!(item == null) && (!(item2 == null) || !(item == null)))
        {
            ItemProperties properties = inventorySlot.properties;
            ItemProperties properties2 = this.inventory[inv].properties;
            if (item2 != null && item == item2 && item.stackable && properties.Quantity + properties2.Quantity <= ((ItemAsset)item).stackSize)
            {
                this.inventory[inv].AddQty(properties.Quantity);
                inventorySlot.Clear();
                inventorySlot2.Clear();
            }
            else
            {
                inventorySlot.LoadSlot(item2, properties2);
                inventorySlot2.LoadSlot(item2, properties2);
                this.inventory[inv].LoadSlot(item, properties);
            }
            this.PlaySfx(Sfx.click);
            return;
        }
    }

    private void ShowMessage(string message)
    {
        if (this.onShowMessage != null)
        {
            this.onShowMessage(message);
        }
    }

    public InventorySlot GetInventorySlot(int slotIndex)
    {
        return this.inventory[slotIndex];
    }

    private ItemAsset ItemAsset(ObjectAsset o)
    {
        return (ItemAsset)o;
    }

}
