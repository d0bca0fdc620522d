/// <summary>
/// Extends ItemAsset with one integer field, fillType, and adds no behaviour.
/// </summary>
public class WallTileAsset : ItemAsset
{
	public int fillType;
}
