using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's data in its plainest form: the assets the editor would have held, made in code.
/// BuildItems makes the items, recipes, skill tables, prize wheel, tutorials and player looks;
/// BuildWorld and BuildShop add the world's and the shop's assets and patch their references in.
/// </summary>
public static partial class GameData
{
	public static ItemAssetList itemList;
	public static CraftingRecipeAssetList craftingList;
	public static CustomCraftingRecipeAssetList tableList;
	public static CraftingRecipeAssetList incubatorList;
	public static AllCraftAssetList allRecipes;
	public static SkillLevelAsset[] skills;
	public static GiftsSpinnerAsset spinner;
	public static TutorialAsset[] tutorials;
	public static TutorialAsset noTutorial;
	public static PlayerAsset player;

	public static ItemAsset copper, silver, gold, diamond, wood, stone, recipePage, bed, resStone;
	public static FoodAsset fish, carrot;
	public static StatsFoodAsset stew;
	public static MedKitAsset medKit;
	public static ToolAsset axe, pickaxe, hoe, shovel, waterBucket;
	public static FishingRodAsset fishingRod;
	public static WaterBucketAsset bucket;
	public static TileAsset floorTile, swampBucket;
	public static WallTileAsset wallTile;
	public static WeaponAsset sword, bow, staff;
	public static AmmoAsset arrow, magicBolt;
	public static HelmetAsset helmet;
	public static ArmorAsset armor;
	public static AccessoryAsset ring, shield;
	public static ItemAsset enchantWeapon, enchantArmor, fireScroll, immunePoison, repairKit;
	public static TreasureKeyAsset key;
	public static LockedTreasureAsset lockedChest;
	public static PlantAsset seed;
	public static FeederAsset feeder;
	public static MachineAsset incubator, craftTable;
	public static ItemAsset egg;
	public static StorageAsset storageChest;
	public static ResourceAsset adChest;
	public static SprinklerAsset sprinkler;
	public static MountAsset horse;
	public static SummonerAsset whistle;

	static List<ItemAsset> items;
	static List<CraftingRecipeAsset> recipes;

	/// <summary>
	/// A new asset of type T with its id, title key and placeholder sprite; items join the item list.
	/// </summary>
	public static T Make<T>(int id, string title, int sellValue = 0, int stackSize = 1) where T : ObjectAsset
	{
		T asset = ScriptableObject.CreateInstance<T>();
		asset.name = title;
		asset.id = id;
		asset.titleKey = title;
		asset.sprite = GameStart.Blank(title);
		asset.SellValue = sellValue;
		asset.CanSell = sellValue > 0;
		asset.stackable = stackSize > 1;
		asset.stackSize = stackSize;
		if (asset is ItemAsset)
			items.Add(asset as ItemAsset);
		return asset;
	}

	static T Tool<T>(int id, string title, ToolAsset.ToolType type, int power, int hp, Sfx sound) where T : ToolAsset
	{
		T tool = Make<T>(id, title, 20);
		tool.toolType = type;
		tool.Power = power;
		tool.HP = hp;
		tool.Damage = 2;
		tool.useSound = sound;
		// The hit point lies ahead as the action spot does: along (1, 1) on the turned pivot.
		tool.colliderOffset = new Vector3(0.3f, 0.3f, 0f) * 0.7071f;
		return tool;
	}

	static ItemAsset Scroll(int id, string title, ScrollProperty property)
	{
		ItemAsset scroll = Make<ItemAsset>(id, title, 50, 10);
		scroll.scrollProperty = property;
		scroll.useSound = Sfx.magicFertilizer;
		return scroll;
	}

	static T Placeable<T>(int id, string title, int hp) where T : ItemAsset
	{
		T asset = Make<T>(id, title, 10, 10);
		asset.placeable = true;
		asset.HP = hp;
		asset.useSound = Sfx.footsteps;
		return asset;
	}

	/// <summary>
	/// A recipe of count product from pairs of item and quantity.
	/// </summary>
	public static T Recipe<T>(int id, ObjectAsset product, int count, int level, params object[] required) where T : CraftingRecipeAsset
	{
		T recipe = ScriptableObject.CreateInstance<T>();
		recipe.name = product.titleKey;
		recipe.Id = id;
		recipe.productAsset = product;
		recipe.Quantity = count;
		recipe.LevelRequired = level;
		recipe.required = Requirements(required);
		recipes.Add(recipe);
		return recipe;
	}

	/// <summary>
	/// Item requirements from pairs of item and quantity.
	/// </summary>
	static ItemRequirement[] Requirements(object[] pairs)
	{
		ItemRequirement[] required = new ItemRequirement[pairs.Length / 2];
		for (int i = 0; i < required.Length; i++)
		{
			required[i].item = (ObjectAsset)pairs[2 * i];
			required[i].quantity = (int)pairs[2 * i + 1];
		}
		return required;
	}

	static T List<T>(params CraftingRecipeAsset[] list) where T : CraftingRecipeAssetList
	{
		T assetList = ScriptableObject.CreateInstance<T>();
		assetList.items = list;
		return assetList;
	}

	public static ItemDrop Drop(ObjectAsset item, float chance, int min = 1, int max = 1)
	{
		ItemDrop drop = new ItemDrop();
		drop.item = item;
		drop.chance = chance;
		drop.always = chance >= 1f;
		drop.minQty = min;
		drop.maxQty = max;
		return drop;
	}

	public static void BuildItems()
	{
		items = new List<ItemAsset>();
		recipes = new List<CraftingRecipeAsset>();

		copper = Make<ItemAsset>(1, "Copper Coin", 1, 999);
		silver = Make<ItemAsset>(2, "Silver Coin", 100, 999);
		gold = Make<ItemAsset>(3, "Gold Coin", 10000, 999);
		diamond = Make<ItemAsset>(4, "Diamond", 0, 999);
		wood = Make<ItemAsset>(10, "Wood", 2, 99);
		stone = Make<ItemAsset>(11, "Stone", 2, 99);
		fish = Make<FoodAsset>(12, "Fish", 8, 20);
		fish.Hunger = 20;
		fish.useSound = Sfx.loot;
		carrot = Make<FoodAsset>(13, "Carrot", 5, 20);
		carrot.Hunger = 10;
		stew = Make<StatsFoodAsset>(14, "Stew", 30, 10);
		stew.Hunger = 40;
		stew.PermanentHP = 5;
		medKit = Make<MedKitAsset>(15, "Med Kit", 40, 10);
		medKit.HealValue = 30;
		medKit.Duration = 5;
		medKit.EatingCoolDown = 10f;

		axe = Tool<ToolAsset>(20, "Axe", ToolAsset.ToolType.Axe, 1, 60, Sfx.swordSwing);
		pickaxe = Tool<ToolAsset>(21, "Pickaxe", ToolAsset.ToolType.Pickaxe, 1, 60, Sfx.swordSwing);
		hoe = Tool<ToolAsset>(22, "Hoe", ToolAsset.ToolType.Hoe, 1, 60, Sfx.footsteps);
		shovel = Tool<ToolAsset>(23, "Shovel", ToolAsset.ToolType.Shovel, 1, 60, Sfx.footsteps);
		fishingRod = Tool<FishingRodAsset>(24, "Fishing Rod", ToolAsset.ToolType.FishingRod, 1, 40, Sfx.fishingReel);
		fishingRod.ExtraXP = 5;
		bucket = Make<WaterBucketAsset>(25, "Bucket", 5);
		waterBucket = Tool<ToolAsset>(26, "Water Bucket", ToolAsset.ToolType.WaterBucket, 1, 10, Sfx.loot);
		waterBucket.HP = 0;
		swampBucket = Make<TileAsset>(27, "Swamp Bucket", 5);
		swampBucket.placeable = true;
		swampBucket.toRevert = bucket;
		bucket.waterFilled = waterBucket;
		bucket.swampFilled = swampBucket;

		sword = Make<WeaponAsset>(30, "Sword", 50);
		sword.Damage = 5;
		sword.HP = 100;
		sword.Exp = 10;
		sword.Range = 0.3f;
		sword.KnockBack = true;
		sword.colliderOffset = new Vector3(0.4f, 0.4f, 0f) * 0.7071f;
		sword.useSound = Sfx.swordSwing;
		magicBolt = Make<AmmoAsset>(34, "Magic Bolt");
		magicBolt.Damage = 4;
		magicBolt.CanSell = false;
		arrow = Make<AmmoAsset>(33, "Arrow", 1, 99);
		arrow.Damage = 3;
		arrow.ammoAsset = arrow;
		bow = Make<WeaponAsset>(31, "Bow", 60);
		bow.Damage = 1;
		bow.HP = 100;
		bow.UseArrow = true;
		bow.Power = 2;
		bow.useSound = Sfx.swordSwing;
		staff = Make<WeaponAsset>(32, "Staff", 80);
		staff.Damage = 1;
		staff.HP = 100;
		staff.UseMagicAmmo = true;
		staff.staffAmmo = magicBolt;
		staff.defaultEnchant = ItemProperty.MagicEnchant;
		staff.useSound = Sfx.magicFertilizer;

		helmet = Make<HelmetAsset>(40, "Helmet", 40);
		helmet.Defense = 2;
		armor = Make<ArmorAsset>(41, "Armor", 60);
		armor.Defense = 4;
		ring = Make<AccessoryAsset>(42, "Ring of Death", 100);
		ring.itemProperty = ItemProperty.DropProtect;
		ring.deleteConfirmation = true;
		shield = Make<AccessoryAsset>(43, "Shield", 50);
		shield.shield = true;
		shield.Defense = 2;

		enchantWeapon = Scroll(50, "Weapon Enchant Scroll", ScrollProperty.EnchantWeapon);
		enchantArmor = Scroll(51, "Armor Enchant Scroll", ScrollProperty.EnchantArmor);
		fireScroll = Scroll(52, "Fire Scroll", ScrollProperty.EnchantFire);
		immunePoison = Scroll(53, "Poison Immunity Scroll", ScrollProperty.ImmunePoison);
		repairKit = Make<ItemAsset>(54, "Repair Kit", 20, 10);
		repairKit.repair = true;
		repairKit.HP = 20;
		key = Make<TreasureKeyAsset>(55, "Key", 20, 10);
		lockedChest = Make<LockedTreasureAsset>(56, "Locked Chest", 20, 10);
		lockedChest.Treasures = new ItemDrop[] { Drop(diamond, 0.2f, 1, 3), Drop(gold, 0.5f), Drop(silver, 1f, 5, 20) };
		key.opens = new ObjectAsset[] { lockedChest };
		recipePage = Make<RecipePageAsset>(57, "Recipe Page", 10, 10);

		floorTile = Placeable<TileAsset>(60, "Floor Tile", 1);
		wallTile = Placeable<WallTileAsset>(61, "Wall", 1);
		seed = Placeable<PlantAsset>(62, "Carrot Seed", 1);
		seed.stages = GameStart.Blanks("Carrot", 4);
		seed.Exp = 10;
		seed.harvest = new ItemDrop[] { Drop(carrot, 1f, 1, 2), Drop(seed, 0.5f) };
		feeder = Placeable<FeederAsset>(64, "Feeder", 10);
		feeder.accepts = carrot;
		feeder.Exp = 2;
		feeder.onSprite = GameStart.Blank("Feeder Full");
		incubator = Placeable<MachineAsset>(65, "Incubator", 10);
		incubator.Exp = 20;
		egg = Make<ItemAsset>(66, "Egg", 10, 10);
		craftTable = Placeable<MachineAsset>(67, "Craft Table", 10);
		storageChest = Placeable<StorageAsset>(68, "Storage Chest", 10);
		adChest = Placeable<ResourceAsset>(69, "Ad Chest", 1);
		adChest.drops = new ItemDrop[] { Drop(diamond, 1f, 1, 2) };
		adChest.CanSell = false;
		sprinkler = Placeable<SprinklerAsset>(70, "Sprinkler", 10);
		bed = Placeable<ItemAsset>(71, "Bed", 10);
		resStone = Placeable<ItemAsset>(72, "Resurrection Stone", 10);
		horse = Make<MountAsset>(75, "Horse", 200);
		horse.rideSound = Sfx.gallop;
		whistle = Make<SummonerAsset>(76, "Pet Whistle", 100);

		craftingList = List<CraftingRecipeAssetList>(
			Recipe<CraftingRecipeAsset>(1, sword, 1, 0, wood, 3, stone, 2),
			Recipe<CraftingRecipeAsset>(2, axe, 1, 0, wood, 2, stone, 2),
			Recipe<CraftingRecipeAsset>(3, pickaxe, 1, 0, wood, 2, stone, 3),
			Recipe<CraftingRecipeAsset>(4, floorTile, 2, 0, stone, 2),
			Recipe<CraftingRecipeAsset>(5, wallTile, 2, 0, wood, 2),
			Recipe<CraftingRecipeAsset>(6, craftTable, 1, 0, wood, 5),
			Recipe<CraftingRecipeAsset>(7, storageChest, 1, 0, wood, 8),
			Recipe<CraftingRecipeAsset>(8, arrow, 10, 0, wood, 1, stone, 1),
			Recipe<CraftingRecipeAsset>(9, stew, 1, 1, fish, 1, carrot, 2),
			Recipe<CraftingRecipeAsset>(10, hoe, 1, 0, wood, 2, stone, 1),
			Recipe<CraftingRecipeAsset>(11, shovel, 1, 0, wood, 1, stone, 2),
			Recipe<CraftingRecipeAsset>(12, fishingRod, 1, 0, wood, 3),
			Recipe<CraftingRecipeAsset>(13, bucket, 1, 0, wood, 4),
			Recipe<CraftingRecipeAsset>(14, medKit, 1, 0, carrot, 3),
			Recipe<CraftingRecipeAsset>(15, bed, 1, 0, wood, 6));
		tableList = List<CustomCraftingRecipeAssetList>(
			Recipe<CraftingRecipeAsset>(20, bow, 1, 0, wood, 5),
			Recipe<CraftingRecipeAsset>(21, staff, 1, 1, wood, 5, silver, 1),
			Recipe<CraftingRecipeAsset>(22, incubator, 1, 0, wood, 4, stone, 4),
			Recipe<CraftingRecipeAsset>(23, feeder, 1, 0, wood, 4),
			Recipe<CraftingRecipeAsset>(24, armor, 1, 0, stone, 8),
			Recipe<CraftingRecipeAsset>(25, ring, 1, 0, gold, 1),
			Recipe<CraftingRecipeAsset>(26, horse, 1, 0, carrot, 10),
			Recipe<CraftingRecipeAsset>(27, whistle, 1, 0, wood, 2, silver, 1),
			Recipe<CraftingRecipeAsset>(28, sprinkler, 1, 0, stone, 4, wood, 2),
			Recipe<CraftingRecipeAsset>(29, resStone, 1, 0, stone, 10, silver, 2),
			Recipe<CraftingRecipeAsset>(31, adChest, 1, 0, wood, 4));
		craftTable.customCraftList = tableList;
		incubatorList = List<CraftingRecipeAssetList>(Recipe<CraftingRecipeAsset>(30, egg, 1, 0, egg, 1));
		incubator.recipes = incubatorList;
		allRecipes = ScriptableObject.CreateInstance<AllCraftAssetList>();
		allRecipes.items = recipes.ToArray();

		skills = new SkillLevelAsset[5];
		for (int i = 0; i < skills.Length; i++)
		{
			skills[i] = ScriptableObject.CreateInstance<SkillLevelAsset>();
			skills[i].levels = new SkillLevelAsset.SkillLevel[] { Level(50), Level(150), Level(300), Level(500), Level(800) };
		}

		spinner = ScriptableObject.CreateInstance<GiftsSpinnerAsset>();
		spinner.days = new GiftsSpinnerAsset.GiftDay[] {
			Gifts(copper, 50, silver, 1, wood, 10, stone, 10, fish, 3, diamond, 1, arrow, 20, medKit, 1, silver, 5, key, 1, diamond, 5, gold, 1),
			Gifts(copper, 80, silver, 2, carrot, 5, seed, 5, fish, 5, diamond, 2, repairKit, 1, medKit, 2, silver, 10, lockedChest, 1, enchantWeapon, 1, gold, 1)
		};
		spinner.days[0].gifts[11].Never = true;
		spinner.days[1].gifts[11].Never = true;

		noTutorial = Tutorial(0, string.Empty, null, null);
		TutorialAsset move = Tutorial(77702, "tutorial.move", null, null);
		tutorials = new TutorialAsset[] {
			Tutorial(77701, "tutorial.welcome", null, move), move,
			Tutorial(77710, "tutorial.sword", sword, null),
			Tutorial(77711, "tutorial.seed", seed, null)
		};

		player = Make<PlayerAsset>(100, "Player");
		player.HP = 100;
		player.LightRadius = 4;
		player.face = GameStart.Blanks("Face", 4);
		player.hair = new PlayerAsset.Hair[4];
		for (int i = 0; i < player.hair.Length; i++)
		{
			player.hair[i] = new PlayerAsset.Hair();
			player.hair[i].sprite = GameStart.Blank("Hair_" + i);
		}

		itemList = ScriptableObject.CreateInstance<ItemAssetList>();
		itemList.items = items.ToArray();
	}

	static SkillLevelAsset.SkillLevel Level(int exp)
	{
		SkillLevelAsset.SkillLevel level = new SkillLevelAsset.SkillLevel();
		level.ExpRequired = exp;
		return level;
	}

	/// <summary>
	/// One set of the wheel from pairs of gift and quantity.
	/// </summary>
	static GiftsSpinnerAsset.GiftDay Gifts(params object[] gifts)
	{
		GiftsSpinnerAsset.GiftDay day = new GiftsSpinnerAsset.GiftDay();
		day.gifts = new GiftsSpinnerAsset.GiftSlot[gifts.Length / 2];
		for (int i = 0; i < day.gifts.Length; i++)
		{
			day.gifts[i] = new GiftsSpinnerAsset.GiftSlot();
			day.gifts[i].gift = (ObjectAsset)gifts[2 * i];
			day.gifts[i].Qty = (int)gifts[2 * i + 1];
		}
		return day;
	}

	static TutorialAsset Tutorial(int id, string text, ObjectAsset condition, TutorialAsset next)
	{
		TutorialAsset tutorial = ScriptableObject.CreateInstance<TutorialAsset>();
		tutorial.tutId = id;
		tutorial.text = text;
		tutorial.objectCondition = condition;
		tutorial.nextTutorial = next;
		return tutorial;
	}
}
