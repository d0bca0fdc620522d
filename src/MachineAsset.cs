using UnityEngine;

/// <summary>
/// Placed machines bake the recipes of their list; craft tables open their own crafting list
/// instead.
/// </summary>
public class MachineAsset : ItemAsset
{
	public CustomCraftingRecipeAssetList customCraftList;
	public CraftingRecipeAssetList recipes;
	public Sprite workingSprite;
}
