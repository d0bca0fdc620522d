/*
 * Single-use incubator: when finished, it spawns the recipe's product as a unit on its tile,
 * resets its state, grants Farming exp and deletes itself.
 */
using UnityEngine;

public class Incubator : MachineObject {
	protected override void SpitProduct() {
		MyAnalytics.LogMachineCraft (currentRecipe.productAsset.titleKey);
		// Casting to int truncates, so 3.7 becomes 3.
		GameController.instance.map.SpawnUnit ((int)MyPosition.x, (int)MyPosition.y, currentRecipe.productAsset, myFloor);
		sprite.sprite = MyAsset.ItemSprite;
		currentRecipe = null;
		currentBakeTimeRemaining = 0;
		harvestable = false;
		statusImage.enabled = false;
		if (asset.Exp > 0) {
				GameController.instance.level.GainExp (LevelSkills.Farming, asset.Exp);
		}
		Delete ();
	}

	public override void Remove() {
		Destroy(gameObject);
	}
}
