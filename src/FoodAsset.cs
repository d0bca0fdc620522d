/// <summary>
/// Eating fills Hunger points and heals HealValue.
/// </summary>
public class FoodAsset : ItemAsset
{
	public int Hunger;
	public int HealValue;
}
