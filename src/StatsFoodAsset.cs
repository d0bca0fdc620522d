/// <summary>
/// Food that also raises max HP for good, or move speed for Duration seconds.
/// </summary>
public class StatsFoodAsset : FoodAsset
{
	public int PermanentHP;
	public int MoveSpeed;
	public int Duration;
}
