/// <summary>
/// Hotkey slot view: Init always sets hotKey, names it by index and follows the slot's events.
/// </summary>
public class UI_HotKeySlot : UI_InventorySlot
{
    public override void Init(InventorySlot slot, bool hotkey, int index)
    {
        hotKey = true;
        slotIndex = index;

        name = "HotKeySlot_" + slotIndex;
        slot.onChange += Slot_onChange;
        slot.onDecreaseLife += Slot_onDecreaseLife;
    }
}
