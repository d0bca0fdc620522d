/*
 * Runs the crafting bench: a fixed row of discovery slots the player fills with ingredients, and
 * the recipe list to craft from. Awake allocates the slot array and Start creates the slots and
 * registers each with the crafting HUD, so the array exists before any Start. Items are moved in
 * by swapping or stacking with an inventory or hotkey slot. OnCrafting records the selected recipe
 * index; DoCraft then checks ingredients and craft level, consumes ingredients, delivers the
 * product and experience, and raises onItemCrafted. When the crafting UI closes, anything left in
 * the slots is dropped at the player's position and any override recipe list is dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class CraftingController : MonoBehaviour
{
    public delegate void OnCraftSelected(CraftingRecipeAsset inventorySlot);
    public event OnCraftSelected onCraftSelected;

    public delegate void OnItemSelected(InventorySlot inventorySlot);
    public event OnItemSelected onItemSelected;

    [SerializeField]
    CraftingRecipeAssetList craftingList;

    InventorySlot[] discoverySlots;
    /// <summary>
    /// Index of the selected recipe in whichever list CraftingList returns at the time, so it only
    /// means the same recipe while that list stays in place.
    /// </summary>
    ObscuredInt craftId;

    [SerializeField]
    ObscuredBool needDiscover;

    [SerializeField]
    ObscuredBool easyDiscover;

    /// <summary>
    /// Set by ShowCrafting and cleared when the crafting UI closes; while set it replaces
    /// craftingList.
    /// </summary>
    CustomCraftingRecipeAssetList overrideList;

    void Awake()
    {
        discoverySlots = new InventorySlot[Definitions.kDiscoverySlots];
    }

    void Start()
    {
        for (int i = 0; i < Definitions.kDiscoverySlots; i++)
        {
            discoverySlots[i] = new InventorySlot();
            GameController.instance.hud.ui_Crafting.AddUISlot(discoverySlots[i], i);
        }

        GameController.instance.hud.ui_Crafting.onClosed += GameController_instance_hud_ui_Crafting_onClosed;
    }

    public void ShowCrafting(CustomCraftingRecipeAssetList listOverride,string title)
    {
        overrideList =listOverride;
        GameController.instance.hud.ToggleInventoryCustomCrafting(title);
    }

    void GameController_instance_hud_ui_Crafting_onClosed()
    {
        for (int i = 0; i < Definitions.kDiscoverySlots; i++)
        {
            if (discoverySlots[i].item != null)
            {
                // Leftover ingredients are spawned on the map at the player's position before the
                // slot is cleared, so closing the bench does not destroy them.
                GameController.instance.map.SpawnItemCopy(discoverySlots[i], GameController.instance.player.MyPosition, GameController.instance.player.MyPosition);
                discoverySlots[i].Clear();
            }
        }

        overrideList = null;
    }

   
    public bool NeedDiscover { get { return needDiscover; } }
    public bool EasyDiscover { get { return easyDiscover; } }
    /// <summary>
    /// The override list takes priority over the serialized list whenever one has been set.
    /// </summary>
    public CraftingRecipeAssetList CraftingList { get { return overrideList == null ? craftingList : overrideList; } }


    public InventorySlot[] DiscoverySlots
    {
        get
        {
            return discoverySlots;
        }
    }

    public InventorySlot GetInventorySlot(int slotIndex)
    {
        return discoverySlots[slotIndex];
    }

    /// <summary>
    /// Both Replace methods swap in the opposite direction to their names' order: "from" indexes
    /// the inventory or hotkey bar and "to" indexes a discovery slot; they always return true.
    /// </summary>
    public bool ReplaceInventorySlotContent(int from, int to)
    {
        InventorySlot fromSlot = GameController.instance.inventory.GetInventorySlot(from);
        InventorySlot toSlot = discoverySlots[to];

        SwitchItems(fromSlot, toSlot);

        return true;
    }

    public bool ReplaceHotKeySlotContent(int from, int to)
    {
        InventorySlot fromSlot = GameController.instance.hotkey.GetInventorySlot(from);
        InventorySlot toSlot = discoverySlots[to];

        SwitchItems(fromSlot, toSlot);

        return true;
    }

    void SwitchItems(InventorySlot fromSlot, InventorySlot toSlot)
    {
        ObjectAsset fromAsset = fromSlot.item;
        ObjectAsset toAsset = toSlot.item;

        // Two empty slots return early, so no click sound plays.
        if (fromAsset == null && toAsset == null)
            return;

        ItemProperties fromProps = fromSlot.properties;
        ItemProperties toProps = toSlot.properties;

        // Stacking needs both slots to hold the same asset and that asset to be stackable.
        if (fromAsset != null && fromAsset == toAsset && ((ItemAsset)fromAsset).stackable)
        {
            //stack
            if (toProps.Quantity + fromProps.Quantity <= ((ItemAsset)fromAsset).stackSize)
            {
                // Example with stackSize 20: 12 in the target plus 5 moved gives 17 and empties
                // the source; moving 10 instead would make 22, so the slots swap below.
                toSlot.AddQty(fromProps.Quantity);
                fromSlot.Clear();

            }
            else
            {
                //no stack
                fromSlot.LoadSlot(toAsset, toProps);
                toSlot.LoadSlot(fromAsset, fromProps);
            }
        }
        else
        {
            //no stack
            fromSlot.LoadSlot(toAsset, toProps);
            toSlot.LoadSlot(fromAsset, fromProps);
        }
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    public void OnCrafting(int craftId)
    {
        this.craftId = craftId;
        if (onCraftSelected != null)
            onCraftSelected(CraftingList.Item(craftId));
    }

    public void OnDiscoverySlotSelected(int slot)
    {
        if (onItemSelected != null)
            onItemSelected(discoverySlots[slot]);
    }




    public void DoCraft()
    {
        CraftingRecipeAsset craft = CraftingList.Item(craftId);

        // The recipe first checks that the discovery slots together hold what it needs; nothing is
        // consumed unless this passes.
        if (!craft.CanCraftFromThese(discoverySlots))
        {
            GameController.instance.hud.ui_Message.Show(Translations.kMissingRequired, true);
            return;
        }

        // The craft level is checked after the ingredient check, so a player lacking both gets the
        // missing-ingredients message.
        if (GameController.instance.level.CraftLevel < craft.LevelRequired)
        {
            GameController.instance.hud.ui_Message.Show(Helpers.ConcatString(LanguageController.instance.Translate(Translations.kCraftLevelTooLow), craft.LevelRequired + ""), false);
            return;
        }



        //remove required
        for (int i = 0; i < craft.required.Length; i++)
        {
            // For each required entry, only the first discovery slot whose item id matches and
            // which alone holds the required quantity is drawn from; break stops after that one
            // slot.
            for (int j = 0; j < discoverySlots.Length; j++)
            {
                if (discoverySlots[j].item != null && discoverySlots[j].item.id == craft.required[i].item.id)
                {
                    if (discoverySlots[j].Quantity >= craft.required[i].Quantity)
                    {

                        discoverySlots[j].Use(craft.required[i].Quantity);
                        break;
                    }
                }
            }

        }

        MyAnalytics.LogCraft(craft.productAsset.titleKey);
        ItemAsset product = GameController.instance.world.itemAssetList.Item(craft.productAsset.id);

        // AddToInventory returning -1 means the product was not placed, so the full quantity is
        // spawned as loot at the player's position.
        if (GameController.instance.inventory.AddToInventory(product, craft.Quantity) == -1)
        {
            GameController.instance.map.LootSpawn(GameController.instance.player.MyPosition, product, true, -1, craft.Quantity);
        }



        // Experience goes to the crafting skill only when the product's Exp is positive.
        if (craft.productAsset.Exp > 0)
            GameController.instance.level.GainExp(LevelSkills.Crafting, craft.productAsset.Exp);

        // CraftableController listens here to unlock the recipe the first time it is crafted.
        if (onItemCrafted != null)
            onItemCrafted(craft);
    }

    public delegate void OnItemCrafted(CraftingRecipeAsset craft);
    public event OnItemCrafted onItemCrafted;
}
