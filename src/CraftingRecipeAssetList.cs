using UnityEngine;

public class CraftingRecipeAssetList : ScriptableObject
{
	public CraftingRecipeAsset[] items;

	/// <summary>
	/// The recipe with that Id, or null.
	/// </summary>
	public CraftingRecipeAsset Item(int id)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].Id == id)
				return items[i];
		}
		return null;
	}
}
