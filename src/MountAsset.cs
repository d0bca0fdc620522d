/// <summary>
/// Item asset holding a mount's speed, 1.5 by default, and riding sound.
/// </summary>
public class MountAsset : ItemAsset
{
	public float speed = 1.5f;
	public Sfx rideSound;
}
