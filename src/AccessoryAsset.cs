/// <summary>
/// Rings and shields; a shield fits only the first accessory slot.
/// </summary>
public class AccessoryAsset : EquipmentAsset
{
	public ItemProperty itemProperty;
	public bool shield;
}
