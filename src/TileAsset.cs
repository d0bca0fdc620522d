/// <summary>
/// Fills the tile in front with fillType; toRevert, when set, is handed back instead of using up
/// the stack (a bucket of water leaves the empty bucket).
/// </summary>
public class TileAsset : ItemAsset
{
	public int fillType;
	public ObjectAsset toRevert;
}
