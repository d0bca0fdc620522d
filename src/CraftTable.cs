/*
 * Opens the crafting window with this machine's own recipe list and title; does nothing when no
 * list is set.
 */
using UnityEngine;

public class CraftTable : PlacableObject
{
	protected override void Use()
	{
        if (Asset<MachineAsset>().customCraftList != null) {
            GameController.instance.craft.ShowCrafting(Asset<MachineAsset>().customCraftList, asset.Title);
        }
    }
}
