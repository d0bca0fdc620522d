/// <summary>
/// A slot of the crafting grid; it tells the crafting panel whenever its contents change, so the
/// recipes are filtered again.
/// </summary>
public class UI_DiscoverSlot : UI_InventorySlot
{
	public delegate void OnSlotUpdated();
	public event OnSlotUpdated onSlotUpdated;

	public override void Init(InventorySlot slot, bool hotkey, int index)
	{
		base.Init(slot, hotkey, index);
		name = "DiscoverSlot_" + index;
		slot.onChange += Slot_onUpdated;
	}

	void Slot_onUpdated(UnityEngine.Sprite sprite, ItemProperties properties)
	{
		if (onSlotUpdated != null)
			onSlotUpdated();
	}
}
