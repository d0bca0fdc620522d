public class HelmetAsset : EquipmentAsset
{
}
