using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds the translated texts the panels show, and converts Unix timestamps.
/// </summary>
public static class Helpers
{
	static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	static string T(string key)
	{
		return LanguageController.instance.Translate(key);
	}

	public static DateTime ConvertFromUnixTimestamp(double timestamp)
	{
		return epoch.AddSeconds(timestamp);
	}

	public static double ConvertToUnixTimestamp(DateTime date)
	{
		return Math.Floor((date.ToUniversalTime() - epoch).TotalSeconds);
	}

	/// <summary>
	/// True when this device's clock is more than a day away from the server's time.
	/// </summary>
	public static bool TimeHacker()
	{
		return Math.Abs((DateTime.UtcNow - ConvertFromUnixTimestamp(ServerController.Timestamp)).TotalDays) > 1.0;
	}

	/// <summary>
	/// The translated text with its {0} filled by value.
	/// </summary>
	public static string ConcatString(string text, string value)
	{
		return string.Format(text, value);
	}

	public static string ConfirmDelete(string key, string title)
	{
		return string.Format(T(key), title);
	}

	public static string UseXYText(string x, string y)
	{
		return string.Format(T(Translations.kUseXonY), x, y);
	}

	public static string MinMaxLevel(int min, int max)
	{
		return string.Format(T(Translations.kMaxLevel), min, max);
	}

	public static string UnlockedRecipe(CraftingRecipeAsset recipe)
	{
		return T(Translations.kDiscoveredRecipe) + ": " + recipe.productAsset.Title;
	}

	public static string ItemsDiscoveredText(int found, int max)
	{
		return T(Translations.kItemsDiscovered) + " " + found + "/" + max;
	}

	public static string LevelText(int level)
	{
		return T(Translations.kLevel) + " " + level;
	}

	public static string Exp(int exp)
	{
		return "+" + exp + " EXP";
	}

	public static string QuantityString(int qty)
	{
		return "x" + qty;
	}

	public static string EnchantValue(int value)
	{
		return value > 0 ? "+" + value : value.ToString();
	}

	public static string ItemTitleString(ObjectAsset item)
	{
		return Definitions.ItemColor(item.Title);
	}

	public static string PublicChat(string from, string chat, bool ignore)
	{
		return ignore ? from + " " + chat : Definitions.HeroColor(from) + ": " + chat;
	}

	public static string PrivateChat(string from, string chat)
	{
		return Definitions.ColorString(from + ": " + chat, "purple");
	}

	public static string RequiredString(ItemRequirement[] required)
	{
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < required.Length; i++)
			text.Append(required[i].item.Title).Append(" x").Append(required[i].Quantity).Append('\n');
		return text.ToString().TrimEnd();
	}

	public static string Durability(int hp)
	{
		return T(Translations.kDurability) + ": " + hp;
	}

	static string Line(string key, object value)
	{
		return T(key) + ": " + value + "\n";
	}

	/// <summary>
	/// The text of an enchantment or immunity, empty for none.
	/// </summary>
	static string PropertyText(ItemProperty property)
	{
		switch (property)
		{
			case ItemProperty.FireEnchanted: return T(Translations.kFireEnchanted);
			case ItemProperty.PoisonEnchanted: return T(Translations.kPoisonEnchanted);
			case ItemProperty.BleedEnchanted: return T(Translations.kBleedEnchanted);
			case ItemProperty.IceEnchanted: return T(Translations.kIceEnchanted);
			case ItemProperty.PVPEnchanted: return T(Translations.kPVPEnchanted);
			case ItemProperty.EnchantSeal: return T(Translations.kSealEnchanted);
			case ItemProperty.MagicEnchant: return T(Translations.kMagicEnchanted);
			case ItemProperty.ImmunePoison: return T(Translations.kImmunePoison);
			case ItemProperty.ImmuneBleed: return T(Translations.kImmuneBleed);
			case ItemProperty.ImmuneFire: return T(Translations.kImmuneFire);
		}
		return string.Empty;
	}

	public static string WeaponString(WeaponAsset weapon, int enchant, ItemProperty property, ItemProperty defaultEnchant)
	{
		return Line(Translations.kPower, weapon.AttackDamage() + (enchant != 0 ? " " + EnchantValue(enchant) : string.Empty))
			+ Durability(weapon.HP) + "\n" + PropertyText(property == ItemProperty.None ? defaultEnchant : property);
	}

	public static string EquipmentString(EquipmentAsset equipment, int enchant, ItemProperty property)
	{
		string text = Line(Translations.kDefense, equipment.Defense + (enchant != 0 ? " " + EnchantValue(enchant) : string.Empty))
			+ Line(Translations.kMagicDefense, equipment.MagicDefense);
		if (equipment is AccessoryAsset)
			property = ((AccessoryAsset)equipment).itemProperty;
		return text + PropertyText(property);
	}

	public static string ToolString(ToolAsset tool)
	{
		return Line(Translations.kPower, tool.Power) + Durability(tool.HP);
	}

	public static string FishingRodString(FishingRodAsset rod)
	{
		return Line(Translations.kExtraCatch, rod.ExtraCatches) + Line(Translations.kExtraXP, rod.ExtraXP).TrimEnd();
	}

	public static string FoodString(FoodAsset food)
	{
		return (Line(Translations.kHunger, "+" + food.Hunger) + (food.HealValue > 0 ? Line("HP", "+" + food.HealValue) : string.Empty)).TrimEnd();
	}

	public static string StatsFoodString(StatsFoodAsset food)
	{
		string text = FoodString(food) + "\n";
		if (food.PermanentHP > 0)
			text += T(Translations.kPermentHP) + " " + food.PermanentHP + "\n";
		if (food.MoveSpeed > 0)
			text += Line(Translations.kMoveSpeed, "+" + food.MoveSpeed) + Line(Translations.kDuration, food.Duration + "s");
		return text.TrimEnd();
	}

	public static string MedKitString(int heal, int duration, float coolDown)
	{
		return (Line(Translations.kHPRegen, heal) + Line(Translations.kDuration, duration + "s") + Line(Translations.kTimeLeft, coolDown + "s")).TrimEnd();
	}

	public static string SprinklerString(int xSize, int ySize, bool diagonal, int interval)
	{
		int tiles = (2 * xSize + 1) * (2 * ySize + 1) - 1;
		if (!diagonal)
			tiles = 2 * xSize + 2 * ySize;
		return string.Format(T(Translations.kWater), tiles, interval);
	}

	public static string MountText(MountAsset mount)
	{
		return Line(Translations.kMoveSpeed, "x" + mount.speed).TrimEnd();
	}

	public static string PlantText(PlantAsset plant)
	{
		string text = plant.Desc;
		if (plant.multiHarvest)
			text += "\n" + T(Translations.kMultiHarvest);
		return text;
	}

	/// <summary>
	/// The stats of any item, as the item info panel shows them.
	/// </summary>
	public static string UpdateStatsText(ObjectAsset item)
	{
		if (item is StatsFoodAsset) return StatsFoodString((StatsFoodAsset)item);
		if (item is FoodAsset) return FoodString((FoodAsset)item);
		if (item is EquipmentAsset) return EquipmentString((EquipmentAsset)item, 0, ItemProperty.None);
		if (item is FishingRodAsset) return FishingRodString((FishingRodAsset)item);
		if (item is ToolAsset) return ToolString((ToolAsset)item);
		if (item is WeaponAsset) return WeaponString((WeaponAsset)item, 0, ItemProperty.None, ((WeaponAsset)item).defaultEnchant);
		return item.Desc;
	}
}
