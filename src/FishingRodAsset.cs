/// <summary>
/// A rod's extra catches are added to what the water drops, and its extra XP to each catch.
/// </summary>
public class FishingRodAsset : ToolAsset
{
	public int ExtraCatches;
	public int ExtraXP;
}
