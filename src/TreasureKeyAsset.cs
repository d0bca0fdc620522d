/// <summary>
/// A key opens the locked chests it lists.
/// </summary>
public class TreasureKeyAsset : ItemAsset
{
	public ObjectAsset[] opens;

	public bool CanOpen(ObjectAsset chest)
	{
		return System.Array.IndexOf(opens, chest) >= 0;
	}
}
