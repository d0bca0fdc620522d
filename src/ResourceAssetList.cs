/// <summary>
/// The list of resource assets; adds nothing to the generic AssetList.
/// </summary>
public class ResourceAssetList : AssetList<ResourceAsset>
{
}
