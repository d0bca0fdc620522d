/// <summary>
/// The tile ids of the world's tileset that the code tells apart by kind; tiles after CaveWall
/// carry the objects the floor layouts place.
/// </summary>
public static class TilesetHelpers
{
	public const int Grass = 0;
	public const int Dirt = 1;
	public const int Tilled = 2;
	public const int Sand = 3;
	public const int Water = 4;
	public const int Swamp = 5;
	public const int Tree = 6;
	public const int Rock = 7;
	public const int TallGrass = 8;
	public const int WoodFloor = 9;
	public const int WoodWall = 10;
	public const int CaveFloor = 11;
	public const int CaveWall = 12;

	public static bool IsWater(int tile)
	{
		return tile == Water || tile == Swamp;
	}
}
