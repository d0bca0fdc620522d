using UnityEngine;

/// <summary>
/// A planted seed on tilled ground. Watered, it grows one stage every hoursPerStage game hours and
/// must be watered again for the next; at the last stage it is harvested for its drops (a
/// multi-harvest plant falls back a stage, any other is gone). Tools and weapons dig it up. Its
/// state is kept by PlantController under the instance id.
/// </summary>
public class PlantObject : PlacableObject
{
	int stage;
	float hoursGrown;
	bool watered;
	int harvests;

	PlantAsset Plant
	{
		get { return (PlantAsset)asset; }
	}

	public PlantSaveData PlantData
	{
		get
		{
			PlantSaveData data = new PlantSaveData();
			data.stage = stage;
			data.hoursGrown = hoursGrown;
			data.watered = watered;
			data.harvests = harvests;
			return data;
		}
	}

	public bool Ripe
	{
		get { return stage >= Plant.stages.Length - 1; }
	}

	public bool Watered
	{
		get { return watered; }
	}

	public override void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
	{
		base.InitPlaced(pos, prop, delay, currentFloor, mine);
		stage = 0;
		hoursGrown = 0;
		watered = false;
		harvests = 0;
		UpdateSprite();
	}

	public override WorldObjectSaveData Save()
	{
		UpdateBasicSaveData();
		PlantController.Instance.AddPlant(this);
		return saveData;
	}

	public override void Load(int id)
	{
		base.Load(id);
		PlantSaveData data = PlantController.Instance.LoadPlant(id);
		if (data == null)
			return;
		stage = Mathf.Min(data.stage, Plant.stages.Length - 1);
		hoursGrown = data.hoursGrown;
		watered = data.watered;
		harvests = data.harvests;
		UpdateSprite();
	}

	public void Water()
	{
		if (Ripe)
			return;
		watered = true;
		UpdateSprite();
	}

	void Update()
	{
		if (!watered || Ripe || !GameController.instance.IsPlaying(true))
			return;
		hoursGrown += Time.deltaTime / TimeController.Instance.HourInSeconds;
		if (hoursGrown >= Plant.hoursPerStage)
		{
			hoursGrown = 0;
			stage++;
			watered = false;
			UpdateSprite();
		}
	}

	void UpdateSprite()
	{
		sprite.sprite = Plant.stages[stage];
		sprite.color = watered ? new Color(0.7f, 0.7f, 0.9f) : Color.white;
	}

	public override bool Interact(ObjectAsset obj)
	{
		if (obj != null && (obj.Tool || obj.Weapon))
		{
			Delete();
			return true;
		}
		if (!Ripe)
			return false;
		Harvest();
		return true;
	}

	void Harvest()
	{
		for (int i = 0; i < Plant.harvest.Length; i++)
		{
			ItemDrop drop = Plant.harvest[i];
			if (drop.always || Random.Range(0f, 1f) <= drop.chance)
				GameController.instance.map.LootSpawn(MyPosition, drop.item, true, myFloor, Random.Range(drop.MinQty, drop.MaxQty + 1));
		}
		GameController.instance.sound.PlaySfx(Sfx.loot);
		if (asset.Exp > 0)
			GameController.instance.level.GainExp(LevelSkills.Farming, asset.Exp);
		if (Plant.multiHarvest)
		{
			harvests++;
			stage--;
			UpdateSprite();
		}
		else
		{
			Delete();
		}
	}

	public override void Delete()
	{
		PlantController.Instance.RemovePlant(instanceId);
		base.Delete();
	}
}
