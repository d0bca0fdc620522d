/*
 * Chest that damages itself by one on use and drops resource items.
 */
using UnityEngine;

public class AdChest  : PlacableObject {
	protected override void Use() {
		TakeDamage (1, 0);
	}

	protected override void Drop () {
		asset.Asset<ResourceAsset> ().DropItems (MyPosition, 0,false);
	}
}
