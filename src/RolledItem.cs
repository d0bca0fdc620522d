/// <summary>
/// The result of one drop roll; item is null when nothing was rolled.
/// </summary>
public struct RolledItem
{
	public ObjectAsset item;
	public int qty;
}
