/// <summary>
/// Equipment adding nothing to the defense and enchantment fields it inherits.
/// </summary>
public class ArmorAsset : EquipmentAsset
{
}
