using UnityEngine;

/// <summary>
/// A tool works the tile in front of the player; Power is how hard a tile it can work.
/// </summary>
public class ToolAsset : ItemAsset
{
	public enum ToolType
	{
		None,
		Hoe,
		Pickaxe,
		Axe,
		Shovel,
		FishingRod,
		WaterBucket
	}

	public ToolType toolType;
	public int Power = 1;
	public Vector3 colliderOffset;

	public bool Hoe { get { return toolType == ToolType.Hoe; } }
	public bool Pickaxe { get { return toolType == ToolType.Pickaxe; } }
	public bool Axe { get { return toolType == ToolType.Axe; } }
	public bool Shovel { get { return toolType == ToolType.Shovel; } }
	public bool FishingRod { get { return toolType == ToolType.FishingRod; } }
	public bool WaterBucket { get { return toolType == ToolType.WaterBucket; } }

	public int AttackDamage()
	{
		return Damage;
	}
}
