using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// A flying arrow or missile: launched from a shooter along a direction at the ammo's speed, it
/// hits the first unit or player that is not its shooter's side for the ammo's damage plus the
/// shooter's extra, and ends on hitting or after its life time.
/// </summary>
public class Ammo : Objects
{
	protected GameObject shooter;
	protected bool enemy;
	protected float extraDamage;
	Rigidbody2D body;

	protected AmmoAsset Asset
	{
		get { return (AmmoAsset)asset; }
	}

	protected override void Setup()
	{
		base.Setup();
		body = GetComponent<Rigidbody2D>();
	}

	/// <summary>
	/// Shots of a unit on the enemy layer are enemy shots, whatever enemy says.
	/// </summary>
	public void Launch(GameObject shooter, Vector2 position, Vector2 direction, int floor, int extraDmg = 0, bool enemy = false)
	{
		InitUnit(position, new ItemProperties(), false, floor);
		this.shooter = shooter;
		this.enemy = enemy || shooter != null && shooter.layer == Definitions.kEnemyLayer;
		extraDamage = extraDmg;
		myTransform.up = direction;
		body.velocity = direction.normalized * Asset.speed;
		Timing.RunCoroutine(_Life().CancelWith(gameObject), instanceIdString);
	}

	IEnumerator<float> _Life()
	{
		yield return Timing.WaitForSeconds(Asset.lifeTime);
		Dead(false);
	}

	protected virtual void OnTriggerEnter2D(Collider2D col)
	{
		if (!Alive || col.gameObject == shooter)
			return;
		int layer = col.gameObject.layer;
		if (layer == Definitions.kEnemyLayer && enemy || layer == Definitions.kPlayerLayer && !enemy && !GameController.instance.multiplayer.PVP && !GameController.instance.pvpArenaController.BattleMode)
			return;
		Objects hitObject = col.GetComponent<Objects>();
		if (layer == Definitions.kPlayerLayer || layer == Definitions.kEnemyLayer || layer == Definitions.kPetLayer && enemy)
		{
			if (hitObject != null && GameController.instance.multiplayer.IsMaster)
			{
				hitObject.TakeDamage(asset.Damage + (int)extraDamage, shooter == null ? null : shooter.GetComponent<Objects>(), false, false);
				if (Asset.statusEffect != StatusEffect.None)
					TryStatusEffect(hitObject);
			}
			DeadSound();
			Dead(false);
			return;
		}
		if (Asset.deathOnCollision && layer == Definitions.kAttackableObjectLayer && (hitObject == null || hitObject.asset == null || hitObject.asset.LightRadius <= 0))
		{
			DeadEffect();
			Dead(false);
		}
	}

	/// <summary>
	/// The ammo's status effect takes hold at the weapons' chance, with the effect's standard
	/// duration and strength.
	/// </summary>
	protected void TryStatusEffect(Objects hitObject)
	{
		if (hitObject == null || !hitObject.Alive || Random.Range(0f, 1f) > Definitions.kWeaponStatusEffectPerc)
			return;
		StatusEffect effect = Asset.statusEffect;
		if (effect == StatusEffect.Burning)
			hitObject.AddStatusEffect(effect, Definitions.BurningDuration, Definitions.BurningDamage);
		else if (effect == StatusEffect.Poison)
			hitObject.AddStatusEffect(effect, Definitions.PoisonDuration, Definitions.PoisonDamage);
		else if (effect == StatusEffect.Bleeding)
			hitObject.AddStatusEffect(effect, Definitions.BleedDuration, Definitions.BleedDamage);
		else if (effect == StatusEffect.IceSlow)
			hitObject.AddStatusEffect(effect, Definitions.IceDuration, Definitions.IceSlow);
	}

	public override void Dead(bool playerKilled = false)
	{
		body.velocity = Vector2.zero;
		base.Dead(playerKilled);
	}
}
