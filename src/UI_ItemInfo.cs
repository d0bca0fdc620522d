/*
 * Shows the title, stats text and sell price of the selected item or crafting recipe. Start
 * subscribes SelectItem to the inventory, crafting, hotkey, equipment, storage and treasure
 * sources, and subscribes CraftSelected to recipe selection. Both handlers redraw only while the
 * inventory panel is active. A recipe also fills and opens the required items box, which any item
 * selection closes again. The price is split into gold, silver and copper, and each part is hidden
 * when it is zero.
 */
using UnityEngine;
using TMPro;

public class UI_ItemInfo : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI stats;
    public TextMeshProUGUI requiredItems;
    public GameObject requiredItemsBox;

    [SerializeField] private GameObject goldContainer;
    [SerializeField] private TextMeshProUGUI goldCost;
    [SerializeField] private GameObject silverContainer;
    [SerializeField] private TextMeshProUGUI silverCost;
    [SerializeField] private GameObject copperContainer;
    [SerializeField] private TextMeshProUGUI copperCost;
    public event OnItemThrow onItemThrow;
    public event OnItemDrop onItemDrop;
    public event OnItemEquip onItemEquip;
    public event OnItemUnequip onItemUnequip;
    public event OnItemUse onItemUse;
    public event OnUseOnItemUse onUseOnItemUse;

    public event OnPlaySound onPlaySound;

    [SerializeField]
    private void Start()
    {
        requiredItemsBox.SetActive(false);
        HideValue();

        GameController.instance.inventory.onItemSelected += SelectItem;
        GameController.instance.craft.onItemSelected += SelectItem;
        GameController.instance.craft.onCraftSelected += CraftSelected;
        GameController.instance.hotkey.onItemSelected += SelectItem;
        GameController.instance.equipment.onItemSelected += SelectItem;
        GameController.instance.storage.onItemSelected += SelectItem;
        GameController.instance.hud.ui_Treasure.onItemSelected += SelectItem;
    }

    /// <summary>
    /// Shared by every subscribed source, and an empty slot clears the panel. The required box is
    /// hidden even when the inventory panel is inactive.
    /// </summary>
    private void SelectItem(InventorySlot inventorySlot)
    {
        if (GameController.instance.hud.ui_Inventory.Active)
        {
            if (inventorySlot.item != null)
            {
                title.text = Helpers.ItemTitleString(inventorySlot.item);
                UpdateStatsText(inventorySlot.item, inventorySlot.EnchantValue, inventorySlot.EnchantmentProperty);
                UpdateCost(inventorySlot.item.SellValue, inventorySlot.item.CanSell);
            }
            else
            {
                Clear();
            }
        }
        requiredItemsBox.SetActive(false);
    }

    public void CloseRequired()
    {
        GameController.instance.sound.PlayClick();
        requiredItemsBox.SetActive(false);
    }

    /// <summary>
    /// The type checks run in order and the first match picks the formatter, so a type that passes
    /// several checks uses the earlier one. Anything unmatched falls back to its Desc. Enchant
    /// values reach only the equipment and weapon formatters, and crafting previews pass the
    /// defaults 0 and None.
    /// </summary>
    private void UpdateStatsText(ObjectAsset item, int enchantValue = 0, ItemProperty enchantProperty = ItemProperty.None)
    {
        if (item is StatsFoodAsset)
        {
            stats.text = Helpers.StatsFoodString((StatsFoodAsset)item);
        }
        else if (item is FoodAsset)
        {
            stats.text = Helpers.FoodString((FoodAsset)item);
        }
        else if (item is EquipmentAsset)
        {
            stats.text = Helpers.EquipmentString((EquipmentAsset)item, enchantValue, enchantProperty);
        }
        else if (item is FishingRodAsset)
        {
            stats.text = Helpers.FishingRodString((FishingRodAsset)item);
        }
        else if (item is ToolAsset)
        {
            stats.text = Helpers.ToolString((ToolAsset)item);
        }
        else if (item is WeaponAsset)
        {
            stats.text = Helpers.WeaponString((WeaponAsset)item, enchantValue, enchantProperty, ((WeaponAsset)item).defaultEnchant);
        }
        else if (item is MedKitAsset)
        {
            stats.text = Helpers.MedKitString(((MedKitAsset)item).HealValue, ((MedKitAsset)item).Duration, ((MedKitAsset)item).EatingCoolDown);
        }
        else if (item is SprinklerAsset)
        {
            stats.text = Helpers.SprinklerString((int)((SprinklerAsset)item).xSize, (int)((SprinklerAsset)item).ySize, (bool)((SprinklerAsset)item).diagonal, (int)((SprinklerAsset)item).interval);
        }
        else if (item is MountAsset)
        {
            stats.text = Helpers.MountText((MountAsset)item);
        }
        else if (item is PlantAsset)
        {
            stats.text = Helpers.PlantText((PlantAsset)item);
        }
        else
        {
            stats.text = item.Desc;
        }
    }

    /// <summary>
    /// Previews the recipe's product without enchantment and lists the items it requires.
    /// </summary>
    private void CraftSelected(CraftingRecipeAsset craftItem)
    {
        if (GameController.instance.hud.ui_Inventory.Active)
        {
            title.text = Helpers.ItemTitleString(craftItem.productAsset);
            UpdateStatsText(craftItem.productAsset);
            UpdateCost(craftItem.productAsset.SellValue, craftItem.productAsset.CanSell);
            requiredItems.text = Helpers.RequiredString(craftItem.required);
            requiredItemsBox.SetActive(true);
            GameController.instance.hud.ui_Treasure.Close();
        }
    }

    /// <summary>
    /// Also closes the treasure panel, as CraftSelected does.
    /// </summary>
    public void Clear()
    {
        title.text = string.Empty;
        stats.text = string.Empty;
        requiredItemsBox.SetActive(false);
        HideValue();
        GameController.instance.hud.ui_Treasure.Close();
    }

    private void HideValue()
    {
        goldContainer.SetActive(false);
        silverContainer.SetActive(false);
        copperContainer.SetActive(false);
    }

    /// <summary>
    /// Unsellable items show no price. Otherwise cost is split at 10000 per gold and 100 per
    /// silver. For example, 12345 gives 1 gold, 23 silver and 45 copper, while 10050 gives 1 gold
    /// and 50 copper with silver hidden.
    /// </summary>
    private void UpdateCost(int cost, bool cansell)
    {
        if (!cansell)
        {
            HideValue();
            return;
        }

        int copper = 0, silver = 0, gold = 0;
        gold = cost / 10000;
        cost -= gold * 10000;
        silver = cost / 100;
        copper = cost % 100;

        if (gold > 0)
        {
            goldCost.text = gold.ToString();
            goldContainer.SetActive(true);
        }
        else
        {
            goldContainer.SetActive(false);
        }

        if (silver > 0)
        {
            silverCost.text = silver.ToString();
            silverContainer.SetActive(true);
        }
        else
        {
            silverContainer.SetActive(false);
        }
        if (copper > 0)
        {
            copperCost.text = copper.ToString();
            copperContainer.SetActive(true);
        }
        else
        {
            copperContainer.SetActive(false);
        }
    }

    private void PlaySfx(Sfx sfx)
    {
        if (onPlaySound != null)
        {
            onPlaySound(sfx);
        }
    }

    public delegate void OnItemDrop();
    public delegate void OnItemEquip();
    public delegate void OnItemThrow();
    public delegate void OnItemUnequip();
    public delegate void OnItemUse();
    public delegate void OnPlaySound(Sfx sound);
    public delegate void OnUseOnItemUse();

}
