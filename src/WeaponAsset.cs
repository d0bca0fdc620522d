using UnityEngine;

/// <summary>
/// Melee weapons hit within Range of the collider offset; bows fire equipped arrows and staffs
/// their own magic ammo, both with Power added to the ammo's damage.
/// </summary>
public class WeaponAsset : ItemAsset
{
	public Vector3 colliderOffset;
	public float Range = 0.15f;
	public int MaxEnchant = 5;
	public bool Enchantable = true;
	public ItemProperty defaultEnchant;
	public bool KnockBack;
	public bool UseArrow;
	public bool UseMagicAmmo;
	public AmmoAsset staffAmmo;
	public int Power;

	/// <summary>
	/// Each enchant level adds one point; a PVP enchant then adds half again against players.
	/// </summary>
	public int AttackDamage(int enchant = 0, bool pvpEnchanted = false)
	{
		int damage = Damage + enchant;
		return pvpEnchanted ? damage + damage / 2 : damage;
	}
}
