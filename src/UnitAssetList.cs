/// <summary>
/// Declares an AssetList of UnitAsset entries and adds no members of its own.
/// </summary>
public class UnitAssetList : AssetList<UnitAsset>
{
}
