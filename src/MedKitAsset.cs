/// <summary>
/// Heals HealValue over Duration seconds; another may be used only after EatingCoolDown seconds.
/// </summary>
public class MedKitAsset : ItemAsset
{
	public int HealValue;
	public int Duration;
	public float EatingCoolDown;
}
