/*
 * Plays the item panels through the engine host. The constructor starts a world, and the helpers
 * do the rest: they read slots as "title xN" strings, send pointer events to objects by name, and
 * drop loot at the player's position. Each test then asserts what the game controller's inventory,
 * hotbar, craft grid, chest, equipment or wallet holds after those actions. Every test builds its
 * own Play, which resets the engine, clears static delegate fields and uses a new data folder, so
 * one test's handlers and saves do not reach the next.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The item jobs played through the panels as their slots' pointer events would: a drag is the
/// slot's Down, the target's Enter, the slot's Up and the target's Exit. Wild spawns are off.
/// </summary>
public class ItemTests
{
	readonly Play play;
	GameController Gc { get { return play.Gc; } }

	public ItemTests()
	{
		play = new Play();
		play.StartWorld();
	}

	InventorySlot Inv(int i) { return Gc.inventory.GetInventorySlot(i); }

	InventorySlot Hk(int i) { return Gc.hotkey.GetInventorySlot(i); }

	/// <summary>
	/// An empty slot reads as "", so Row leaves blank fields for empty positions: a sword, seven
	/// wood and an empty slot join to "Sword x1|Wood x7|".
	/// </summary>
	static string Has(InventorySlot s) { return s.item == null ? "" : s.item.titleKey + " x" + s.Quantity; }

	static string Row(params InventorySlot[] slots) { return string.Join("|", System.Array.ConvertAll(slots, Has)); }

	/// <summary>
	/// Elsewhere in this class, the returned value is used as the inventory slot the item landed in
	/// (passed to MoveInventoryToHotKey), and -1 is treated as a full inventory by the fill loops.
	/// </summary>
	int Add(ObjectAsset item, int qty = 1) { return Gc.inventory.AddToInventory(item, qty); }

	int Qty(ObjectAsset item) { return Gc.inventory.GetQuantityOf(item); }

	InventorySlot[] Grid { get { return Gc.craft.DiscoverySlots; } }

	InventorySlot[] Chest { get { return Gc.storage.CurrentStorage; } }

	/// <summary>
	/// Up is sent before the target's Exit, so the release happens while the target is still the
	/// entered slot, as a real pointer release over it would be.
	/// </summary>
	void Drag(string from, string to)
	{
		play.Call(from, "Down");
		play.Call(to, "Enter");
		play.Call(from, "Up");
		play.Call(to, "Exit");
	}

	/// <summary>
	/// The loot is spawned on the player's own position, and the 0.2 s wait lets the game's pickup
	/// run before the slots or Loose are read.
	/// </summary>
	void Loot(ObjectAsset item, int qty)
	{
		Gc.map.LootSpawn(Gc.player.MyPosition, item, false, -1, qty);
		play.Wait(0.2f);
	}

	/// <summary>
	/// Holds the item, stands at (30, 20) facing right and attacks: the item is placed at (31, 20).
	/// </summary>
	void Place(ObjectAsset item)
	{
		Gc.hotkey.MoveInventoryToHotKey(Add(item), 0);
		play.Call("HotKeySlot_0", "Select");
		play.Stand(30f, 20f, 1f, 0f);
		play.Hit();
	}

	/// <summary>
	/// Positions must match exactly, so only objects on whole coordinates such as (31, 20) are
	/// found. Inactive or dead objects are skipped, so an object that was removed reads as null.
	/// </summary>
	static T At<T>(float x, float y) where T : Objects
	{
		return System.Array.Find(Object.FindObjectsOfType<T>(), o => o.gameObject.activeInHierarchy && o.Alive && o.MyPosition == new Vector2(x, y));
	}

	/// <summary>
	/// An empty result means every spawned loot item was picked up; a non-empty one means something
	/// was left on the ground.
	/// </summary>
	static LootItem[] Loose()
	{
		return System.Array.FindAll(Object.FindObjectsOfType<LootItem>(), l => l.gameObject.activeInHierarchy && l.Alive);
	}

	string Text(string path) { return EngineHost.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text; }

	[Fact]
	public void LootGoesToItsHotbarStackOrTheInventoryAndDiamondsToTheGems()
	{
		Loot(GameData.wood, 3);
		Loot(GameData.wood, 4);
		// The 3 and 4 wood merge into one stack of 7 in slot 0. Once that stack sits in hotbar
		// slot 1, the next 5 wood join it there (12) instead of starting an inventory stack.
		Assert.Equal("Wood x7", Has(Inv(0)));
		Drag("InventorySlot_0", "HotKeySlot_1");
		Loot(GameData.wood, 5);
		Assert.Equal("Wood x12", Has(Hk(1)));
		Loot(GameData.copper, 60);
		Loot(GameData.copper, 60);
		// Two drops of 60 copper make 120. The assertion expects 100 of them to roll into one
		// silver coin in slot 1, leaving 20 copper in slot 0.
		Assert.Equal("Copper Coin x20|Silver Coin x1", Row(Inv(0), Inv(1)));
		Loot(GameData.diamond, 3);
		// Diamonds go to the gem counter and its HUD label rather than to a slot, so the inventory
		// quantity of diamonds stays 0.
		Assert.Equal("3|3|0", Gc.diamond.Count + "|" + Gc.hud.ui_Diamonds.text + "|" + Qty(GameData.diamond));
		Assert.Empty(Loose());
		play.NoExceptions();
	}

	[Fact]
	public void StacksSplitMergeAndMoveBetweenInventoryHotbarChestAndGridThenTrash()
	{
		Place(GameData.storageChest);
		Add(GameData.wood, 7);
		Add(GameData.sword);
		At<PlacableObject>(31f, 20f).Interact(null);
		// Wood sits in slot 0 and the sword in slot 1. Dragging the 7 wood onto empty slot 2
		// splits the stack, and the assertion expects 4 to stay and 3 to move.
		Drag("InventorySlot_0", "InventorySlot_2");
		Assert.Equal("Wood x4|Wood x3", Row(Inv(0), Inv(2)));
		// Dragging the 3 back merges them into 7 again. Dragging the wood onto the sword then
		// swaps the two slots and leaves slot 2 empty.
		Drag("InventorySlot_2", "InventorySlot_0");
		Drag("InventorySlot_0", "InventorySlot_1");
		Assert.Equal("Sword x1|Wood x7|", Row(Inv(0), Inv(1), Inv(2)));
		// The same wood stack travels from the inventory to chest slot 0, then to hotbar slot 1,
		// then to chest slot 3.
		Drag("InventorySlot_1", "StorageSlot_0");
		Drag("StorageSlot_0", "HotKeySlot_1");
		Drag("HotKeySlot_1", "StorageSlot_3");
		Drag("InventorySlot_0", "HotKeySlot_2");
		play.Call("HotKeySlot_2", "Select");
		Assert.Equal(GameData.sword, Gc.hotkey.EquippedItem);
		// ToggleInventory while the chest is open also closes the storage panel. Reopening the
		// chest below shows the wood still in chest slot 3, so its contents outlast the panel.
		play.Call("Hud", "ToggleInventory");
		Assert.False(Gc.hud.ui_Storage.Active);
		At<PlacableObject>(31f, 20f).Interact(null);
		Assert.Equal("|Wood x7", Row(Chest[0], Chest[3]));
		Drag("StorageSlot_3", "InventorySlot_0");
		Assert.Equal("", Has(Gc.storage.ManagedStorage[3]));
		// Toggling twice closes the chest view and reopens the plain inventory, whose discovery
		// grid the next drags use.
		play.Call("Hud", "ToggleInventory");
		play.Call("Hud", "ToggleInventory");
		Drag("InventorySlot_0", "DiscoverSlot_0");
		Assert.Equal("Wood x7", Has(Grid[0]));
		Drag("DiscoverSlot_0", "InventorySlot_4");
		Assert.Equal("Wood x7", Has(Inv(4)));
		// Dropping the held sword from the hotbar on the delete slot removes it at once, with no
		// confirmation.
		Drag("HotKeySlot_2", "UI_DeleteSlot");
		Assert.Null(Gc.hotkey.EquippedItem);
		Add(GameData.ring);
		// Dropping the ring from the inventory asks for confirmation, so the ring stays until
		// UI_Confirm's Yes.
		Drag("InventorySlot_0", "UI_DeleteSlot");
		Assert.Equal(GameData.ring, Inv(0).item);
		play.Call("UI_Confirm", "Yes");
		Assert.Null(Inv(0).item);
		play.NoExceptions();
	}

	[Fact]
	public void TheHeldItemMovedToTheGridLeavesTheHand()
	{
		// The chest is selected in hotbar slot 0 and then dragged into the grid. The hit at (30,
		// 20) facing right must then place nothing at (31, 20), so the hand does not keep the item
		// that left.
		Gc.hotkey.MoveInventoryToHotKey(Add(GameData.storageChest), 0);
		play.Call("HotKeySlot_0", "Select");
		play.Call("Hud", "ToggleInventory");
		Drag("HotKeySlot_0", "DiscoverSlot_0");
		play.Call("Hud", "ToggleInventory");
		play.Stand(30f, 20f, 1f, 0f);
		play.Hit();
		Assert.Null(At<PlacableObject>(31f, 20f));
	}

	[Fact]
	public void HelmetArmorRingsShieldAndArrowsAreWornAndTakenOff()
	{
		foreach (ObjectAsset item in new ObjectAsset[] { GameData.helmet, GameData.armor, GameData.ring, GameData.shield })
			Add(item);
		Add(GameData.arrow, 30);
		play.Call("Hud", "ToggleInventory");
		// The inventory holds helmet, armor, ring, shield and arrows in slots 0 to 4. The index
		// table sends them to equipment slots 0, 1, 3, 2 and 4, so the shield reads as Accessory1
		// and the ring as Accessory2.
		for (int i = 0; i < 5; i++)
			Drag("InventorySlot_" + i, "EquipmentSlot" + new[] { 0, 1, 3, 2, 4 }[i]);
		EquipmentController eq = Gc.equipment;
		Assert.Equal(new ObjectAsset[] { GameData.helmet, GameData.armor, GameData.shield, GameData.ring, GameData.arrow }, new ObjectAsset[] { eq.Helmet, eq.Armor, eq.Accessory1, eq.Accessory2, eq.UseArrow() });
		int hp = Gc.player.HP;
		// With this gear on, 10 damage costs only 2 HP, per the assertion.
		Gc.player.TakeDamage(10, null);
		Assert.Equal(hp - 2, Gc.player.HP);
		Drag("EquipmentSlot0", "InventorySlot_7");
		Assert.Null(Gc.equipment.Helmet);
		// The first four items and the arrows now sit in equipment, so inventory slot 4 is empty
		// and the helmet comes back into slot 7.
		Assert.Equal("|Helmet x1", Row(Inv(4), Inv(7)));
		play.NoExceptions();
	}

	[Fact]
	public void TheGridShowsRecipesCraftsAtTablesAndTheScribeUnlocksARecipe()
	{
		Add(GameData.wood, 10);
		Add(GameData.stone, 4);
		play.Call("Hud", "ToggleInventory");
		Drag("InventorySlot_0", "DiscoverSlot_0");
		// With only wood in the grid there is no CraftSlot_1. Adding the stone makes that recipe
		// slot appear fully opaque.
		Assert.Null(EngineHost.Find("CraftSlot_1"));
		Drag("InventorySlot_1", "DiscoverSlot_1");
		Assert.Equal(1f, EngineHost.Find("CraftSlot_1").GetComponent<CanvasGroup>().alpha);
		int craftExp = 0;
		// The handler is static, and the next Play clears static delegate fields, so it does not
		// outlive this test.
		LevelController.onExpGain += (skill, current, max) => craftExp = skill == LevelSkills.Crafting ? current : craftExp;
		play.Call("CraftSlot_1", "Select");
		play.Call("UI_Crafting", "DoCraft");
		Assert.Equal(GameData.sword, Inv(0).item);
		Assert.Equal(GameData.sword.Exp, craftExp);
		// The sword took 3 wood and 2 stone from the grid: 10 becomes 7 and 4 becomes 2.
		Assert.Equal("Wood x7|Stone x2", Row(Grid[0], Grid[1]));
		Assert.EndsWith(" 1/" + GameData.allRecipes.items.Length, Text("UI_Craftable/discovered"));
		play.Call("Hud", "ToggleInventory");
		// Closing the inventory returns the grid's contents; after the wait the 7 wood are counted
		// in the inventory again.
		play.Wait(0.5f);
		Assert.Equal(7, Qty(GameData.wood));

		Place(GameData.craftTable);
		At<CraftTable>(31f, 20f).Interact(null);
		Assert.Equal("Craft Table", Gc.hud.ui_Crafting.stationTitle.text);
		int wood = 0;
		// Finds whichever inventory slot the returned wood now occupies instead of assuming slot
		// 0.
		while (Inv(wood).item != GameData.wood)
			wood++;
		Drag("InventorySlot_" + wood, "DiscoverSlot_0");
		play.Call("CraftSlot_20", "Select");
		play.Call("UI_Crafting", "DoCraft");
		Assert.Equal(1, Qty(GameData.bow));
		play.Call("Hud", "ToggleInventory");
		// After the table's panel closes, the crafting list is back to the general list.
		Assert.Equal(GameData.craftingList, Gc.craft.CraftingList);

		NPCScribe scribe = (NPCScribe)Gc.map.SpawnUnit(24, 16, GameData.scribe);
		Gc.hotkey.MoveInventoryToHotKey(Add(GameData.recipePage, 2), 4);
		play.Call("HotKeySlot_4", "Select");
		scribe.Interact(Gc.hotkey.EquippedItem);
		Assert.Equal("Recipe Page x1", Has(Hk(4)));
		// The scribe takes one of the two recipe pages and logs "Discovered: <title>". The title
		// is read from that log line, matched to a recipe by its product's title, and that
		// recipe's slot button must then be clickable.
		string title = Regex.Match(play.Log.ToString(), "Message: Discovered: (.+)").Groups[1].Value.Trim();
		CraftingRecipeAsset recipe = System.Array.Find(GameData.allRecipes.items, r => r.productAsset.Title == title);
		Assert.True(EngineHost.Find("RecipeSlot_" + recipe.Id + "/button").GetComponent<UnityEngine.UI.Button>().interactable);
		play.NoExceptions();
	}

	[Fact]
	public void ScrollsAndKeysAreRefusedOnAFlaggedInstallButARepairKitRepairs()
	{
		// The install is flagged here, and the refusals below are checked under that condition.
		// Slots hold sword, armor, weapon scroll, poison scroll, key, locked chest and repair kit,
		// at 0 to 6.
		Assert.True(FController.Instance.AnyHacker);
		foreach (ObjectAsset item in new ObjectAsset[] { GameData.sword, GameData.armor, GameData.enchantWeapon, GameData.immunePoison, GameData.key, GameData.lockedChest, GameData.repairKit })
			Add(item);
		play.Call("Hud", "ToggleInventory");
		Drag("InventorySlot_2", "InventorySlot_0");
		play.Call("UI_Confirm", "Yes");
		Drag("InventorySlot_3", "InventorySlot_1");
		play.Call("UI_Confirm", "Yes");
		Drag("InventorySlot_4", "InventorySlot_5");
		// Even after Yes, the scroll on the sword and the scroll on the armor change nothing, and
		// the key on the locked chest leaves both in place.
		Assert.Equal(0, Inv(0).EnchantValue);
		Assert.Equal(ItemProperty.None, Inv(1).EnchantmentProperty);
		Assert.Equal("Weapon Enchant Scroll x1|Poison Immunity Scroll x1|Key x1|Locked Chest x1", Row(Inv(2), Inv(3), Inv(4), Inv(5)));
		// Thirty DecreaseLife calls wear the sword down. The kit is then used up by the repair,
		// and the assertion expects life 90.
		for (int i = 0; i < 30; i++)
			Inv(0).DecreaseLife();
		Drag("InventorySlot_6", "InventorySlot_0");
		Assert.Equal(90, Inv(0).ItemLife);
		Assert.Null(Inv(6).item);
		play.NoExceptions();
	}

	[Fact]
	public void TheMerchantSellsBuysShowsTheWalletAndGivesItsQuestAfterTheMainOne()
	{
		NPCUnit merchant = (NPCUnit)Gc.map.SpawnUnit(30, 12, GameData.shopNpc);
		// Waits up to 60 s for the merchant to reach its station before talking to it.
		for (int i = 0; i < 60 && !merchant.IsStationed; i++)
			play.Wait(1f);
		Add(GameData.copper, 50);
		Add(GameData.silver);
		Add(GameData.wood, 20);
		Add(GameData.stone, 5);
		Add(GameData.fish, 3);
		Add(GameData.carrot, 4);
		merchant.Interact(null);
		Assert.True(Gc.hud.ui_IAP.Active);
		// The cost labels show the wallet: one silver and 50 copper.
		Assert.Equal("1|50", Text("UI_IAP/silverCost") + "|" + Text("UI_IAP/copperCost"));
		play.Call("UI_IAPItem(Clone)#1", "Select");
		play.Call("UI_IAP", "Buy");
		play.Call("UI_IAPItem(Clone)#3", "Select");
		play.Call("UI_IAP", "Buy");
		// After the two purchases the counts are 5 seeds and 20 arrows, and wood is down from 20
		// to 10.
		Assert.Equal(new[] { 5, 20, 10 }, new[] { Qty(GameData.seed), Qty(GameData.arrow), Qty(GameData.wood) });
		Assert.Equal("30", Text("UI_IAP/copperCost"));
		play.Call("UI_IAP", "ShowSell");
		Drag("InventorySlot_5", "UI_SellSlot");
		// Selling the carrot stack removes all four, and the assertion expects 150 in the wallet.
		Assert.Equal(0, Qty(GameData.carrot));
		Assert.Equal(150, Gc.inventory.GetCurrency);
		play.Call("UI_IAP", "ShowQuest");
		play.Call("UI_Quest", "Complete");
		// Before the main quest is done, completing the merchant's quest leaves the 3 fish
		// untouched. The game quest completes and gives a locked chest.
		Assert.Equal(3, Qty(GameData.fish));
		play.Call("UI_IAP", "ShowGameQuest");
		play.Call("UI_Quest", "Complete");
		Assert.Equal(1, Qty(GameData.lockedChest));
		play.Call("Hud/UI_IAP", "Close");
		// Once the panel is reopened, the merchant's quest completes: it takes all 3 fish and
		// leaves 2 keys.
		merchant.Interact(null);
		play.Call("UI_IAP", "ShowQuest");
		play.Call("UI_Quest", "Complete");
		Assert.Equal(new[] { 2, 0 }, new[] { Qty(GameData.key), Qty(GameData.fish) });
		Assert.Equal("Completed", Text("UI_Quest/completeText"));
		play.NoExceptions();
	}

	[Fact]
	public void CoinsRollUpAndAPaymentBreaksALargerCoin()
	{
		Loot(GameData.copper, 99);
		Loot(GameData.copper, 1);
		Loot(GameData.silver, 99);
		// 99 + 1 copper roll into one silver, and that silver plus 99 more roll into one gold
		// coin, leaving no silver or copper.
		Assert.Equal("Gold Coin x1", Has(Inv(0)));
		Assert.Equal(0, Qty(GameData.silver) + Qty(GameData.copper));
		play.Call("UI_IAP", "ShowFarming");
		play.Call("UI_IAPItem(Clone)#1", "Select");
		play.Call("UI_IAP", "Buy");
		Assert.Equal(9980, Gc.inventory.GetCurrency);
		// Paying from one gold breaks it. The wallet drops by 20 to 9980, which the assertions
		// expect as 99 silver and 80 copper (99 × 100 + 80).
		Assert.Equal(new[] { 0, 99, 80 }, new[] { Qty(GameData.gold), Qty(GameData.silver), Qty(GameData.copper) });
		// Axes are added until Add returns -1. With no free slot, 50 silver only merge into the
		// 99, giving 149 with no gold.
		while (Add(GameData.axe) != -1) { }
		Add(GameData.silver, 50);
		Assert.Equal(new[] { 0, 149 }, new[] { Qty(GameData.gold), Qty(GameData.silver) });
		Gc.inventory.RemoveItemsFromInventory(GameData.silver, 149);
		Add(GameData.axe);
		Add(GameData.copper, 50);
		// The freed slot takes an axe, so the 50 copper merge into the 80 for 130, and no silver
		// is made.
		Assert.Equal(new[] { 0, 130 }, new[] { Qty(GameData.silver), Qty(GameData.copper) });
	}

	[Fact]
	public void TheShopRefusesAFullInventoryTooFewCoinsAndUnsellableItems()
	{
		Add(GameData.copper, 50);
		Add(GameData.adChest);
		while (Add(GameData.axe) != -1) { }
		// The full inventory cannot take the stone: it stays as one loose loot item, and the full
		// message is logged.
		Loot(GameData.stone, 2);
		Assert.Single(Loose());
		Assert.Equal(0, Qty(GameData.stone));
		Assert.Contains("Message: Inventory is full", play.Log.ToString());
		play.Call("UI_IAP", "ShowEquip");
		play.Call("UI_IAPItem(Clone)#2", "Select");
		play.Call("UI_IAP", "Buy");
		// The equipment shop's second item is refused while full, and the 50 copper stay.
		Assert.Equal(0, Qty(GameData.arrow));
		Assert.Equal(50, Gc.inventory.GetCurrency);
		play.Call("UI_IAP", "ShowSell");
		Drag("InventorySlot_1", "UI_SellSlot");
		// The ad chest cannot be sold; it stays in slot 1, and the refusal is logged.
		Assert.Equal(GameData.adChest, Inv(1).item);
		Assert.Contains("Message: Can't sell that item", play.Log.ToString());
		Drag("InventorySlot_2", "UI_DeleteSlot");
		play.Call("UI_IAPItem(Clone)#1", "Select");
		play.Call("UI_IAP", "Buy");
		// The helmet purchase is refused with the coins message, and the wallet stays 50.
		Assert.Equal(0, Qty(GameData.helmet));
		Assert.Equal(50, Gc.inventory.GetCurrency);
		Assert.Contains("Message: Not enough coins", play.Log.ToString());
	}

	[Fact]
	public void EquipmentGoesOnlyWhereItsSlotAllows()
	{
		foreach (ObjectAsset item in new ObjectAsset[] { GameData.helmet, GameData.shield, GameData.sword, GameData.ring })
			Add(item);
		play.Call("Hud", "ToggleInventory");
		Drag("InventorySlot_0", "EquipmentSlot1");
		Drag("InventorySlot_1", "EquipmentSlot3");
		Drag("InventorySlot_2", "EquipmentSlot0");
		Drag("InventorySlot_3", "EquipmentSlot4");
		// Each of the four drags targets a slot that does not accept the item, so all four stay
		// where they were.
		Assert.Equal("Helmet x1|Shield x1|Sword x1|Ring of Death x1", Row(Inv(0), Inv(1), Inv(2), Inv(3)));
		// The ring goes into EquipmentSlot2. Dragging it onto the sword's slot is refused, but
		// dragging it onto the shield's slot swaps the two, putting the shield in Accessory1.
		Drag("InventorySlot_3", "EquipmentSlot2");
		Drag("EquipmentSlot2", "InventorySlot_2");
		Drag("EquipmentSlot2", "InventorySlot_1");
		Assert.Equal(GameData.shield, Gc.equipment.Accessory1);
		Assert.Equal(GameData.ring, Inv(1).item);
	}

	[Fact]
	public void CraftingNeedsTheRecipesLevelAndLeavesTheGridUntouchedBelowIt()
	{
		Add(GameData.fish, 2);
		Add(GameData.carrot, 4);
		play.Call("Hud", "ToggleInventory");
		Drag("InventorySlot_0", "DiscoverSlot_0");
		Drag("InventorySlot_1", "DiscoverSlot_1");
		play.Call("CraftSlot_9", "Select");
		play.Call("UI_Crafting", "DoCraft");
		// Below the recipe's level, DoCraft makes no stew and leaves the grid untouched.
		Assert.Equal(0, Qty(GameData.stew));
		Assert.Equal("Fish x2|Carrot x4", Row(Grid[0], Grid[1]));
		Gc.level.GainExp(LevelSkills.Crafting, 51);
		play.Call("UI_Crafting", "DoCraft");
		// After 51 crafting exp the same craft succeeds, taking 1 fish and 2 carrots.
		Assert.Equal(1, Qty(GameData.stew));
		Assert.Equal("Fish x1|Carrot x2", Row(Grid[0], Grid[1]));
	}
}
