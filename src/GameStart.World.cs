using UnityEngine;
using CreativeSpore.SuperTilemapEditor;
using TMPro;

public static partial class GameStart
{
	static Transform worldPrefabs;

	/// <summary>
	/// The world: map (floors, world state), camera, player prefab, unit, object, loot and ammo
	/// prefabs and their pools, fog and field of view, weather, dungeon.
	/// </summary>
	static void BuildWorld(GameController gc)
	{
		worldPrefabs = new GameObject("Resources").transform;
		worldPrefabs.gameObject.SetActive(false);
		GameObject root = new GameObject("Map");
		root.SetActive(false);

		Tilemap[] floors = new Tilemap[GameData.floorLayouts.Length];
		for (int f = 0; f < floors.Length; f++)
			floors[f] = Tiles("Floor" + f, root.transform, GameData.floorLayouts[f]);
		gc.map = root.AddComponent<MapController>();
		Set(gc.map, "floors", floors);
		Set(gc.map, "lootPrefab", WorldPrefab<LootItem>("LootItem", null, Definitions.kItemLayer, 0.3f, true).gameObject);
		Set(gc.map, "startPosition", new Vector2(20f, 16f));
		Set(gc.map, "stairsUp", GameData.stairsUp);
		Set(gc.map, "stairsDown", GameData.stairsDown);

		gc.world = root.AddComponent<WorldStateController>();
		gc.world.spawnAssetList = GameData.spawns;
		gc.world.itemAssetList = GameData.itemList;
		gc.world.resourceAssetList = GameData.resourceList;
		gc.world.unitAssetList = GameData.unitList;
		gc.world.ammoAssetList = GameData.ammoList;
		Set(gc.world, "bed", GameData.bed);
		Set(gc.fishing, "noFishWater", GameData.noFishWater);

		GameObject cam = new GameObject("Main Camera");
		cam.SetActive(false);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		gc.camera = cam.AddComponent<CameraController>();

		Fog<FovController>("FovController", root.transform, 256);
		WeatherController weather = Node("Weather", root.transform).AddComponent<WeatherController>();
		GameObject fog = Node("Fog", weather.transform);
		GameObject rain = Node("Rain", weather.transform);
		fog.SetActive(false);
		rain.SetActive(false);
		Set(weather, "fog", fog);
		Set(weather, "rain", rain);

		BuildPlayer(gc);
		BuildUnits();
		BuildObjects();
		BuildDungeon(gc, root.transform);

		DamageText text = Node("DamageText", worldPrefabs).AddComponent<DamageText>();
		Fill(text);
		FastPoolManager.GetPool(Definitions.kDmgTextPoolId, text.gameObject);
	}

	/// <summary>
	/// A tilemap of the world's tileset laid out from rows of layout characters, top row first.
	/// </summary>
	static Tilemap Tiles(string name, Transform parent, string[] rows)
	{
		Tilemap map = Node(name, parent).AddComponent<Tilemap>();
		// Cells are centred on whole world positions, as the map code reads them.
		map.transform.localPosition = new Vector3(-0.5f, -0.5f, 0f);
		map.Tileset = GameData.tileset;
		map.SetMapBounds(rows[0].Length, rows.Length);
		for (int r = 0; r < rows.Length; r++)
			for (int x = 0; x < rows[r].Length; x++)
				map.SetTileData(x, rows.Length - 1 - r, (uint)GameData.tileOfChar[rows[r][x]]);
		return map;
	}

	/// <summary>
	/// A fog overlay: a sprite over the world drawn from the controller's texture.
	/// </summary>
	static T Fog<T>(string name, Transform parent, int size) where T : Component
	{
		GameObject go = Node(name, parent);
		go.AddComponent<SpriteRenderer>();
		go.transform.localScale = new Vector3(size / 2f, size / 2f, 1f);
		go.transform.position = new Vector3(size / 4f - 0.5f, size / 4f - 0.5f, -1f);
		T fog = go.AddComponent<T>();
		Set(fog, "_fogOfWarColor", new Color(0f, 0f, 0f, 0.9f));
		Set(fog, "_textureSize", size);
		return fog;
	}

	/// <summary>
	/// A world prefab: the component with a collider of radius on layer and a sprite child, its
	/// asset (whose prefab it becomes) set; units, the player and ammo move by a body.
	/// </summary>
	static T WorldPrefab<T>(string name, ObjectAsset asset, int layer, float radius, bool trigger = false) where T : Objects
	{
		GameObject go = Node(name, worldPrefabs);
		go.layer = layer;
		if (typeof(UnitBody).IsAssignableFrom(typeof(T)) || typeof(Ammo).IsAssignableFrom(typeof(T)))
		{
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.isKinematic = trigger;
			// Units stop soon after they stop pushing, as against the ground.
			if (typeof(Unit).IsAssignableFrom(typeof(T)))
				body.drag = 10f;
		}
		CircleCollider2D col = go.AddComponent<CircleCollider2D>();
		col.radius = radius;
		col.isTrigger = trigger;
		go.AddComponent<PhotonView>();
		GameObject sprite = Node("Sprite", go.transform);
		SpriteRenderer renderer = sprite.AddComponent<SpriteRenderer>();
		T obj = go.AddComponent<T>();
		obj.asset = asset;
		Set(obj, "spriteTransform", sprite.transform);
		Set(obj, "sprite", renderer);
		if (asset != null)
		{
			asset.prefab = go;
			renderer.sprite = asset.sprite;
		}
		return obj;
	}

	static void BuildPlayer(GameController gc)
	{
		PlayerController player = WorldPrefab<PlayerController>("Player", GameData.player, Definitions.kPlayerLayer, 0.3f);
		GameData.player.prefab = null;
		GameObject go = player.gameObject;
		go.tag = "Player";
		Transform body = go.transform.Find("Sprite");
		Fill(player, body);
		PlayerMovement movement = go.AddComponent<PlayerMovement>();
		Set(movement, "anim", body.gameObject.AddComponent<Animator>());
		Set(movement, "shadowSprite", Node("Shadow", go.transform).AddComponent<SpriteRenderer>());
		Set(movement, "legsSprite", new SpriteRenderer[] { Node("Leg0", body).AddComponent<SpriteRenderer>(), Node("Leg1", body).AddComponent<SpriteRenderer>() });
		Set(movement, "mountAnim", Node("Mount", go.transform).AddComponent<Animator>());

		PlayerWeapon weapon = Node("Weapon", go.transform).AddComponent<PlayerWeapon>();
		Transform spriteTransform = Node("weaponSpriteTransform", weapon.transform).transform;
		Transform actual = Node("actualWeaponSpriteTransform", spriteTransform).transform;
		Set(weapon, "weaponSpriteTransform", spriteTransform);
		Set(weapon, "actualWeaponSpriteTransform", actual);
		Set(weapon, "sprite", actual.gameObject.AddComponent<SpriteRenderer>());
		Set(weapon, "armSprite", Blank("Arm"));
		Transform action = Node("actionSpot", weapon.transform).transform;
		// The pivot turns a quarter turn ahead of the facing, so one tile ahead lies along (1, 1).
		action.localPosition = new Vector3(0.7071f, 0.7071f, 0f);
		Set(weapon, "actionSpot", action);
		Fill(weapon);
		weapon.enemyMask = (1 << Definitions.kEnemyLayer) | (1 << Definitions.kItemLayer) | (1 << Definitions.kAttackableObjectLayer)
			| (1 << Definitions.kNPCLayer) | (1 << Definitions.kPlayerLayer);
		Set(movement, "myWeapon", weapon);
		gc.playerPrefab = go;
	}

	/// <summary>
	/// A unit prefab of T on layer, with an animator and, when given, a skill.
	/// </summary>
	static T UnitPrefab<T>(UnitAsset asset, int layer) where T : Unit
	{
		T unit = WorldPrefab<T>(asset.titleKey, asset, layer, 0.4f);
		Set(unit, "anim", unit.gameObject.AddComponent<Animator>());
		Fill(unit);
		return unit;
	}

	static void BuildUnits()
	{
		UnitPrefab<Unit>(GameData.slime, Definitions.kEnemyLayer).gameObject.AddComponent<JumpAttackSkill>();
		UnitPrefab<Unit>(GameData.slimeKing, Definitions.kEnemyLayer).gameObject.AddComponent<RushAttackSkill>();
		UnitPrefab<RangedUnit>(GameData.archer, Definitions.kEnemyLayer);
		UnitPrefab<SummonerUnit>(GameData.necromancer, Definitions.kEnemyLayer).gameObject.AddComponent<RushAttackSkill>();
		UnitPrefab<PetUnit>(GameData.wolf, Definitions.kPetLayer);
		UnitPrefab<HatchedUnit>(GameData.chicken, Definitions.kNPCLayer);
		UnitPrefab<NPCScribe>(GameData.scribe, Definitions.kNPCLayer);
		UnitPrefab<NPCUnit>(GameData.shopNpc, Definitions.kNPCLayer);

		WorldPrefab<Ammo>("Arrow", GameData.arrow, Definitions.kAmmoLayer, 0.15f, true);
		WorldPrefab<MagicAmmo>("MagicBolt", GameData.magicBolt, Definitions.kAmmoLayer, 0.2f, true);
	}

	static void BuildObjects()
	{
		int layer = Definitions.kAttackableObjectLayer;
		WorldPrefab<ItemObject>("Bush", GameData.bush, layer, 0.4f, true);
		WorldPrefab<HoleDown>("StairsDown", GameData.stairsDown, layer, 0.4f).down = true;
		WorldPrefab<HoleDown>("StairsUp", GameData.stairsUp, layer, 0.4f);
		WorldPrefab<PlacableObject>("MarketStall", GameData.stall, layer, 0.4f);
		WorldPrefab<PVPArenaMaster>("ArenaMaster", GameData.arenaMaster, Definitions.kNPCLayer, 0.4f);
		WorldPrefab<PlacableObject>("Bed", GameData.bed, layer, 0.4f);
		WorldPrefab<PlacableObject>("StorageChest", GameData.storageChest, layer, 0.4f);
		WorldPrefab<PlacableObject>("Sprinkler", GameData.sprinkler, layer, 0.4f);
		WorldPrefab<ResurrectionStone>("ResurrectionStone", GameData.resStone, layer, 0.4f);
		WorldPrefab<FeederObject>("Feeder", GameData.feeder, layer, 0.4f);
		WorldPrefab<CraftTable>("CraftTable", GameData.craftTable, layer, 0.4f);
		WorldPrefab<AdChest>("AdChest", GameData.adChest, layer, 0.4f);
		WorldPrefab<PlantObject>("Plant", GameData.seed, layer, 0.4f);
		Fill(WorldPrefab<Incubator>("Incubator", GameData.incubator, layer, 0.4f));
	}

	/// <summary>
	/// The dungeon beside the map (south of it, out of the floors' grid): its controller with the
	/// waiting area at the map's start, and one instance with its spawn points, tilemap and static fog.
	/// </summary>
	static void BuildDungeon(GameController gc, Transform parent)
	{
		GameObject go = Node("DungeonController", parent);
		go.AddComponent<PhotonView>();
		gc.dungeonController = go.AddComponent<DungeonController>();
		PlayerDetector detector = Node("PlayerDetector", go.transform).AddComponent<PlayerDetector>();
		detector.transform.position = new Vector3(20f, 16f, 0f);
		GameObject content = Node("DungeonContent", go.transform);
		GameObject instance = Node("Dungeon0", content.transform);
		instance.transform.position = new Vector3(0f, -40f, 0f);
		Fog<StaticFogController>("StaticFogController", parent, 64).transform.position += instance.transform.position;
		DungeonInstanceController dungeon = instance.AddComponent<DungeonInstanceController>();
		Set(dungeon, "asset", GameData.dungeon);
		Set(dungeon, "map", Tiles("Tilemap", instance.transform, GameData.dungeonLayout));
		Set(dungeon, "spawns", Points("spawns", instance.transform, 4, 5, 12, 7));
		Set(dungeon, "miniBosses", Points("miniBosses", instance.transform, 14, 8));
		Set(dungeon, "boss", Points("boss", instance.transform, 17, 5));
		Set(dungeon, "treasures", Points("treasures", instance.transform, 18, 9));
		GameObject spawnPoint = Node("spawnPoint", instance.transform);
		spawnPoint.transform.localPosition = new Vector3(2f, 2f, 0f);
		Set(dungeon, "spawnPoint", spawnPoint);
		Set(dungeon, "lightSource", Points("lightSource", instance.transform, 5, 5, 15, 5));
		Set(gc.dungeonController, "dungeonContent", content);
		Set(gc.dungeonController, "dungeonInstances", new GameObject[] { instance });
		Set(gc.dungeonController, "playerDetector", detector);
	}

	/// <summary>
	/// A node with a child at each pair of local coordinates.
	/// </summary>
	static GameObject Points(string name, Transform parent, params int[] xy)
	{
		GameObject node = Node(name, parent);
		for (int i = 0; i + 1 < xy.Length; i += 2)
			Node(name + i / 2, node.transform).transform.localPosition = new Vector3(xy[i], xy[i + 1], 0f);
		return node;
	}
}
