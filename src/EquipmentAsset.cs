/// <summary>
/// Worn items: defense against melee and magic, and how far a scroll may enchant them.
/// </summary>
public class EquipmentAsset : ItemAsset
{
	public int Defense;
	public int MagicDefense;
	public int MaxEnchant = 5;
	public bool Enchantable = true;
}
