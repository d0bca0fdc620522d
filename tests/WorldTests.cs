/*
 * Plays the world through input. Helpers give an item to a hotbar slot and select it, stand and
 * face with the aim stick, press attack, hold a movement axis to walk, read tile types and find
 * live objects at exact positions. Tests then check tiles, live objects, player state, controller
 * flags and logged lines. Fish sets the device tilt every frame from the fishing bar's target and
 * ball, either chasing the target or fleeing it.
 */
using System.Collections.Generic;
using ControlFreak2;
using UnityEngine;
using Xunit;

/// <summary>
/// The world's jobs played through the game: the player walks, aims with the aim stick and acts
/// with the held item by the attack button. Wild spawns are off unless a test wants them.
/// </summary>
public class WorldTests
{
	readonly Play play;
	GameController Gc { get { return play.Gc; } }
	PlayerController Player { get { return play.Gc.player; } }

	public WorldTests()
	{
		play = new Play();
		play.StartWorld();
	}

	void Give(ObjectAsset item, int qty, int slot = 0)
	{
		// The returned index is the inventory slot the item went to. It is moved into the given
		// hotbar slot and selected, so that item is the one in hand for the next hit.
		int i = Gc.inventory.AddToInventory(item, qty, new ItemProperties());
		Gc.hotkey.MoveInventoryToHotKey(i, slot);
		play.Call("HotKeySlot_" + slot, "Select");
		play.Wait(0.1f);
	}

	void Stand(float x, float y, float faceX, float faceY)
	{
		play.Stand(x, y, faceX, faceY);
	}

	void Hit(int times = 1)
	{
		for (int i = 0; i < times; i++)
			play.Hit();
	}

	/// <summary>
	/// The axis is set back to 0 with a short wait, so the player stops before its position is
	/// read.
	/// </summary>
	void Walk(string axis, float value, float seconds)
	{
		CF2Input.SetAxis(axis, value);
		play.Wait(seconds);
		CF2Input.SetAxis(axis, 0f);
		play.Wait(0.1f);
	}

	int Tile(int x, int y)
	{
		return Gc.map.TileType(new Vector2(x, y), -1, true);
	}

	/// <summary>
	/// Only active, living objects count, so a destroyed or dead object is not found.
	/// </summary>
	static List<T> Live<T>() where T : Objects
	{
		return new List<T>(System.Array.FindAll(Object.FindObjectsOfType<T>(), o => o.gameObject.activeInHierarchy && o.Alive));
	}

	static T At<T>(float x, float y) where T : Objects
	{
		return Live<T>().Find(o => o.MyPosition == new Vector2(x, y));
	}

	[Fact]
	public void WalkingIsSlowInWaterChangesChunksAndStopsFishing()
	{
		int chunks = 0;
		Gc.map.onChunkChanged += (x, y) => chunks++;
		Player.MyTransform.position = new Vector3(20f, 17f, 0f);
		Walk("Horizontal", 1f, 2f);
		// Two seconds on land move about 5 units and cross one chunk border. In the water one
		// second moves only 1 to 1.5 units.
		Assert.InRange(Player.MyPosition.x - 20f, 4.8f, 5.2f);
		Assert.Equal(1, chunks);
		Player.MyTransform.position = new Vector3(20f, 12f, 0f);
		Walk("Horizontal", 1f, 1f);
		Assert.InRange(Player.MyPosition.x - 20f, 1f, 1.5f);
		Give(GameData.fishingRod, 1);
		Stand(20f, 14.2f, 0f, -1f);
		Hit();
		Assert.True(Gc.fishing.Fishing);
		// Walking after the cast stops the fishing.
		Walk("Horizontal", 1f, 0.2f);
		Assert.False(Gc.fishing.Fishing);
	}

	[Fact]
	public void TheTreeBorderAndAPlacedCraftTableStopThePlayer()
	{
		Stand(20f, 28f, 0f, 1f);
		Walk("Vertical", 1f, 2f);
		// The tree border holds the player between y 30 and 30.5. The craft table placed at (31,
		// 20) holds it between x 30.2 and 30.4.
		Assert.InRange(Player.MyPosition.y, 30f, 30.5f);
		Give(GameData.craftTable, 1);
		Stand(30f, 20f, 1f, 0f);
		Hit();
		Walk("Horizontal", 1f, 1f);
		Assert.InRange(Player.MyPosition.x, 30.2f, 30.4f);
	}

	[Fact]
	public void ToolsWorkTheTilesAndHandsBreakABush()
	{
		Stand(20f, 17f, 0f, 1f);
		// Three bare-handed hits break the bush at (20, 18); three axe hits turn the tree tile at
		// (23, 16) to grass and drop wood.
		Hit(3);
		Assert.Null(At<ItemObject>(20f, 18f));
		Give(GameData.axe, 1);
		Stand(22f, 16f, 1f, 0f);
		Hit(3);
		Assert.Equal(TilesetHelpers.Grass, Tile(23, 16));
		Assert.Contains(Live<LootItem>(), l => l.asset == GameData.wood);
		Give(GameData.hoe, 1, 1);
		Stand(20f, 16f, 1f, 0f);
		Hit();
		Assert.Equal(TilesetHelpers.Tilled, Tile(21, 16));
		Give(GameData.seed, 2, 2);
		Hit();
		Give(GameData.waterBucket, 1, 3);
		Hit();
		Assert.True(At<PlantObject>(21f, 16f).Watered);
		Give(GameData.bucket, 1, 4);
		// The empty bucket used on the water facing down becomes a water bucket in hand.
		Stand(20f, 14.2f, 0f, -1f);
		Hit();
		Assert.Equal(GameData.waterBucket, Gc.hotkey.EquippedItem);
		Give(GameData.floorTile, 1, 5);
		Stand(30f, 16f, 1f, 0f);
		Hit();
		Assert.Equal(TilesetHelpers.WoodFloor, Tile(31, 16));
		play.NoExceptions();
	}

	[Fact]
	public void ASwordHitsTheBushItFaces()
	{
		Give(GameData.sword, 1);
		Stand(20f, 17f, 0f, 1f);
		Hit();
		Assert.Null(At<ItemObject>(20f, 18f));
	}

	[Fact]
	public void AHitThatOpensAPanelActsOnce()
	{
		Give(GameData.storageChest, 1);
		Stand(30f, 20f, 1f, 0f);
		Hit();
		// Selecting the empty hotbar slot 1 leaves the hand empty, so the hit opens the placed
		// chest. After the toggle and a second, no menu is open, so that one hit did not act
		// again.
		play.Call("HotKeySlot_1", "Select");
		Hit();
		Assert.True(Gc.hud.ui_Storage.Active);
		play.Call("Hud", "ToggleInventory");
		play.Wait(1f);
		Assert.False(Gc.hud.MenuActive);
	}

	[Fact]
	public void PlaceEatMountSummonAndShoot()
	{
		Give(GameData.craftTable, 1);
		Stand(30f, 20f, 1f, 0f);
		Hit();
		Assert.NotNull(At<CraftTable>(31f, 20f));
		Give(GameData.carrot, 2, 1);
		Stand(15f, 29f, 0f, -1f);
		Hit();
		// Eating takes one of the two carrots.
		Assert.Equal(1, Gc.hotkey.GetInventorySlot(1).Quantity);
		Give(GameData.horse, 1, 2);
		Hit();
		Assert.True(Player.mounted);
		Give(GameData.whistle, 1, 3);
		Hit();
		Assert.Single(Live<PetUnit>());
		Gc.equipment.EquipSlot(Gc.inventory.AddToInventory(GameData.arrow, 10, new ItemProperties()), 4);
		Give(GameData.bow, 1, 4);
		// The pet is killed before the archer is spawned three tiles to the right, so the arrow
		// shot from (15, 29) facing right must be what lowers its HP.
		Live<PetUnit>()[0].Dead(false);
		Unit archer = (Unit)Gc.map.SpawnUnit(18, 29, GameData.archer);
		Stand(15f, 29f, 1f, 0f);
		Hit();
		play.Wait(0.5f);
		Assert.True(archer.HP < GameData.archer.HP);
		play.NoExceptions();
	}

	/// <summary>
	/// Casts at the water, then tilts the device toward the bar's target (or to the end far from
	/// it) each frame until the fish is landed or gets away; the rod may be put away after the cast.
	/// </summary>
	void Fish(bool follow, bool putAway = false)
	{
		Give(GameData.fishingRod, 1);
		Stand(20f, 14.2f, 0f, -1f);
		Hit();
		if (putAway)
			play.Call("HotKeySlot_1", "Select");
		for (int i = 0; i < 3000 && Gc.fishing.Fishing; i++)
		{
			float gap = Gc.fishing.target.localPosition.x - Gc.fishing.ball.localPosition.x;
			// When following, tilt is half the gap clamped to ±1: a gap of 0.6 tilts 0.3, a gap of
			// 3 tilts 1. Otherwise the tilt pushes away from the target, toward -1 when it sits
			// right of centre. 3000 frames at 1/30 s cap a try at 100 s.
			Input.acceleration = new Vector3(follow ? Mathf.Clamp(gap * 0.5f, -1f, 1f) : (Gc.fishing.target.localPosition.x > 0f ? -1f : 1f), 0f, 0f);
			play.Wait(1f / 30f);
		}
		Input.acceleration = Vector3.zero;
	}

	[Fact]
	public void TiltingOntoTheTargetLandsTheFishAndOffItLetsItGo()
	{
		Fish(false);
		Assert.Contains("Message: The treasure unhooked..", play.Log.ToString());
		Assert.DoesNotContain(Live<LootItem>(), l => l.asset == GameData.fish);
		bool landed = false;
		// Landing is not certain on one try, so up to ten casts are made.
		for (int i = 0; i < 10 && !landed; i++)
		{
			Fish(true);
			landed = Live<LootItem>().Exists(l => l.asset == GameData.fish);
		}
		Assert.True(landed);
		System.Func<int> fish = () => Live<LootItem>().FindAll(l => l.asset == GameData.fish).Count;
		int before = fish();
		// putAway selects hotbar slot 1 after the cast; a fish must still land and fishing must
		// end.
		for (int i = 0; i < 10 && fish() == before; i++)
			Fish(true, true);
		Assert.True(fish() > before);
		Assert.False(Gc.fishing.Fishing);
		play.NoExceptions();
	}

	[Fact]
	public void TheWorldLives()
	{
		// The first floor's spawn is allowed six units for up to 60 s, then set back to 0 after
		// they are killed, so later spawns come only from the test.
		GameData.spawns.spawns[0].limit = 6;
		for (int i = 0; i < 60 && Live<Unit>().Count == 0; i++)
			play.Wait(1f);
		Assert.NotEmpty(Live<Unit>());
		foreach (Unit u in Live<Unit>())
			u.Dead(false);
		GameData.spawns.spawns[0].limit = 0;
		int hp = Player.HP;
		Gc.map.SpawnUnit(22, 16, GameData.slime);
		for (int i = 0; i < 50 && Player.HP == hp; i++)
			play.Wait(0.1f);
		Assert.True(Player.HP < hp);
		Assert.NotEmpty(Object.FindObjectsOfType<DamageText>());
		Unit burning = (Unit)Gc.map.SpawnUnit(30, 28, GameData.chicken);
		burning.AddStatusEffect(StatusEffect.Burning, 3, 2);
		play.Wait(3.5f);
		// The assertion expects the burning chicken to lose 6 HP in 3.5 s.
		Assert.Equal(GameData.chicken.HP - 6, burning.HP);
		NPCUnit merchant = (NPCUnit)Gc.map.SpawnUnit(30, 12, GameData.shopNpc);
		play.Wait(20f);
		Assert.True(merchant.IsStationed);
		merchant.Interact(null);
		Assert.True(Gc.hud.ui_IAP.Active);
	}

	[Fact]
	public void PlantsGrowMachinesWorkAndChestsOpen()
	{
		// One growth stage in seconds. Each of three rounds waters the plant and waits a stage
		// plus a second, which is expected to ripen it.
		float stage = GameData.seed.hoursPerStage * TimeController.Instance.HourInSeconds;
		int farming = 0;
		LevelController.onExpGain += (skill, current, max) => farming += skill == LevelSkills.Farming ? 1 : 0;
		Give(GameData.hoe, 1);
		Stand(33f, 20f, 1f, 0f);
		Hit();
		Give(GameData.seed, 1, 1);
		Hit();
		PlantObject plant = At<PlantObject>(34f, 20f);
		Give(GameData.sprinkler, 1, 2);
		Stand(33f, 21f, 1f, 0f);
		Hit();
		Assert.True(plant.Watered);
		for (int i = 0; i < 3; i++)
		{
			plant.Water();
			play.Wait(stage + 1f);
		}
		Assert.True(plant.Ripe);
		plant.Interact(null);
		Assert.Contains(Live<LootItem>(), l => l.asset == GameData.carrot);
		Give(GameData.feeder, 1, 3);
		Stand(29f, 22f, 1f, 0f);
		Hit();
		Give(GameData.carrot, 2, 4);
		Hit();
		Assert.True(At<FeederObject>(30f, 22f).HasFood);
		Give(GameData.incubator, 1, 5);
		Stand(25f, 22f, 1f, 0f);
		Hit();
		Give(GameData.egg, 1, 6);
		Hit();
		play.Wait(GameData.incubatorList.items[0].bakeHours * TimeController.Instance.HourInSeconds + 1f);
		At<Incubator>(26f, 22f).Interact(null);
		Assert.Single(Live<HatchedUnit>());
		// Three farming exp gains are expected by the time the egg has hatched.
		Assert.Equal(3, farming);
		play.Wait(8f);
		// Eight seconds later the hatched unit has laid an egg as loot.
		Assert.Contains(Live<LootItem>(), l => l.asset == GameData.egg);
		Give(GameData.adChest, 1, 7);
		Stand(21f, 28f, 1f, 0f);
		Hit();
		int gems = Gc.diamond.Count;
		At<AdChest>(22f, 28f).Interact(null);
		foreach (LootItem loot in Live<LootItem>())
			loot.Interact();
		Assert.True(Gc.diamond.Count > gems);
	}

	[Fact]
	public void StairsLeadDownToTheDarkCaveAndUp()
	{
		Stand(25f, 19f, 0f, 1f);
		Hit();
		// Hitting the stairs above (25, 19) goes down to floor 1 and puts the player on the cave
		// floor, where the surface bush at (20, 18) is gone. A second hit returns to floor 0.
		Assert.Equal(1, Gc.map.CurrentFloor);
		Assert.Equal(1, Player.CurrentFloor);
		Assert.Equal(TilesetHelpers.CaveFloor, Tile(25, 19));
		Assert.Null(At<ItemObject>(20f, 18f));
		play.Wait(1f);
		Assert.True(EngineHost.Find("FovController").GetComponent<SpriteRenderer>().enabled);
		Assert.Contains("Audio: music CaveMusic", play.Log.ToString());
		Hit();
		Assert.Equal(0, Gc.map.CurrentFloor);
		Assert.NotNull(At<ItemObject>(20f, 18f));
	}

	[Fact]
	public void TheWorldComesBackAfterTheMenu()
	{
		Give(GameData.hoe, 1);
		Stand(33f, 16f, 1f, 0f);
		Hit();
		Give(GameData.seed, 1, 1);
		Hit();
		Give(GameData.incubator, 1, 2);
		Stand(26f, 10f, 1f, 0f);
		Hit();
		Give(GameData.egg, 1, 3);
		Hit();
		Gc.map.SpawnUnit(24, 8, GameData.chicken);
		Stand(20f, 17f, 0f, 1f);
		Hit(3);
		Player.MyTransform.position = new Vector3(12f, 25f, 0f);
		Give(GameData.whistle, 1, 4);
		Hit();
		// The save is followed by a return to the menu and a restart of slot 0. The position,
		// tilled tile, plant, incubator, hatched unit, cut bush and pet must all come back.
		Gc.QuickSave(false);
		Gc.ReturnToMenu();
		play.StartSlot(0);
		Assert.Equal(new Vector2(12f, 25f), Player.MyPosition);
		Assert.Equal(TilesetHelpers.Tilled, Tile(34, 16));
		Assert.NotNull(At<PlantObject>(34f, 16f));
		Assert.NotNull(At<Incubator>(27f, 10f));
		Assert.Single(Live<HatchedUnit>());
		Assert.Null(At<ItemObject>(20f, 18f));
		Assert.NotNull(At<ItemObject>(14f, 18f));
		Assert.Single(Live<PetUnit>());
	}

	[Fact]
	public void TheDungeonSpawnsAndResetsWhenAllAreBack()
	{
		Transform fog = EngineHost.Find("StaticFogController").transform;
		// True while the player is inside the fog's square, half its x scale from its centre on
		// both axes: a scale of 10 covers 5 each way.
		System.Func<bool> fogged = () => Mathf.Max(Mathf.Abs(fog.position.x - Player.MyPosition.x), Mathf.Abs(fog.position.y - Player.MyPosition.y)) < fog.localScale.x / 2f;
		Assert.False(fogged());
		Gc.dungeonController.TurnOn();
		Gc.dungeonController.InitDungeon(0);
		// Starting the dungeon moves the player to (2, -38) under the fog with four units.
		Assert.Equal(new Vector2(2f, -38f), Player.MyPosition);
		Assert.True(fogged());
		Assert.Equal(4, Live<Unit>().Count);
		Player.MyTransform.position = new Vector3(20f, 16f, 0f);
		play.Wait(6f);
		Assert.Empty(Live<Unit>());
		int polls = 0;
		EngineHost.Find("PlayerDetector").GetComponent<PlayerDetector>().inDungeonWaitingArea += count => polls++;
		play.Wait(6f);
		// Back on the surface, the waiting-area event does not fire in six seconds.
		Assert.Equal(0, polls);
		for (int i = 0; i < 20; i++)
			Gc.level.GainExp((LevelSkills)(i % 4), 200);
		Assert.True(Gc.level.Level > 20);
		Gc.dungeonController.InitDungeon(0);
		// Above level 20, InitDungeon spawns nothing and leaves the player where it stands.
		Assert.Empty(Live<Unit>());
		Assert.Equal(new Vector2(20f, 16f), Player.MyPosition);
	}

	[Fact]
	public void DeathDropsTheItemsUnlessARingOfDeathIsWorn()
	{
		Give(GameData.sword, 1);
		Gc.inventory.AddToInventory(GameData.bed, 1);
		Gc.map.SpawnUnit(22, 16, GameData.slimeKing);
		Player.TakeDamage(1000, null, false, true);
		play.Wait(0.5f);
		Assert.True(Gc.hud.ui_Gameover.Active);
		// Death empties hotbar slot 0 and drops the sword as loot. Respawn clears the units and
		// restores the player at the start position with full HP.
		Assert.Null(Gc.hotkey.GetInventorySlot(0).item);
		Assert.Contains(Live<LootItem>(), l => l.asset == GameData.sword);
		Player.Respawn();
		Assert.Empty(Live<Unit>());
		Assert.Equal(Gc.map.StartPosition, Player.MyPosition);
		Assert.False(Gc.hud.ui_Gameover.Active);
		Assert.Equal(Player.MaxHP, Player.HP);
		Gc.equipment.EquipSlot(Gc.inventory.AddToInventory(GameData.ring, 1, new ItemProperties()), 2);
		Give(GameData.axe, 1, 1);
		Player.TakeDamage(1000, null, false, true);
		play.Wait(0.5f);
		// With the ring in equipment slot 2, the axe stays in hand through death, and afterwards
		// no DropProtect property is left in the equipment.
		Assert.Equal(GameData.axe, Gc.hotkey.GetInventorySlot(1).item);
		Assert.False(Player.EquipmentPropertiesContain(ItemProperty.DropProtect));
	}
}
