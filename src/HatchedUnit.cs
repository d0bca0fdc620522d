using UnityEngine;

/// <summary>
/// A unit hatched from an incubator: it stays, wanders, and when hungry walks to a feeder with
/// food in sight, eats one unit and lays its drops. Its state is kept by UnitController under the
/// instance id.
/// </summary>
public class HatchedUnit : Unit
{
	/// <summary>
	/// Game hours between meals.
	/// </summary>
	const float HoursBetweenMeals = 12f;

	float hoursSinceMeal;

	public HatchedUnitSaveData HatchedUnitData
	{
		get
		{
			HatchedUnitSaveData data = new HatchedUnitSaveData();
			data.assetId = asset.id;
			data.x = myTransform.position.x;
			data.y = myTransform.position.y;
			data.floor = myFloor;
			data.currentHP = currentHP;
			return data;
		}
	}

	public override void InitUnit(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
	{
		base.InitUnit(pos, prop, delay, currentFloor);
		hoursSinceMeal = HoursBetweenMeals;
	}

	public override WorldObjectSaveData Save()
	{
		UpdateBasicSaveData();
		UnitController.Instance.AddUnit(this);
		return saveData;
	}

	public override void Load(int id)
	{
		base.Load(id);
		HatchedUnitSaveData data = UnitController.Instance.LoadUnit(id);
		if (data != null)
			SetHP(data.currentHP);
	}

	protected override void RunLoop()
	{
		if (!dead && GameController.instance.IsPlaying(true))
			hoursSinceMeal += Time.deltaTime / TimeController.Instance.HourInSeconds;
		base.RunLoop();
	}

	protected override bool FindTarget()
	{
		if (hoursSinceMeal < HoursBetweenMeals)
			return false;
		int count = Physics2D.CircleCastNonAlloc(MyPosition, Asset.sightRange, Vector2.down, targets, 1f, Asset.attackLayers);
		for (int i = 0; i < count; i++)
		{
			FeederObject feeder = targets[i].collider.GetComponent<FeederObject>();
			if (feeder != null && feeder.HasFood && feeder.CurrentFloor == myFloor)
			{
				target = feeder;
				return true;
			}
		}
		return false;
	}

	protected override void DoAttack()
	{
		FeederObject feeder = target as FeederObject;
		target = null;
		targetDistance = float.MaxValue;
		myRigid.velocity = Vector2.zero;
		if (feeder != null && feeder.Feed())
		{
			hoursSinceMeal = 0f;
			Lay();
		}
	}

	void Lay()
	{
		if (Asset.drops == null)
			return;
		for (int i = 0; i < Asset.drops.Length; i++)
		{
			if (Asset.drops[i].always || Random.Range(0f, 1f) <= Asset.drops[i].chance)
				GameController.instance.map.LootSpawn(MyPosition, Asset.drops[i].item, true, myFloor, Asset.drops[i].MinQty);
		}
	}

	public override bool Interact(ObjectAsset obj)
	{
		return true;
	}

	public override void TakeDamage(int damage, Objects attacker, bool knockback = false, bool magic = false)
	{
		base.TakeDamage(damage, attacker, knockback, magic);
		if (!Alive)
			UnitController.Instance.RemoveUnit(instanceId);
	}
}
