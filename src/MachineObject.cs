/*
 * A machine idles until Interact is given the first required item of one of its recipes while the
 * hotbar holds every required quantity; Begin then takes those items and starts the countdown.
 * Update counts the time down only while the game is playing and sets harvestable at zero. The
 * next Interact calls SpitProduct, which drops the product and resets the three state fields.
 * MachineData and Load carry those fields through MachineController.
 */
using UnityEngine;

/// <summary>
/// A placed machine: given the first required item of one of its recipes it takes the required
/// items from the hotbar and works for the recipe's game hours; then it is harvested for the
/// product. Its state is kept by MachineController under the instance id.
/// </summary>
public class MachineObject : PlacableObject
{
	[SerializeField]
	protected SpriteRenderer statusImage;

	protected CraftingRecipeAsset currentRecipe;
	/// <summary>
	/// Game hours left until the product is ready.
	/// </summary>
	protected float currentBakeTimeRemaining;
	protected bool harvestable;

	protected MachineAsset MyAsset
	{
		get { return (MachineAsset)asset; }
	}

	public MachineSaveData MachineData
	{
		get
		{
			MachineSaveData data = new MachineSaveData();
			// An idle machine saves recipe id -1.
			data.recipeId = currentRecipe == null ? -1 : currentRecipe.Id;
			data.bakeTimeRemaining = currentBakeTimeRemaining;
			data.harvestable = harvestable;
			return data;
		}
	}

	public override void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
	{
		base.InitPlaced(pos, prop, delay, currentFloor, mine);
		currentRecipe = null;
		currentBakeTimeRemaining = 0;
		harvestable = false;
		statusImage.enabled = false;
	}

	public override WorldObjectSaveData Save()
	{
		UpdateBasicSaveData();
		// Registers this machine with MachineController, which Load queries by the same instance
		// id for the recipe state.
		MachineController.Instance.AddMachine(this);
		return saveData;
	}

	public override void Load(int id)
	{
		base.Load(id);
		MachineSaveData data = MachineController.Instance.LoadMachine(id);
		// With no saved state or no recipe list, the machine stays idle as InitPlaced left it.
		if (data == null || MyAsset.recipes == null)
			return;
		currentRecipe = MyAsset.recipes.Item(data.recipeId);
		currentBakeTimeRemaining = data.bakeTimeRemaining;
		// A saved recipe id that no longer resolves also clears harvestable, so ShowState never
		// reads the product of a null recipe.
		harvestable = currentRecipe != null && data.harvestable;
		ShowState();
	}

	public override bool Interact(ObjectAsset obj)
	{
		// A finished product is collected whatever the player holds.
		if (harvestable)
		{
			SpitProduct();
			return true;
		}
		if (currentRecipe == null && obj != null && MyAsset.recipes != null)
		{
			CraftingRecipeAsset recipe = RecipeFor(obj);
			if (recipe != null)
			{
				Begin(recipe);
				return true;
			}
		}
		// An idle machine with no matching recipe falls back to the base interaction; a busy one
		// refuses.
		if (currentRecipe == null)
			return base.Interact(obj);
		GameController.instance.hud.ui_Message.Show(Translations.kCantDoThat, true);
		return true;
	}

	CraftingRecipeAsset RecipeFor(ObjectAsset obj)
	{
		for (int i = 0; i < MyAsset.recipes.items.Length; i++)
		{
			CraftingRecipeAsset recipe = MyAsset.recipes.items[i];
			// Only the first required item has to match what was used; HasItems checks every
			// requirement.
			if (recipe.required[0].item == obj && HasItems(recipe))
				return recipe;
		}
		return null;
	}

	bool HasItems(CraftingRecipeAsset recipe)
	{
		for (int i = 0; i < recipe.required.Length; i++)
		{
			int have = 0;
			// Sums all hotbar slots, so 2 and 3 wood in two slots meet a requirement of 5.
			for (int s = 0; s < Definitions.MAXHOTKEY; s++)
			{
				InventorySlot slot = GameController.instance.hotkey.GetInventorySlot(s);
				if (slot.item == recipe.required[i].item)
					have += slot.Quantity;
			}
			if (have < recipe.required[i].Quantity)
				return false;
		}
		return true;
	}

	void Begin(CraftingRecipeAsset recipe)
	{
		for (int i = 0; i < recipe.required.Length; i++)
			GameController.instance.hotkey.RemoveItemsFromHotKeys(recipe.required[i].item, recipe.required[i].Quantity);
		currentRecipe = recipe;
		currentBakeTimeRemaining = recipe.bakeHours;
		harvestable = false;
		GameController.instance.sound.PlaySfx(Sfx.place);
		ShowState();
	}

	void ShowState()
	{
		// The working sprite shows only while baking, and only if the asset has one.
		sprite.sprite = currentRecipe != null && !harvestable && MyAsset.workingSprite != null ? MyAsset.workingSprite : MyAsset.ItemSprite;
		statusImage.enabled = harvestable;
		if (harvestable)
			statusImage.sprite = currentRecipe.productAsset.sprite;
	}

	void Update()
	{
		if (currentRecipe == null || harvestable || !GameController.instance.IsPlaying(true))
			return;
		// Dividing by HourInSeconds turns real seconds into game hours: with 60-second hours, a
		// 2-hour recipe takes 120 playing seconds.
		currentBakeTimeRemaining -= Time.deltaTime / TimeController.Instance.HourInSeconds;
		if (currentBakeTimeRemaining <= 0)
		{
			// Clamped so that a negative remainder is never saved.
			currentBakeTimeRemaining = 0;
			harvestable = true;
			ShowState();
		}
	}

	/// <summary>
	/// Gives the finished product as loot and makes the machine ready for the next recipe.
	/// </summary>
	protected virtual void SpitProduct()
	{
		GameController.instance.map.LootSpawn(MyPosition, currentRecipe.productAsset, true, myFloor, currentRecipe.Quantity);
		if (asset.Exp > 0)
			GameController.instance.level.GainExp(LevelSkills.Crafting, asset.Exp);
		currentRecipe = null;
		currentBakeTimeRemaining = 0;
		harvestable = false;
		ShowState();
	}

	public override void Delete()
	{
		// The machine's saved state is dropped before the object itself goes.
		MachineController.Instance.RemoveMachine(instanceId);
		base.Delete();
	}
}
