using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// The AI base of every unit: each frame it checks its target, attacks it in range or seeks it
/// (searching its attack layers within sight range when it has none) and otherwise wanders. It is
/// knocked back by strong hits, despawns after DespawnTimer seconds without a target, drops its
/// loot when killed and uses its skill (a UnitSkills component) while chasing.
/// </summary>
public class Unit : UnitBody
{
	public Objects target;
	[SerializeField]
	protected Animator anim;

	protected RaycastHit2D[] targets = new RaycastHit2D[10];
	protected float targetDistance = float.MaxValue;
	protected bool syncMoving;
	protected bool knockedback;
	protected bool coolingDown;
	protected Rigidbody2D myRigid;
	protected Vector2 velocity;

	UnitSkills skill;
	float nextSearch;
	float nextSkill;
	float wanderUntil;
	Vector2 wanderDirection;

	protected UnitAsset Asset
	{
		get { return (UnitAsset)asset; }
	}

	public Rigidbody2D RigidBody
	{
		get { return myRigid; }
	}

	public override string Title
	{
		get { return asset.Title; }
	}

	protected float MoveSpeed
	{
		get { return Asset.MoveSpeed * slowFactor; }
	}

	protected override void Setup()
	{
		base.Setup();
		myRigid = GetComponent<Rigidbody2D>();
		skill = GetComponent<UnitSkills>();
	}

	public override void InitUnit(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
	{
		base.InitUnit(pos, prop, delay, currentFloor);
		target = null;
		targetDistance = float.MaxValue;
		knockedback = false;
		coolingDown = false;
		velocity = Vector2.zero;
		myRigid.velocity = Vector2.zero;
		myRigid.isKinematic = false;
		wanderUntil = 0f;
		Timing.RunCoroutine(_DespawnTimer().CancelWith(gameObject), instanceIdString);
	}

	/// <summary>
	/// Units that are not saved give null; NPCs and hatched units save themselves.
	/// </summary>
	public override WorldObjectSaveData Save()
	{
		return null;
	}

	/// <summary>
	/// The attack animation's strike: an attack trigger set this frame strikes.
	/// </summary>
	void Update()
	{
		RunLoop();
		if (!dead && anim.GetBool(Definitions.anim_Attack))
		{
			anim.ResetTrigger(Definitions.anim_Attack);
			RunAttackCoroutine();
		}
	}

	protected virtual void RunLoop()
	{
		if (dead || !GameController.instance.IsPlaying(true))
			return;
		if (knockedback)
			return;
		if (target != null)
			CheckTargetIsValid();
		if (target != null && targetDistance < Asset.AttackRange)
		{
			if (anim.GetBool(Definitions.anim_Moving))
			{
				syncMoving = false;
				anim.SetBool(Definitions.anim_Moving, false);
			}
			DoAttack();
		}
		else
		{
			if (targetDistance > Asset.sightRange)
				target = null;
			if (!anim.GetBool(Definitions.anim_Moving))
			{
				syncMoving = true;
				anim.SetBool(Definitions.anim_Moving, true);
			}
			SeekOrGoToTarget();
		}
		Ability();
	}

	/// <summary>
	/// Extra per-frame behaviour of a kind of unit (summoning).
	/// </summary>
	protected virtual void Ability()
	{
	}

	/// <summary>
	/// A target is lost when it died, left the floor or went out of sight.
	/// </summary>
	protected virtual void CheckTargetIsValid()
	{
		if (!target.Alive || target.CurrentFloor != myFloor)
		{
			target = null;
			targetDistance = float.MaxValue;
			return;
		}
		targetDistance = Vector2.Distance(target.MyPosition, MyPosition);
	}

	/// <summary>
	/// The closest living object of the attack layers within sight range, on this floor.
	/// </summary>
	protected virtual bool FindTarget()
	{
		int count = Physics2D.CircleCastNonAlloc(MyPosition, Asset.sightRange, Vector2.down, targets, 1f, Asset.attackLayers);
		Objects closest = null;
		float closestDistance = float.MaxValue;
		for (int i = 0; i < count; i++)
		{
			Objects candidate = targets[i].collider.GetComponent<Objects>();
			if (candidate == null || candidate == this || !candidate.Alive || candidate.CurrentFloor != myFloor)
				continue;
			float distance = Vector2.Distance(MyPosition, candidate.MyPosition);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closest = candidate;
			}
		}
		if (closest == null)
			return false;
		target = closest;
		targetDistance = closestDistance;
		return true;
	}

	protected void SeekOrGoToTarget()
	{
		if (target != null && !target.Alive)
			target = null;
		if (target == null && Time.time >= nextSearch)
		{
			nextSearch = Time.time + 0.5f;
			FindTarget();
		}
		if (target == null)
		{
			Wander();
			return;
		}
		if (skill != null && Time.time >= nextSkill)
		{
			nextSkill = Time.time + 0.5f;
			if (skill.CanUse())
			{
				skill.SpecialAttack();
				return;
			}
		}
		velocity = (target.MyPosition - MyPosition).normalized * MoveSpeed;
		myRigid.velocity = velocity;
		UpdateTargetFaceDirection();
		UpdateZ();
	}

	/// <summary>
	/// Now and then picks a direction (or a rest) and walks it while the tile ahead is walkable.
	/// </summary>
	protected virtual void Wander()
	{
		if (Time.time >= wanderUntil)
		{
			wanderUntil = Time.time + Random.Range(1.5f, 4f);
			float angle = Random.Range(0f, Mathf.PI * 2f);
			wanderDirection = Random.Range(0, 3) == 0 ? Vector2.zero : new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		}
		Vector2 ahead = MyPosition + wanderDirection * 0.6f + Definitions.kHalfVector;
		if (wanderDirection == Vector2.zero || !GameController.instance.map.CheckFloorObjectWalkable(ahead))
		{
			wanderDirection = Vector2.zero;
			velocity = Vector2.zero;
		}
		else
		{
			velocity = wanderDirection * MoveSpeed * 0.5f;
		}
		myRigid.velocity = velocity;
		UpdateZ();
	}

	/// <summary>
	/// A step of half a tile from here toward to.
	/// </summary>
	protected Vector2 WalkWander(Vector2 to)
	{
		return (to - MyPosition).normalized * 0.5f;
	}

	protected void UpdateTargetFaceDirection()
	{
		if (target == null)
			return;
		bool left = target.MyPosition.x < MyPosition.x;
		anim.SetFloat(Definitions.anim_Direction, left ? 0 : 1);
		if (sprite != null)
			sprite.flipX = left;
	}

	/// <summary>
	/// A melee attack: stops, strikes after a short wind-up and cools down for AttackCoolDown.
	/// </summary>
	protected virtual void DoAttack()
	{
		if (coolingDown)
			return;
		if (!target.Alive)
		{
			target = null;
			return;
		}
		coolingDown = true;
		velocity = Vector2.zero;
		myRigid.velocity = Vector2.zero;
		UpdateTargetFaceDirection();
		anim.SetTrigger(Definitions.anim_Attack);
		Timing.RunCoroutine(_CoolDown().CancelWith(gameObject));
	}

	public void RunAttackCoroutine()
	{
		Timing.RunCoroutine(_DoAttack().CancelWith(gameObject));
	}

	protected virtual IEnumerator<float> _DoAttack()
	{
		yield return Timing.WaitForSeconds(0.2f);
		if (!dead && target != null && target.Alive && Vector2.Distance(target.MyPosition, MyPosition) <= Asset.AttackRange + 0.3f)
		{
			AttackSound();
			target.TakeDamage(asset.Damage, this, false, false);
		}
	}

	protected IEnumerator<float> _CoolDown()
	{
		yield return Timing.WaitForSeconds(Asset.AttackCoolDown);
		coolingDown = false;
		myRigid.isKinematic = false;
	}

	protected void AttackSound()
	{
		if (GameController.instance.player != null && Vector2.Distance(MyPosition, GameController.instance.player.MyPosition) < 10f)
			GameController.instance.sound.PlaySfx(asset.useSound == Sfx.None ? Sfx.swordSwing : asset.useSound);
	}

	protected virtual IEnumerator<float> _DespawnTimer()
	{
		if (Asset.DespawnTimer > 0)
		{
			yield return Timing.WaitForSeconds(Asset.DespawnTimer);
			if (target == null || myFloor != target.CurrentFloor)
			{
				Dead(false);
				yield break;
			}
			Timing.RunCoroutine(_DespawnTimer().CancelWith(gameObject), instanceIdString);
		}
		else
		{
			yield return 0f;
		}
	}

	/// <summary>
	/// Defense takes off melee damage (at least 1 is dealt); magic ignores it. An attacker of the
	/// attack layers becomes the target.
	/// </summary>
	public override void TakeDamage(int damage, Objects attacker, bool knockback = false, bool magic = false)
	{
		if (!Alive)
			return;
		int dmg = magic ? damage : Mathf.Max(1, damage - Asset.Defense);
		currentHP -= dmg;
		ShowDamageText(dmg, false);
		DamagedEffect();
		DamagedSound();
		if (attacker != null && attacker != this && attacker.Alive && ((1 << attacker.gameObject.layer) & Asset.attackLayers) != 0)
			target = attacker;
		if (currentHP <= 0)
		{
			DropLoot();
			Dead(attacker is PlayerController);
			return;
		}
		if (knockback && attacker != null)
			Knockback((MyPosition - attacker.MyPosition).normalized);
	}

	void Knockback(Vector2 direction)
	{
		Knockbacked(true);
		myRigid.isKinematic = false;
		myRigid.velocity = direction * 4f;
		Timing.RunCoroutine(_EndKnockback().CancelWith(gameObject));
	}

	IEnumerator<float> _EndKnockback()
	{
		yield return Timing.WaitForSeconds(0.2f);
		myRigid.velocity = Vector2.zero;
		Knockbacked(false);
	}

	public void Knockbacked(bool on)
	{
		knockedback = on;
	}

	void DropLoot()
	{
		if (Asset.drops == null)
			return;
		for (int i = 0; i < Asset.drops.Length; i++)
		{
			ItemDrop drop = Asset.drops[i];
			if (drop.always || Random.Range(0f, 1f) <= drop.chance)
				GameController.instance.map.LootSpawn(MyPosition, drop.item, true, myFloor, Random.Range(drop.MinQty, drop.MaxQty + 1));
		}
	}

	/// <summary>
	/// Ends a unit already marked dead.
	/// </summary>
	protected void CheckDead()
	{
		if (dead || currentHP <= 0)
			Dead(false);
	}

	public override void Dead(bool playerKilled = false)
	{
		if (myRigid != null)
			myRigid.velocity = Vector2.zero;
		base.Dead(playerKilled);
	}
}
