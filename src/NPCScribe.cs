/*
 * NPC that turns a handed-over recipe page into a random crafting recipe unlock, spends the
 * equipped hotbar slot and quick-saves. Any other item, or an empty hand, shows the thinking
 * bubble instead.
 */
using System.Collections.Generic;
using UnityEngine;
using Mad.Utility;
using MovementEffects;

public class NPCScribe : NPCUnit 
{
    List<CraftingRecipeAsset> discoveredList;

    void Update() {
    }

    /// <summary>
    /// npc received an item, so unlock a random recipe
    /// </summary>
    public override bool Interact(ObjectAsset obj) {
        if (obj != null && obj is RecipePageAsset)
        {
            UnlockRandomRecipe();
            GameController.instance.hotkey.UseEquippedSlot();
            GameController.instance.QuickSave(false, true, true);
        }
        else
        {
            // The bubble restarts only when hidden, so repeated interactions don't stack bubble
            // coroutines; here it is not tied to the gameObject with CancelWith.
            if(!thinkingBubble.gameObject.activeInHierarchy)
            {
                Timing.RunCoroutine(_ShowNPCBubble());
            }
        }

        return true;
    }

    void UnlockRandomRecipe() {

        GameController.instance.craftable.UnlockRandomRecipe();
    }

    /// <summary>
    /// Rebuilds the reused list with recipes whose Id is not yet discovered, then unlocks one of
    /// them uniformly. With 3 candidates, Random.Range(0, 3) picks index 0, 1 or 2; if all are
    /// known, nothing is unlocked.
    /// </summary>
    void Unlock(CraftingRecipeAsset[] recipes) {
        if(discoveredList == null) discoveredList = new List<CraftingRecipeAsset>();
        discoveredList.Clear();
        for(int i = 0; i<recipes.Length; ++i) {
            if(!GameController.instance.craftable.DiscoveredList.Contains(recipes[i].Id))
                discoveredList.Add(recipes[i]);
        }
        if(discoveredList.Count > 0)
            GameController.instance.craftable.UnlockRecipe(
                discoveredList[Random.Range(0, discoveredList.Count)]
                );
    }
    
}
