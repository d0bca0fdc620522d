/*
 * Drives the inventory grid by creating one slot view per inventory slot, tracking which slot the
 * pointer is over and turning drag releases into item moves. Each slot view raises enter, exit,
 * down, drag and up events. Enter and exit keep currentHoverSlot up to date, and dragging moves
 * one shared icon after the pointer. A release swaps or moves contents into the hovered slot and
 * then resets hover to -1, and releases from storage, discovery, equipment and hotkey slots use
 * the same hover value as their target.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Inventory : UI_Panel
{
    [SerializeField] private Transform lootAnimationContainer;
    public Transform inventoryList;
    public RectTransform inventoryOptionsRectTrans;
    public GameObject inventorySlotPrefab;
    public UI_LootItemAnimation lootAnimationPrefab;
    [SerializeField] private Image draggingIcon;
    [SerializeField] private Transform draggingIconTransform;
    private UI_InventorySlot[] inventorySlots;
    [SerializeField] private Image lootItem;
    private int currentHoverSlot = -1;
    [SerializeField] private bool animate = true;

    public event OnInventoryClose onInventoryClose;

    /// <summary>
    /// Runs before AddUISlot fills the array. The grid gets MAXCOL columns and the canvas starts
    /// hidden.
    /// </summary>
    protected override void Setup()
    {
        inventorySlots = new UI_InventorySlot[Definitions.MAXSLOTS];
        inventoryList.GetComponent<GridLayoutGroup>().constraintCount = Definitions.MAXCOL;
        draggingIcon.enabled = false;
        CanvasOn(false);
    }

    /// <summary>
    /// slotIndex must be below MAXSLOTS, and slots with an index below MAXHOTKEY are marked as
    /// hotkey slots.
    /// </summary>
    public UI_InventorySlot AddUISlot(InventorySlot invSlot, int slotIndex)
    {
        GameObject inventory = Instantiate(inventorySlotPrefab);
        inventory.transform.SetParent(inventoryList, false);
        inventorySlots[slotIndex] = inventory.GetComponent<UI_InventorySlot>();
        inventorySlots[slotIndex].Init(invSlot, slotIndex < Definitions.MAXHOTKEY, slotIndex);
        inventorySlots[slotIndex].onSelectSlot += DeselectAllBut;
        inventorySlots[slotIndex].onUpSlot += OnUpSlot;
        inventorySlots[slotIndex].onDownSlot += OnDownSlot;
        inventorySlots[slotIndex].onEnterSlot += OnEnterSlot;
        inventorySlots[slotIndex].onExitSlot += OnExitSlot;
        inventorySlots[slotIndex].onDragging += OnDragging;
        // OnUpSlot was added first, so on a release this panel's swap runs and resets
        // currentHoverSlot before the other panels' handlers are invoked.
        inventorySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_Crafting.OnInventorySlotUpSlot;
        inventorySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_Storage.OnInventorySlotUpSlot;
        inventorySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_Equipment.OnInventorySlotUpSlot;
        inventorySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_HotKeys.OnInventorySlotUpSlot;
        inventorySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_IAP.OnInventorySlotUpSlot;
        inventorySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_DeleteSlot.OnInventorySlotUpSlot;
        return inventorySlots[slotIndex];
    }

    protected override void ShowPanel()
    {
        base.ShowPanel();
        CanvasOn(true);
    }

    protected override void HidePanel()
    {
        base.HidePanel();
        // Listeners hear the close before the canvas is turned off.
        if (onInventoryClose != null)
        {
            onInventoryClose();
        }
        CanvasOn(false);
    }
    /// <summary>
    /// from is a world point, which the animation converts to screen space. With animate off,
    /// nothing happens.
    /// </summary>
    public void LootItem(Sprite sprite, Vector2 from, int toSlot)
    {
        if (animate)
        {
            // The pool is found by the prefab's poolId, the same id the animation uses to return
            // itself when it finishes.
            UI_LootItemAnimation animation = FastPoolManager.GetPool(lootAnimationPrefab.poolId, lootAnimationPrefab.gameObject, true).FastInstantiate().GetComponent<UI_LootItemAnimation>();
            animation.myTransform.SetParent(lootAnimationContainer, false);
            animation.LootItem(sprite, from, SlotPosition(toSlot));
        }
    }
    /// <summary>
    /// Reached through each slot's onSelectSlot, so selecting one slot clears the highlight on all
    /// the others. Every index must already hold a slot view.
    /// </summary>
    public void DeselectAllBut(int slot)
    {
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            if (i == slot)
                continue;
            inventorySlots[i].Deselect();
        }
    }
    Vector2 SlotPosition(int slot)
    {
        return inventorySlots[slot].Position();
    }
    public int CurrentHoverSlot { get { return currentHoverSlot; } }
    #region Event Handlers
    /// <summary>
    /// Only stores the sprite. The icon appears once OnDragging reports a drag.
    /// </summary>
    public void OnDownSlot(int down, Sprite sprite)
    {
        draggingIcon.sprite = sprite;
    }
    /// <summary>
    /// When a release reports index up and the pointer is over an inventory slot, the inventory
    /// moves that storage item into the hovered slot. Hover is cleared either way.
    /// </summary>
    public void OnStorageUpSlot(int up)
    {
        if (currentHoverSlot != -1)
        {
            GameController.instance.inventory.FromStorageToInventory(up, currentHoverSlot);
        }
        currentHoverSlot = -1;
    }
    public void OnDiscoveryUpSlot(int up)
    {
        if (currentHoverSlot != -1)
        {
            GameController.instance.inventory.FromDiscoveryToInventory(up, currentHoverSlot);
        }
        currentHoverSlot = -1;
    }
    public void OnEquipmentUpSlot(int up)
    {
        if (currentHoverSlot != -1)
        {
            GameController.instance.equipment.UnequipSlot(up, currentHoverSlot);
        }
        currentHoverSlot = -1;
    }
    public void OnHotKeyUpSlot(int up)
    {
        if (currentHoverSlot != -1)
        {
            // Refreshes the hotkey panel's selection after the move.
            GameController.instance.hotkey.MoveToInventory(up, currentHoverSlot);
            GameController.instance.hud.ui_HotKeys.ReselectCurrentHotkey();
        }
        currentHoverSlot = -1;
    }
    /// <summary>
    /// Releasing over the same slot, or over no slot, changes nothing. For example, up 3 with hover
    /// 5 swaps the contents of slots 3 and 5.
    /// </summary>
    public void OnUpSlot(int up)
    {
        if (currentHoverSlot != -1 && up != currentHoverSlot)
        {
            GameController.instance.inventory.SwitchInventorySlotContent(up, currentHoverSlot);
        }
        currentHoverSlot = -1;
    }
    public void OnEnterSlot(int enter)
    {
        currentHoverSlot = enter;
    }
    public void OnExitSlot(int exit)
    {
        currentHoverSlot = -1;
    }
    /// <summary>
    /// pos is the mouse position sent on each pass of the slot's drag coroutine. false hides the
    /// icon.
    /// </summary>
    public void OnDragging(Vector3 pos, bool dragging)
    {
        if (dragging)
        {
            draggingIcon.enabled = true;
            draggingIconTransform.position = pos;
        }
        else
        {
            draggingIcon.enabled = false;
        }
    }
    #endregion

    public delegate void OnInventoryClose();
}
