using UnityEngine;

/// <summary>
/// Anything that fits an inventory slot. Handsable and Weaponable say what may break it when it is
/// placed in the world.
/// </summary>
public class ItemAsset : ObjectAsset
{
	public ScrollProperty scrollProperty;
	public AmmoAsset ammoAsset;
	public Vector3 spriteTransformPosition;
	public bool repair;
	public bool Handsable = true;
	public bool Weaponable = true;
}
