/// <summary>
/// Sound effects by name; SfxExtensions turns a value into the clip name the audio player is given,
/// so every value must stay distinct.
/// </summary>
public enum Sfx
{
	None,
	click,
	coin,
	dice,
	fishingReel,
	footsteps,
	gallop,
	inventoryToggle,
	loot,
	magicFertilizer,
	openTreasure,
	purchase,
	spinDone,
	spinner,
	swordSwing,
	trash,
	hit,
	eat,
	dig,
	chop,
	mine,
	water,
	place,
	plant,
	bow,
	magic,
	death,
	levelUp
}

public enum Music
{
	None,
	DayMusic,
	NightMusic,
	RainMusic,
	CaveMusic,
	GiftMusic,
	ArenaMusic
}

/// <summary>
/// Indexes LevelController's per-skill arrays, so the values stay 0 to 4 in this order.
/// </summary>
public enum LevelSkills
{
	Farming = 0,
	Harvesting = 1,
	Crafting = 2,
	Combat = 3,
	TreasureHunting = 4
}

/// <summary>
/// Enchantments of a weapon or armor and the properties of accessories; Empty is None under another
/// name.
/// </summary>
public enum ItemProperty
{
	None = 0,
	Empty = 0,
	FireEnchanted,
	PoisonEnchanted,
	BleedEnchanted,
	IceEnchanted,
	PVPEnchanted,
	EnchantSeal,
	MagicEnchant,
	ImmunePoison,
	ImmuneBleed,
	ImmuneFire,
	DropProtect
}

/// <summary>
/// What a scroll does when used on an item; None marks an item that is not a scroll.
/// </summary>
public enum ScrollProperty
{
	None,
	EnchantWeapon,
	EnchantArmor,
	EnchantFire,
	EnchantPoison,
	EnchantBleed,
	EnchantIce,
	EnchantPVP,
	EnchantSeal,
	EnchantMagic,
	ImmunePoison,
	ImmuneBleed,
	ImmuneFire
}

public enum StatusEffect
{
	None,
	Burning,
	Poison,
	Bleeding,
	IceSlow
}

public enum FaceDirection
{
	Down,
	Up,
	Left,
	Right,
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight
}

namespace UIEnums
{
	/// <summary>
	/// The state of a panel on screen.
	/// </summary>
	public enum PanelState
	{
		Closed,
		Open
	}
}
