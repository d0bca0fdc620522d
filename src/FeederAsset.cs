/*
 * Item data: an accepted ObjectAsset, maxFeed defaulting to 5, and onSprite.
 */
using UnityEngine;

public class FeederAsset : ItemAsset
{
	public ObjectAsset accepts;
	public int maxFeed = 5;
	public Sprite onSprite;
}
