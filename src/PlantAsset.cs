using UnityEngine;

/// <summary>
/// A seed in the hand and the plant it grows into: one sprite per stage, each stage taking
/// hoursPerStage game hours while watered; the last stage is harvested for the drops.
/// </summary>
public class PlantAsset : ItemAsset
{
	public Sprite[] stages;
	public int hoursPerStage = 6;
	public ItemDrop[] harvest;
	public bool multiHarvest;
}
