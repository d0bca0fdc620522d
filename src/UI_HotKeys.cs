/*
 * Hotkey bar. It creates one slot view per hotkey index and wires its pointer events to this bar
 * and to the inventory, crafting, storage, shop and delete panels. Entering and leaving slots
 * records the hovered index. A drop from the inventory, discovery list, storage or another hotkey
 * then asks the hotkey controller to move the item onto the hovered hotkey. The current hotkey is
 * reselected after inventory and hotkey moves, and whenever the controller clears a hotkey item.
 */
using UnityEngine;

public class UI_HotKeys : UI_Panel
{
    public GameObject container;
    public Transform hotKeysList;
    public GameObject hotKeyPrefab;

    private UI_HotKeySlot[] hotKeySlots;

    /// <summary>
    /// Index of the hotkey under the pointer, or -1 for none; every drop handler resets it to -1
    /// whether or not a move happened.
    /// </summary>
    private int CurrentHoverSlot = -1;
    private int currentSelectedHotKey;

    private void Start()
    {
        GameController.instance.hotkey.onHotKeyItemClear += ReselectCurrentHotkey;
    }

    protected override void Setup()
    {
        // DeselectAllBut loops over every entry and ReselectCurrentHotkey indexes into this array,
        // so both need the entries filled by AddUISlot.
        hotKeySlots = new UI_HotKeySlot[Definitions.MAXHOTKEY];
    }

    public UI_HotKeySlot AddUISlot(InventorySlot invSlot, int slotIndex)
    {
        GameObject go = Instantiate(hotKeyPrefab);
        go.transform.SetParent(hotKeysList, false);
        hotKeySlots[slotIndex] = go.GetComponent<UI_HotKeySlot>();
        hotKeySlots[slotIndex].Init(invSlot, true, slotIndex);

        hotKeySlots[slotIndex].onSelectSlot += DeselectAllBut;

        hotKeySlots[slotIndex].onEnterSlot += OnEnterSlot;
        hotKeySlots[slotIndex].onExitSlot += OnExitSlot;
        hotKeySlots[slotIndex].onUpSlot += OnUpSlot;
        // Multicast handlers run in subscription order, so on release this bar's OnUpSlot runs
        // first, then the inventory, crafting, storage, shop and delete panels.
        hotKeySlots[slotIndex].onDownSlot += GameController.instance.hud.ui_Inventory.OnDownSlot;
        hotKeySlots[slotIndex].onDragging += GameController.instance.hud.ui_Inventory.OnDragging;
        hotKeySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_Inventory.OnHotKeyUpSlot;
        hotKeySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_Crafting.OnHotKeyUpSlot;
        hotKeySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_Storage.OnHotKeyUpSlot;
        hotKeySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_IAP.OnHotKeyUpSlot;
        hotKeySlots[slotIndex].onUpSlot += GameController.instance.hud.ui_DeleteSlot.OnHotKeyUpSlot;
        return hotKeySlots[slotIndex];
    }

    public void DeselectAllBut(int slot)
    {
        // Remembered so ReselectCurrentHotkey can restore it; it is 0 until a slot is selected.
        currentSelectedHotKey = slot;
        for (int i = 0; i < hotKeySlots.Length; i++)
        {
            if (i == slot)
            {
                continue;
            }
            hotKeySlots[i].Deselect();
        }
    }

    public void ReselectCurrentHotkey()
    {
        hotKeySlots[currentSelectedHotKey].Select();
    }

    public void OnInventorySlotUpSlot(int up)
    {
        if (CurrentHoverSlot != -1)
        {
            GameController.instance.hotkey.MoveInventoryToHotKey(up, CurrentHoverSlot);
            ReselectCurrentHotkey();
        }
        CurrentHoverSlot = -1;
    }

    public void OnDiscoveryUpSlot(int up)
    {
        if (CurrentHoverSlot != -1)
        {
            GameController.instance.hotkey.FromDiscoveryToHotKey(up, CurrentHoverSlot);
        }
        CurrentHoverSlot = -1;
    }

    public void OnStorageUpSlot(int up)
    {
        if (CurrentHoverSlot != -1)
        {
            GameController.instance.hotkey.FromStorageToHotKey(up, CurrentHoverSlot);
        }
        CurrentHoverSlot = -1;
    }

    public void OnUpSlot(int up)
    {
        if (CurrentHoverSlot != -1)
        {
            // Dropping a hotkey onto itself moves nothing and does not reselect.
            if (up != CurrentHoverSlot)
            {
                GameController.instance.hotkey.MoveFromHotKeyToHotKey(up, CurrentHoverSlot);
                ReselectCurrentHotkey();
            }
        }
        CurrentHoverSlot = -1;
    }

    public void OnEnterSlot(int enter)
    {
        CurrentHoverSlot = enter;
    }

    public void OnExitSlot(int exit)
    {
        CurrentHoverSlot = -1;
    }
}
