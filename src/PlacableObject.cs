using UnityEngine;
using MovementEffects;
using DG.Tweening;

/// <summary>
/// An object the player placed on a tile: used with empty hands or a plain item, broken with
/// tools and weapons (giving the item back). Storage chests open their slots; sprinklers water the
/// tiles around them every interval game hours.
/// </summary>
public class PlacableObject : Objects
{
	float sprinklerHours;

	/// <summary>
	/// The asset as one of its subclasses.
	/// </summary>
	public T Asset<T>() where T : ObjectAsset
	{
		return (T)asset;
	}

	public override void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
	{
		base.InitPlaced(pos, prop, delay, currentFloor, mine);
		sprinklerHours = 0f;
		if (asset is SprinklerAsset)
			Sprinkle();
	}

	public override bool Interact(ObjectAsset obj)
	{
		if (obj == null || !obj.Tool && !obj.Weapon)
		{
			Use();
			return true;
		}
		TakeDamage(obj.Damage, 0);
		return true;
	}

	protected virtual void Use()
	{
		if (asset is StorageAsset)
			GameController.instance.storage.OpenStorage(instanceId, (StorageAsset)asset);
	}

	/// <summary>
	/// A hit of damage from the player with that view id (0 offline); at no life left the object
	/// drops and is deleted.
	/// </summary>
	protected void TakeDamage(int damage, int playerId)
	{
		if (!Alive || !mine)
			return;
		currentHP -= Mathf.Max(1, damage);
		spriteTransform.DOShakePosition(Definitions.kShakeSpeed, Definitions.kShakePower);
		DamagedEffect();
		DamagedSound();
		if (currentHP <= 0)
		{
			Drop();
			Delete();
		}
	}

	/// <summary>
	/// A broken object gives its item back.
	/// </summary>
	protected virtual void Drop()
	{
		GameController.instance.map.LootSpawn(MyPosition, asset, true, myFloor);
	}

	/// <summary>
	/// Removes the object for good, with its own saved data.
	/// </summary>
	public virtual void Delete()
	{
		Dead(false);
	}

	void Update()
	{
		if (!(asset is SprinklerAsset) || !Alive || !GameController.instance.IsPlaying(true))
			return;
		sprinklerHours += Time.deltaTime / TimeController.Instance.HourInSeconds;
		if (sprinklerHours >= Asset<SprinklerAsset>().interval)
		{
			sprinklerHours = 0f;
			Sprinkle();
		}
	}

	void Sprinkle()
	{
		SprinklerAsset s = Asset<SprinklerAsset>();
		for (int x = -s.xSize; x <= s.xSize; x++)
		{
			for (int y = -s.ySize; y <= s.ySize; y++)
			{
				if ((x != 0 || y != 0) && (s.diagonal || x == 0 || y == 0))
					GameController.instance.map.WaterTheTile(MyPosition + new Vector2(x + 0.5f, y + 0.5f));
			}
		}
	}
}
