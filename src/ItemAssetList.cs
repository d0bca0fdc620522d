/// <summary>
/// Lists item assets; DiscoveryItems returns the inherited items array itself.
/// </summary>
public class ItemAssetList : AssetList<ItemAsset>
{
	public ItemAsset[] DiscoveryItems
	{
		get { return items; }
	}
}
