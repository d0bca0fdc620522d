using System;

/// <summary>
/// What the world keeps of a placed object or unit: its asset, instance id, place, floor and life.
/// Own data of machines, plants and other objects is saved beside it under the instance id.
/// </summary>
[Serializable]
public class WorldObjectSaveData
{
	public int objectAssetId;
	public int instanceId;
	public float x;
	public float y;
	public int floor;
	public int currentHP;
}

[Serializable]
public class PlantSaveData
{
	public int stage;
	public float hoursGrown;
	public bool watered;
	public int harvests;
}

[Serializable]
public class MachineSaveData
{
	public int recipeId;
	public float bakeTimeRemaining;
	public bool harvestable;
}

[Serializable]
public class HatchedUnitSaveData
{
	public int assetId;
	public float x;
	public float y;
	public int floor;
	public int currentHP;
}

[Serializable]
public class FeederSaveData
{
	public int quantity;
}

[Serializable]
public class NpcUnitSaveData
{
	public bool stationed;
}

/// <summary>
/// The saved slots of one storage chest.
/// </summary>
[Serializable]
public class StorageSavesSlotData
{
	public InventorySlot[] slots;
}

/// <summary>
/// The player's own state in the slot: place, life (with lasting bonus), hunger and the pet's
/// asset id (0 for none).
/// </summary>
[Serializable]
public class PlayerSaveData
{
	public float x;
	public float y;
	public int hp;
	public int bonusHP;
	public float hunger;
	public int pet;
}

/// <summary>
/// The map of the slot: the current floor and the tiles changed from the layouts, as floor, x, y
/// and tile in fours.
/// </summary>
[Serializable]
public class MapSaveData
{
	public int floor;
	public int[] tiles;
}
