/// <summary>
/// An id-searchable list of ammo assets; Item returns null for unknown ids.
/// </summary>
public class AmmoAssetList : AssetList<AmmoAsset>
{
}
