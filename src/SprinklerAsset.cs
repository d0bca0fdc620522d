/// <summary>
/// Waters xSize by ySize tiles around itself (diagonals too when set) every interval hours.
/// </summary>
public class SprinklerAsset : ItemAsset
{
	public int xSize = 1;
	public int ySize = 1;
	public bool diagonal;
	public int interval = 48;
}
