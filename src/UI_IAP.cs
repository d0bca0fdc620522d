/*
 * Shop panel. ShowIAP fills a reusable pool of item views from an asset list. ShowNPC also sets an
 * NPC icon, title and quest and shows the NPC-only buy, sell and quest buttons. The farming, wall
 * and equip tabs refill the list from the IAP controller. Selecting an item shows its title and
 * stats and enables Buy, which raises onBuy. Dropping an inventory or hotkey item on the sell slot
 * raises onSell. Views are swapped by toggling canvas-group alpha and raycasts, and the coin
 * display refreshes on showing and after each buy or sale.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_IAP : UI_Panel
{
    [SerializeField]
    private UI_Quest quest = null;

    [SerializeField]
    private TextMeshProUGUI iapTitle = null;

    [SerializeField]
    private Transform list = null;

    [SerializeField]
    private GameObject slotPrefab = null;

    [SerializeField]
    private TextMeshProUGUI selectedTitle = null;

    [SerializeField]
    private TextMeshProUGUI selectedDesc = null;

    [SerializeField]
    private Button buyButton = null;

    [SerializeField]
    private Button completeButton = null;

    [SerializeField]
    private Button customIAPButton = null;

    [SerializeField]
    private Button sellButton = null;

    [SerializeField]
    private Button questButton = null;

    [SerializeField]
    private CanvasGroup[] menuButtons = null;

    [SerializeField]
    private CanvasGroup sellPanel = null;

    [SerializeField]
    private CanvasGroup questPanel = null;

    [SerializeField]
    private CanvasGroup contentPanel = null;

    [SerializeField]
    private CanvasGroup descPanel = null;

    [SerializeField]
    private UI_SellSlot sellSlot = null;

    [SerializeField]
    private ScrollRect contentScrollRect = null;

    [SerializeField]
    private Image customNpcIcon = null;

    private List<UI_IAPItem> iapSlots = new List<UI_IAPItem>();

    private IAPController iapController;

    /// <summary>
    /// True only while the pointer is over the sell slot; drops sell only then, and every drop
    /// clears it.
    /// </summary>
    private bool Selling;
    /// <summary>
    /// Quest shown by ShowQuest; ShowNPC and ShowGameQuest set it.
    /// </summary>
    private QuestAsset currentQuestAsset;

    #region Wallet

    [SerializeField]
    private GameObject goldContainer = null;

    [SerializeField]
    private TextMeshProUGUI goldCost = null;

    [SerializeField]
    private GameObject silverContainer = null;

    [SerializeField]
    private TextMeshProUGUI silverCost = null;

    [SerializeField]
    private GameObject copperContainer = null;

    [SerializeField]
    private TextMeshProUGUI copperCost = null;

    [SerializeField]
    private GameObject tabletBar = null;

    #endregion Wallet

    public event OnBuy onBuy;

    public delegate void OnBuy();

    public event OnSell onSell;

    public delegate void OnSell(int slot, bool hotkey);

    protected override void Setup()
    {
        base.Setup();
        ClearInfo();
        // Starts in the default layout: no NPC buttons, sell and quest views hidden, info cleared
        // so Buy is disabled, and the canvas off.
        ShowCustomMenuButton(false);
        ShowSellPanel(false);
        ShowQuestPanel(false);
        CanvasOn(false);
    }

    private void Start()
    {
        iapController = GameController.instance.iap;
        sellSlot.onEnterSlot += SellSlot_onEnterSlot;
        sellSlot.onExitSlot += SellSlot_onExitSlot;

        // A width/height ratio of 1.35 or less shows the tablet bar. For example, 1024×768 gives
        // 1.33 and shows it, while 1920×1080 gives 1.78 and hides it.
        float w = Screen.width;
        float h = Screen.height;
        float ratio = w / h;

        if (ratio <= 1.35f)
        {
            tabletBar.SetActive(true);
        }
        else
        {
            tabletBar.SetActive(false);
        }
    }

    /// <summary>
    /// Hidden buttons stay active but are invisible and receive no raycasts.
    /// </summary>
    protected void MenuButtonCanvasOn(bool on = true)
    {
        if (on)
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                menuButtons[i].alpha = 1;
                menuButtons[i].blocksRaycasts = true;
            }
        }
        else
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                menuButtons[i].alpha = 0;
                menuButtons[i].blocksRaycasts = false;
            }
        }
    }

    /// <summary>
    ///Custom menu buttons for quest
    /// </summary>
    /// <param name="show"></param>
    private void ShowCustomMenuButton(bool show)
    {
        customIAPButton.gameObject.SetActive(show);
        sellButton.gameObject.SetActive(show);
        questButton.gameObject.SetActive(show);
    }

    /// <summary>
    /// Custom NPC buy prompt
    /// </summary>
    public void ShowCustom()
    {
        contentScrollRect.ScrollToTop();
        GameController.instance.sound.PlaySfx(Sfx.click);
        // Turns HUD sell mode off before returning to the default buy view.
        GameController.instance.hud.SellMode(false);
        ShowSellPanel(false);
        ShowQuestPanel(false);
        ShowDefaultBuyPanel(true);
    }

    public void ShowSell()
    {
        GameController.instance.sound.PlaySfx(Sfx.click);
        // Turns HUD sell mode on while the sell view is shown.
        GameController.instance.hud.SellMode(true);
        ShowDefaultBuyPanel(false);
        ShowQuestPanel(false);
        ShowSellPanel(true);
    }

    public void ShowGameQuest()
    {
        // Opens the panel directly on the main game quest with the main menu buttons hidden;
        // unlike ShowNPC, it does not show the NPC buttons.
        currentQuestAsset = GameController.instance.quest.mainGameQuest;
        GameController.instance.sound.PlaySfx(Sfx.click);
        GameController.instance.hud.SellMode(false);
        ShowPanel();
        MenuButtonCanvasOn(false);
        ShowDefaultBuyPanel(false);
        ShowSellPanel(false);
        ShowQuestPanel(true);
        quest.ShowQuest(currentQuestAsset);
    }

    /// <summary>
    /// Showm quest panel from main NPC
    /// </summary>
    public void ShowQuest()
    {
        GameController.instance.sound.PlaySfx(Sfx.click);
        GameController.instance.hud.SellMode(false);
        ShowDefaultBuyPanel(false);
        ShowSellPanel(false);
        ShowQuestPanel(true);
        quest.ShowQuest(currentQuestAsset);
    }

    private void ShowQuestPanel(bool show)
    {
        if (show)
        {
            questPanel.alpha = 1;
            questPanel.blocksRaycasts = true;
        }
        else
        {
            questPanel.alpha = 0;
            questPanel.blocksRaycasts = false;
        }
    }

    private void ShowDefaultBuyPanel(bool show)
    {
        if (show)
        {
            contentPanel.alpha = 1;
            descPanel.alpha = 1;
            contentPanel.blocksRaycasts = true;
            descPanel.blocksRaycasts = true;
            buyButton.gameObject.SetActive(true);
        }
        else
        {
            contentPanel.alpha = 0;
            descPanel.alpha = 0;
            contentPanel.blocksRaycasts = false;
            descPanel.blocksRaycasts = false;
            buyButton.gameObject.SetActive(false);
        }
    }

    private void ShowSellPanel(bool show)
    {
        if (show)
        {
            sellPanel.alpha = 1;
            sellPanel.blocksRaycasts = true;
        }
        else
        {
            sellPanel.alpha = 0;
            sellPanel.blocksRaycasts = false;
        }
    }

    protected override void HidePanel()
    {
        base.HidePanel();

        // Resets everything so the next showing starts on the buy view, with the main menu
        // buttons, no NPC buttons, an empty title and selling off.
        ClearInfo();
        CanvasOn(false);
        ShowCustomMenuButton(false);
        ShowDefaultBuyPanel(true);
        MenuButtonCanvasOn(true);
        ShowSellPanel(false);
        ShowQuestPanel(false);
        iapTitle.text = string.Empty;
        Selling = false;
    }

    protected override void ShowPanel()
    {
        base.ShowPanel();
        CanvasOn(true);
        // Each showing reads the current currency into the wallet display.
        UpdateWallet();
    }

    public void ShowNPC(IAPAsset[] items, Sprite npcIcon, string title, QuestAsset quest)
    {
        customNpcIcon.sprite = npcIcon;
        contentScrollRect.ScrollToTop();
        iapTitle.text = title;
        currentQuestAsset = quest;

        // Swaps the main menu buttons for the NPC's buy, sell and quest buttons before the items
        // are listed.
        MenuButtonCanvasOn(false);
        ShowCustomMenuButton(true);
        ShowIAP(items);
    }

    public void ShowIAP(IAPAsset[] items)
    {
        contentScrollRect.ScrollToTop();

        int itemCount = items.Length;

        // Existing views are reused by index, and new ones are created only past the end of the
        // pool. Extra views are hidden, not destroyed. For example, 8 pooled views and 5 items
        // reinitialise views 0–4 and hide views 5–7.
        for (int i = 0; i < itemCount; i++)
        {
            if (i < iapSlots.Count)
            {
                iapSlots[i].Init(items[i]);
            }
            else
            {
                CreateIAPSlot(items[i]);
            }
        }

        ClearSlots(itemCount);
        ShowDefaultBuyPanel(true);
        ShowPanel();
    }

    /// <summary>
    /// Refresh the wallet based on the current currency. In coins (copper, silver, gold)
    /// </summary>
    private void UpdateWallet()
    {
        // Currency is counted in copper: 100 copper make a silver and 10000 make a gold. For
        // example, 12345 gives 1 gold, 23 silver and 45 copper. Any part equal to 0 hides its
        // container, so 0 hides all three.
        int c = GameController.instance.inventory.GetCurrency;

        int copper = 0;
        int silver = 0;
        int gold = 0;
        gold = c / 10000;
        c -= gold * 10000;
        silver = c / 100;
        copper = c % 100;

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

    private void ClearSlots(int start)
    {
        for (int i = start; i < iapSlots.Count; i++)
        {
            iapSlots[i].Disable();
        }
    }

    private void CreateIAPSlot(IAPAsset asset)
    {
        GameObject go = Instantiate(slotPrefab);
        // Passing false keeps the prefab's local layout under the list instead of its world
        // position.
        go.transform.SetParent(list, false);
        UI_IAPItem slot = go.GetComponent<UI_IAPItem>();
        slot.Init(asset);
        iapSlots.Add(slot);

        // Both handlers run on select, this panel's first. The second is bound to iapController,
        // which Start assigns, so slots must be created after Start.
        slot.onSelectSlot += CSlot_onSelectSlot;
        slot.onSelectSlot += iapController.OnShopItemSelected;
    }

    private void CSlot_onSelectSlot(IAPAsset asset)
    {
        // A null asset clears the info and disables Buy; otherwise Buy becomes clickable.
        if (asset != null)
        {
            selectedTitle.text = Helpers.ItemTitleString(asset.item);
            UpdateStatsText(asset.item);
            buyButton.interactable = true;
        }
        else
        {
            ClearInfo();
        }

        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    private void UpdateStatsText(ObjectAsset item)
    {
        // Types are tested in this order and the first match wins. If an asset type derives from
        // one tested later, the earlier branch is used, and anything unmatched shows its Desc.
        if (item is StatsFoodAsset)
        {
            selectedDesc.text = Helpers.StatsFoodString((StatsFoodAsset)item);
        }
        else if (item is FoodAsset)
        {
            selectedDesc.text = Helpers.FoodString((FoodAsset)item);
        }
        else if (item is EquipmentAsset)
        {
            selectedDesc.text = Helpers.EquipmentString((EquipmentAsset)item, 0, ItemProperty.None);
        }
        else if (item is FishingRodAsset)
        {
            // durability, desc, differences
            selectedDesc.text = Helpers.Durability(item.HP);
            selectedDesc.text += "\n";
            selectedDesc.text += Helpers.FishingRodString((FishingRodAsset)item);
        }
        else if (item is ToolAsset)
        {
            selectedDesc.text = Helpers.ToolString((ToolAsset)item);
        }
        else if (item is WeaponAsset)
        {
            selectedDesc.text = Helpers.WeaponString((WeaponAsset)item, 0, ItemProperty.None, ((WeaponAsset)item).defaultEnchant);
        }
        else if (item is MedKitAsset)
        {
            selectedDesc.text = Helpers.MedKitString(((MedKitAsset)item).HealValue, ((MedKitAsset)item).Duration, ((MedKitAsset)item).EatingCoolDown);
        }
        else if (item is SprinklerAsset)
        {
            selectedDesc.text = Helpers.SprinklerString((int)((SprinklerAsset)item).xSize, (int)((SprinklerAsset)item).ySize, (bool)((SprinklerAsset)item).diagonal, (int)((SprinklerAsset)item).interval);
        }
        else if (item is MountAsset)
        {
            selectedDesc.text = Helpers.MountText((MountAsset)item);
        }
        else if (item is PlantAsset)
        {
            selectedDesc.text = Helpers.PlantText((PlantAsset)item);
        }
        else
        {
            selectedDesc.text = item.Desc;
        }
    }

    private void ClearInfo()
    {
        selectedTitle.text = string.Empty;
        selectedDesc.text = string.Empty;
        // Buy stays disabled until an item is selected.
        buyButton.interactable = false;
        completeButton.interactable = false;
    }

    /// <summary>
    /// Show plants and seeds
    /// </summary>
    public void ShowFarming()
    {
        ShowIAP(iapController.FarmingList);
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    public void ShowWall()
    {
        ShowIAP(iapController.CraftingList);
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    public void ShowEquip()
    {
        ShowIAP(iapController.EquipList);
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    public void ShowDecoration()
    {
    }

    public void Buy()
    {
        if (onBuy != null)
        {
            // The wallet is refreshed only when a handler is subscribed, after that handler runs;
            // the click sound plays either way.
            onBuy();
            UpdateWallet();
        }
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    public UI_Quest UI_Quest
    {
        get
        {
            return quest;
        }
    }

    public void OnInventorySlotUpSlot(int up)
    {
        if (Selling)
        {
            if (onSell != null)
            {
                // false marks the index as an inventory slot; OnHotKeyUpSlot passes true for a
                // hotkey slot.
                onSell(up, false);
                UpdateWallet();
            }
        }
        Selling = false;
    }

    public void OnHotKeyUpSlot(int up)
    {
        if (Selling)
        {
            if (onSell != null)
            {
                onSell(up, true);
                UpdateWallet();
            }
        }
        Selling = false;
    }

    private void SellSlot_onExitSlot()
    {
        Selling = false;
    }

    private void SellSlot_onEnterSlot()
    {
        Selling = true;
    }
}
