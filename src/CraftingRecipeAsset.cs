using UnityEngine;

/// <summary>
/// Quantity of productAsset made from the required items at a crafting level; machines take
/// bakeHours game hours to make it.
/// </summary>
public class CraftingRecipeAsset : ScriptableObject
{
	public int Id;
	public ObjectAsset productAsset;
	public ItemRequirement[] required;
	public int Quantity = 1;
	public int LevelRequired;
	public int bakeHours = 1;

	/// <summary>
	/// Strictly, every required item must sit in one slot with enough of it; easy discovery is
	/// content with any one required item in the slots.
	/// </summary>
	public bool CanCraftFromThese(InventorySlot[] slots, bool easy = false)
	{
		int found = 0;
		for (int i = 0; i < required.Length; i++)
		{
			for (int j = 0; j < slots.Length; j++)
			{
				if (slots[j].item != null && slots[j].item.id == required[i].item.id && (easy || slots[j].Quantity >= required[i].Quantity))
				{
					found++;
					break;
				}
			}
		}
		return easy ? found > 0 : found == required.Length;
	}
}
