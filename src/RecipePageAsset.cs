/// <summary>
/// Given to the scribe, a page unlocks a random recipe.
/// </summary>
public class RecipePageAsset : ItemAsset
{
}
