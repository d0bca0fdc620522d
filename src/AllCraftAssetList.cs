using UnityEngine;

/// <summary>
/// Every recipe that can be unlocked, for the recipe book.
/// </summary>
public class AllCraftAssetList : ScriptableObject
{
	public CraftingRecipeAsset[] items;
}
