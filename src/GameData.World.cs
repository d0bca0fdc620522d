/*
 * Builds the world's data in code: resource assets, a tileset keyed by layout characters, two
 * floor layouts and a dungeon room, unit assets, per-floor spawn tables and the dungeon asset.
 * BuildWorld runs every step in a fixed order, and each step reads what an earlier one made:
 * TileOf needs the tileset and tileOfChar, Resource appends to resources, and units refer to
 * resources, items and each other. It also reads item assets and lists the other GameData part
 * fills (wood, arrow, itemList, incubatorList), so those must exist before it runs. BuildShop
 * writes shopNpc, so it can only run after BuildWorld.
 */
using System.Collections.Generic;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

public static partial class GameData
{
	public static Tileset tileset;
	/// <summary>
	/// One string array per floor, each string a row from the top and each character a key of
	/// tileOfChar.
	/// </summary>
	public static string[][] floorLayouts;
	/// <summary>
	/// Layout character to tile id; if a character is mapped twice the last TileOf call wins.
	/// </summary>
	public static Dictionary<char, int> tileOfChar;
	public static ResourceAsset tree, rock, caveRock, bush, tallGrass, fishWater, noFishWater, stall, arenaMaster, stairsUp;
	public static ItemAsset stairsDown;
	public static ResourceAssetList resourceList;
	public static UnitAsset slime, archer, necromancer, slimeKing, chicken;
	public static PetUnitAsset wolf;
	/// <summary>
	/// Null until BuildWorld runs; BuildShop sets shopNpc.shop and quest, so it needs this built
	/// first.
	/// </summary>
	public static NPCAsset scribe, shopNpc;
	public static UnitAssetList unitList;
	public static AmmoAssetList ammoList;
	public static WorldSpawnAsset spawns;
	public static DungeonAsset dungeon;
	public static string[] dungeonLayout;

	/// <summary>
	/// Each asset made by Resource lands here so BuildWorld can copy them into resourceList.
	/// </summary>
	static List<ResourceAsset> resources;

	/// <summary>
	/// A resource of the world, dropping drops.
	/// </summary>
	static ResourceAsset Resource(int id, string title, int hp, params ItemDrop[] drops)
	{
		ResourceAsset r = ScriptableObject.CreateInstance<ResourceAsset>();
		r.name = title;
		r.id = id;
		r.titleKey = title;
		r.sprite = GameStart.Blank(title);
		r.HP = hp;
		r.drops = drops;
		r.CanSell = false;
		// Registering here is the only way a resource reaches resourceList in this file.
		resources.Add(r);
		return r;
	}

	static T Unit<T>(int id, string title, int hp, int damage, float speed, float sight, float range, int despawn, params ItemDrop[] drops) where T : UnitAsset
	{
		T u = Make<T>(id, title);
		u.HP = hp;
		u.Damage = damage;
		u.MoveSpeed = speed;
		u.sightRange = sight;
		u.AttackRange = range;
		u.DespawnTimer = despawn;
		u.drops = drops;
		// Exp is half the HP by integer division: Slime's 10 HP gives 5, Goblin Archer's 8 gives
		// 4, the Slime King's 60 gives 30.
		u.Exp = hp / 2;
		// One bit per layer index; the wolf, chicken and merchant replace this default after
		// creation.
		u.attackLayers = (1 << Definitions.kPlayerLayer) | (1 << Definitions.kPetLayer);
		return u;
	}

	/// <summary>
	/// A tile of the tileset, with its parameters in pairs of name and value.
	/// </summary>
	static void TileOf(char c, int id, bool walkable, params object[] parameters)
	{
		// Pads Tiles until index id exists, so ids may be set in any order; ids never passed here
		// stay as default tiles.
		while (tileset.Tiles.Count <= id)
			tileset.Tiles.Add(new Tile());
		Tile tile = tileset.Tiles[id];
		tile.paramContainer.AddParam(Definitions.kTileWalkable, walkable);
		// What units may not walk on stops bodies too, but for water, which the player wades.
		tile.collData.type = walkable || TilesetHelpers.IsWater(id) ? eTileCollider.None : eTileCollider.Full;
		// Parameters are read two at a time as a string name and its value, e.g. kTileHoe then
		// dirt.
		for (int i = 0; i < parameters.Length; i += 2)
			tile.paramContainer.AddParam((string)parameters[i], parameters[i + 1]);
		tileOfChar[c] = id;
	}

	/// <summary>
	/// Packs one floor's spawn limit with its day and night ItemDrop lists.
	/// </summary>
	static WorldSpawnAsset.FloorSpawn FloorSpawn(int limit, ItemDrop[] day, ItemDrop[] night)
	{
		WorldSpawnAsset.FloorSpawn floor = new WorldSpawnAsset.FloorSpawn();
		floor.limit = limit;
		floor.day = day;
		floor.night = night;
		return floor;
	}

	/// <summary>
	/// Tiles, floors, resources, units, spawns and the dungeon.
	/// </summary>
	public static void BuildWorld()
	{
		// Must be a new list before the first Resource call below, which appends to it.
		resources = new List<ResourceAsset>();
		tree = Resource(300, "Tree", 3, Drop(wood, 1f, 2, 3));
		rock = Resource(301, "Rock", 3, Drop(stone, 1f, 1, 2));
		caveRock = Resource(302, "Cave Rock", 4, Drop(stone, 1f, 1, 2), Drop(diamond, 0.05f));
		bush = Resource(303, "Bush", 3, Drop(wood, 1f), Drop(carrot, 0.5f));
		bush.shakeOnTouch = true;
		// Only the bush shakes on touch, and only for the player layer's bit.
		bush.shakeOnTouchLayers = 1 << Definitions.kPlayerLayer;
		tallGrass = Resource(304, "Tall Grass", 1, Drop(seed, 0.3f));
		fishWater = Resource(305, "Fishing Water", 1, Drop(fish, 1f));
		noFishWater = Resource(306, "Murky Water", 1, Drop(wood, 0.2f), Drop(copper, 0.2f, 1, 5));
		stall = Resource(307, "Market Stall", 100);
		arenaMaster = Resource(308, "Arena Master", 100);
		stairsUp = Resource(311, "Stairs Up", 100);
		// A positive LightRadius also means ammo with deathOnCollision, if this object sits on the
		// attackable object layer, passes it instead of ending there.
		stairsUp.LightRadius = 3;
		// An ItemAsset rather than a resource, so it is not in resources or resourceList.
		stairsDown = Make<ItemAsset>(310, "Stairs Down", 10, 10);
		stairsDown.placeable = true;
		stairsDown.HP = 100;
		stairsDown.useSound = Sfx.dig;
		// Rebuilt after stairsDown is made so itemList.items matches items at this point.
		itemList.items = items.ToArray();
		resourceList = ScriptableObject.CreateInstance<ResourceAssetList>();
		// Copied after every Resource call above; a resource made later would be missing from this
		// array.
		resourceList.items = resources.ToArray();

		tileset = ScriptableObject.CreateInstance<Tileset>();
		tileOfChar = new Dictionary<char, int>();
		// The target tile of every hoe parameter below.
		int dirt = TilesetHelpers.Dirt;
		TileOf('.', TilesetHelpers.Grass, true, Definitions.kTileHoe, dirt);
		TileOf('d', dirt, true, Definitions.kTileHoe, dirt);
		TileOf('t', TilesetHelpers.Tilled, true, Definitions.kTileHoe, dirt);
		TileOf('s', TilesetHelpers.Sand, true, Definitions.kTileHoe, dirt);
		// Not walkable, but TileOf gives it no collider when TilesetHelpers.IsWater counts its id.
		TileOf('~', TilesetHelpers.Water, false, Definitions.kTileToAsset, fishWater);
		TileOf('%', TilesetHelpers.Swamp, false);
		// The hp of 3 here repeats the tree's HP from Resource; the rock (3) and cave rock (4)
		// repeat theirs too, so changing one side alone makes them disagree.
		TileOf('T', TilesetHelpers.Tree, false, Definitions.kTileAxe, TilesetHelpers.Grass, Definitions.kTileToAsset, tree, "hp", 3);
		TileOf('R', TilesetHelpers.Rock, false, Definitions.kTilePick, TilesetHelpers.Grass, Definitions.kTileToAsset, rock, "hp", 3);
		TileOf(',', TilesetHelpers.TallGrass, true, Definitions.kTileInteract, TilesetHelpers.Grass, Definitions.kTileToAsset, tallGrass, Definitions.kTileHoe, dirt);
		TileOf('f', TilesetHelpers.WoodFloor, true, Definitions.kTileHoe, dirt, Definitions.kTileToAsset, floorTile);
		TileOf('w', TilesetHelpers.WoodWall, false, Definitions.kTileAxe, dirt, Definitions.kTileToAsset, wallTile, "hp", 2);
		TileOf('_', TilesetHelpers.CaveFloor, true);
		TileOf('#', TilesetHelpers.CaveWall, false, Definitions.kTilePick, TilesetHelpers.CaveFloor, Definitions.kTileToAsset, caveRock, "hp", 4);
		// Tiles that only stand for an asset take ids CaveWall + 1 to + 5; a helper id equal to
		// one of these would share a tile and collect both sets of parameters.
		TileOf('b', TilesetHelpers.CaveWall + 1, true, Definitions.kTileToAsset, bush, Definitions.kTileInteract, TilesetHelpers.Grass);
		TileOf('D', TilesetHelpers.CaveWall + 2, true, Definitions.kTileToAsset, stairsDown, Definitions.kTileInteract, TilesetHelpers.Grass);
		// Interacting leaves cave floor here, where the surface tiles above leave grass.
		TileOf('U', TilesetHelpers.CaveWall + 3, true, Definitions.kTileToAsset, stairsUp, Definitions.kTileInteract, TilesetHelpers.CaveFloor);
		TileOf('M', TilesetHelpers.CaveWall + 4, true, Definitions.kTileToAsset, stall, Definitions.kTileInteract, TilesetHelpers.Grass);
		TileOf('A', TilesetHelpers.CaveWall + 5, true, Definitions.kTileToAsset, arenaMaster, Definitions.kTileInteract, TilesetHelpers.Grass);
		// Gives these item assets the tile id they fill, the same ids whose f and w tiles point
		// back to floorTile and wallTile.
		floorTile.fillType = TilesetHelpers.WoodFloor;
		wallTile.fillType = TilesetHelpers.WoodWall;
		swampBucket.fillType = TilesetHelpers.Swamp;

		// Rows from the top; the surface starts the player at (20, 16), the cave's stairs up stand
		// under the surface's stairs down at (25, 20).
		floorLayouts = new string[][] {
			new string[] {
				"TTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTT",
				"T......................................T",
				"T......................................T",
				"T...TTTTTTT..................RRRRRR....T",
				"T...TTTTTTT..................RRRRRR....T",
				"T...TT...TT..................RRRRRR....T",
				"T...TT...TT..................RRRRRR....T",
				"T...TT...TT.A................RRRRRR....T",
				"T...TT...TT..................RRRRRR....T",
				"T...TT...TT............................T",
				"T...TT...TT............................T",
				"T...TTTTTTT....M.........D.............T",
				"T...TTTTTTT............................T",
				"T.............b.....b...,,,,...........T",
				"T.......................,,,,...........T",
				"T...........,,,..R.....T...............T",
				"T...........,,,........................T",
				"T...........,,,............b...........T",
				"T...........,,,.s~~~~~~~s..............T",
				"T..sssssssssss..s~~~~~~~s..............T",
				"T..s~~~~~~~~~s..s~~~~~~~s..............T",
				"T..s~~~~~~~~~s..s~~~~~~~s..............T",
				"T..s~~~~~~~~~s..sssssssss..............T",
				"T..s~~~~~~~~~s.........................T",
				"T..s~~~~~~~~~s...............%%%%%%%...T",
				"T..s~~~~~~~~~s...............%%%%%%%...T",
				"T..s~~~~~~~~~s...............%%%%%%%...T",
				"T..s~~~~~~~~~s...............%%%%%%%...T",
				"T..sssssssssss...............%%%%%%%...T",
				"T......................................T",
				"T......................................T",
				"TTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTT" },
			new string[] {
				"########################################",
				"########################################",
				"########################################",
				"########################################",
				"###################_______________######",
				"###################_______________######",
				"###################_______________######",
				"###################_________##____######",
				"###################_______________######",
				"###################_______________######",
				"###################_______________######",
				"###################______U________######",
				"########__________________________######",
				"########__________________________######",
				"########__________________________######",
				"#####_________________##__________######",
				"#####________######_______________######",
				"#####________######_______________######",
				"#####________######_______________######",
				"#####________###########################",
				"#####____~~~_###########################",
				"#####____~~~_###########################",
				"#####____~~~_###########################",
				"#####________###########################",
				"########################################",
				"########################################",
				"########################################",
				"########################################",
				"########################################",
				"########################################",
				"########################################",
				"########################################" } };
		// A 20 by 12 room of cave floor ringed by cave wall.
		dungeonLayout = new string[] {
			"####################",
			"#__________________#",
			"#__________________#",
			"#__________________#",
			"#__________________#",
			"#__________________#",
			"#__________________#",
			"#__________________#",
			"#__________________#",
			"#__________________#",
			"#__________________#",
			"####################" };

		// After the title Unit takes HP, damage, move speed, sight, attack range and despawn, in
		// that order.
		slime = Unit<UnitAsset>(400, "Slime", 10, 3, 1.5f, 5f, 0.8f, 60, Drop(copper, 1f, 1, 5));
		// Gets arrow as its ammoAsset, the same asset listed in ammoList below.
		archer = Unit<UnitAsset>(401, "Goblin Archer", 8, 2, 1.5f, 6f, 4f, 60, Drop(arrow, 0.5f, 1, 3), Drop(copper, 1f, 2, 6));
		archer.ammoAsset = arrow;
		archer.AttackCoolDown = 2f;
		necromancer = Unit<UnitAsset>(402, "Necromancer", 15, 2, 1.2f, 6f, 0.8f, 90, Drop(silver, 1f), Drop(recipePage, 0.3f));
		necromancer.SummonInterval = 3;
		necromancer.SummonChance = 0.5f;
		// Refers to slime, so slime must be made before the necromancer.
		necromancer.summonUnit = slime;
		necromancer.SummonCount = 2;
		necromancer.summonSound = Sfx.magic;
		// Despawn 0 and Unique, with 60 HP for 30 Exp.
		slimeKing = Unit<UnitAsset>(403, "Slime King", 60, 6, 1.2f, 8f, 1f, 0, Drop(gold, 1f), Drop(diamond, 1f, 1, 3));
		slimeKing.Unique = true;
		wolf = Unit<PetUnitAsset>(404, "Wolf", 30, 3, 2.5f, 5f, 0.8f, 0);
		// Attacks only the enemy layer; whistle.toSummon below needs the wolf made first.
		wolf.attackLayers = 1 << Definitions.kEnemyLayer;
		chicken = Unit<UnitAsset>(405, "Chicken", 10, 0, 1f, 8f, 0.8f, 0, Drop(egg, 1f));
		// Damage 0 and a target mask of attackable objects only.
		chicken.attackLayers = 1 << Definitions.kAttackableObjectLayer;
		scribe = Unit<NPCAsset>(406, "Scribe", 50, 0, 1f, 5f, 1f, 0);
		scribe.wantBubble = recipePage.sprite;
		scribe.Unique = true;
		// Its station is the stall resource made above; BuildShop later sets its shop and quest.
		shopNpc = Unit<NPCAsset>(407, "Merchant", 50, 0, 1.5f, 30f, 1.2f, 120);
		shopNpc.station = stall;
		shopNpc.wantBubble = GameStart.Blank("Coin Bubble");
		shopNpc.attackLayers = 1 << Definitions.kAttackableObjectLayer;
		shopNpc.Unique = true;
		unitList = ScriptableObject.CreateInstance<UnitAssetList>();
		unitList.items = new UnitAsset[] { slime, archer, necromancer, slimeKing, wolf, chicken, scribe, shopNpc };
		ammoList = ScriptableObject.CreateInstance<AmmoAssetList>();
		// Both ammo assets come from the item part of GameData.
		ammoList.items = new AmmoAsset[] { arrow, magicBolt };

		whistle.toSummon = wolf;
		// Index 0 of the incubator list must exist; its recipe now yields chickens after 2
		// bakeHours.
		incubatorList.items[0].productAsset = chicken;
		incubatorList.items[0].bakeHours = 2;

		spawns = ScriptableObject.CreateInstance<WorldSpawnAsset>();
		// Listed in the same order as floorLayouts: the first has a limit of 6 with merchant,
		// scribe and chicken only by day, the second a limit of 8 with the same list day and
		// night.
		spawns.spawns = new WorldSpawnAsset.FloorSpawn[] {
			FloorSpawn(6, new ItemDrop[] { Drop(slime, 0.6f), Drop(archer, 0.4f), Drop(shopNpc, 0.5f), Drop(scribe, 0.5f), Drop(chicken, 0.5f) },
				new ItemDrop[] { Drop(slime, 0.8f), Drop(archer, 0.6f), Drop(necromancer, 0.5f) }),
			FloorSpawn(8, new ItemDrop[] { Drop(slime, 0.8f), Drop(archer, 0.6f), Drop(necromancer, 0.4f) },
				new ItemDrop[] { Drop(slime, 0.8f), Drop(archer, 0.6f), Drop(necromancer, 0.4f) }) };

		// Roll draws from these arrays, so each needs at least one entry for any roll with a count
		// above 0.
		dungeon = ScriptableObject.CreateInstance<DungeonAsset>();
		dungeon.MinLevel = 1;
		dungeon.MaxLevel = 20;
		dungeon.music = Music.CaveMusic;
		dungeon.units = new ObjectAsset[] { slime, archer };
		dungeon.miniBosses = new ObjectAsset[] { necromancer };
		dungeon.bosses = new ObjectAsset[] { slimeKing };
		dungeon.treasures = new ObjectAsset[] { lockedChest };
	}
}
