/// <summary>
/// Item asset that adds one object asset reference, toSummon.
/// </summary>
public class SummonerAsset : ItemAsset
{
	public ObjectAsset toSummon;
}
