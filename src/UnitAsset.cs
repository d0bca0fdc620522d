using UnityEngine;

/// <summary>
/// A living unit: how far it sees and reaches, how fast it moves, what it attacks (attackLayers),
/// how much of a floor's spawn budget it takes, what it summons and what it drops.
/// </summary>
public class UnitAsset : ObjectAsset
{
	public float sightRange = 4f;
	public float AttackRange = 0.8f;
	public float MoveSpeed = 1.5f;
	public float AttackCoolDown = 1f;
	public int Defense;
	public int DespawnTimer = 60;
	public bool Unique;
	public float SpawnSpace = 1f;
	public LayerMask attackLayers;
	public int SummonInterval;
	public float SummonChance;
	public ObjectAsset summonUnit;
	public int SummonCount;
	public int summonEffect;
	public Sfx summonSound;
	public AmmoAsset ammoAsset;
	public ItemDrop[] drops;
}
