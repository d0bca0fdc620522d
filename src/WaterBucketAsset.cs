/// <summary>
/// The empty bucket: filled at water it becomes waterFilled, at swamp water swampFilled.
/// </summary>
public class WaterBucketAsset : ItemAsset
{
	public ObjectAsset waterFilled;
	public ObjectAsset swampFilled;
}
