/// <summary>
/// An item that, once placed, opens as a chest.
/// </summary>
public class StorageAsset : ItemAsset
{
	/// <summary>
	/// Slot count of a never-opened chest.
	/// </summary>
	public int slots = 18;
}
