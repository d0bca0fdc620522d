/*
 * Keeps two id lists for the whole game rather than for one slot: recipes the player has unlocked
 * and items they have discovered. Both are read from the global save by Load and written there by
 * Save under their own tags. Start loads them, hands them to the craftable and discovery HUD
 * panels, then adds ids when an item is crafted or first reaches the inventory. Each new id is
 * also passed to the matching panel's Unlock so the display follows the list.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;


public class CraftableController : MonoBehaviour
{
    public AllCraftAssetList list;
    /// <summary>
    /// Recipe ids, each stored at most once because every add is checked with Contains.
    /// </summary>
    private List<int> unlocked = new List<int>();
    private List<int> discovered = new List<int>();

    void Start()
    {
        // Load runs before Setup so the HUD panels are initialised with the saved lists rather
        // than the empty defaults.
        Load();
        Setup();
        GameController.instance.craft.onItemCrafted += GameController_instance_craft_onItemCrafted;
        GameController.instance.inventory.onItemAddedToInventory += GameController_instance_inventory_onItemAddedToInventory;
    }

    public void Save()
    {
        ES2.Save<int>(unlocked, Definitions.kSavePath_g + "&tag=" + "cracl");
        ES2.Save<int>(discovered, Definitions.kSavePath_g + "&tag=" + "disl");
    }
    public void Load()
    {
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=" + "cracl"))
        {
            // Load replaces the list objects rather than filling them, so it needs to run before
            // Setup hands the lists to the HUD.
            unlocked = ES2.LoadList<int>(Definitions.kSavePath_g + "&tag=" + "cracl");
        }
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=" + "disl"))
        {
            discovered = ES2.LoadList<int>(Definitions.kSavePath_g + "&tag=" + "disl");
        }
    }

    public List<int> DiscoveredList { get { return discovered; } }

    /// <summary>
    /// Returns true only the first time a recipe id is added; repeats change nothing and return
    /// false.
    /// </summary>
    public bool UnlockRecipe(CraftingRecipeAsset craft)
    {
        if (!unlocked.Contains(craft.Id))
        {
            unlocked.Add(craft.Id);
            GameController.instance.hud.ui_Craftable.Unlock(craft);
            return true;
        }

        return false;
    }

    public void UnlockRandomRecipe()
    {
        // Picks from every recipe in the list, so it may choose one already unlocked; the message
        // below is shown in either case.
        CraftingRecipeAsset asset = list.items[Random.Range(0, list.items.Length)];
        UnlockRecipe(asset);
        GameController.instance.hud.ui_Message.Show(Helpers.UnlockedRecipe(asset), true);
    }

    /// <summary>
    /// Crafting a recipe unlocks it if it was not already, through the same check as UnlockRecipe.
    /// </summary>
    void GameController_instance_craft_onItemCrafted(CraftingRecipeAsset craft)
    {
        if (!unlocked.Contains(craft.Id))
        {
            unlocked.Add(craft.Id);
            GameController.instance.hud.ui_Craftable.Unlock(craft);
        }
    }

    /// <summary>
    /// The silent flag is not used here; every item added for the first time counts as discovered.
    /// </summary>
    void GameController_instance_inventory_onItemAddedToInventory(ObjectAsset item, bool silent)
    {
        if (!discovered.Contains(item.id))
        {

            discovered.Add(item.id);
            GameController.instance.hud.ui_Discovery.Unlock(item);

        }
    }

    void Setup()
    {
        GameController.instance.hud.ui_Craftable.Init(list, unlocked, this);
        GameController.instance.hud.ui_Discovery.Init(GameController.instance.world.itemAssetList.DiscoveryItems, discovered, this);
    }

    /// <summary>
    /// Both Show handlers only play the click sound.
    /// </summary>
    public void ShowCraftable(CraftingRecipeAsset craft)
    {
        GameController.instance.sound.PlayClick();
    }
    public void ShowDiscovery(ObjectAsset item)
    {
        GameController.instance.sound.PlayClick();
    }


}
