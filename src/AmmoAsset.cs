/// <summary>
/// Arrows and magic missiles: the prefab flies at speed for lifeTime seconds and hits for Damage
/// plus the shooter's extra.
/// </summary>
public class AmmoAsset : ItemAsset
{
	public StatusEffect statusEffect;
	public bool deathOnCollision = true;
	public float speed = 6f;
	public float lifeTime = 1.5f;
}
