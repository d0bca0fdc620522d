/// <summary>
/// The own recipe list of a craft table, shown instead of hand crafting while the table is used.
/// </summary>
public class CustomCraftingRecipeAssetList : CraftingRecipeAssetList
{
}
