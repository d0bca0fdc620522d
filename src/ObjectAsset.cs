using UnityEngine;

/// <summary>
/// Base of everything an inventory holds or the world shows: items, placed objects and units. Ids
/// are unique across all assets and are what saves store; titles and descriptions are language
/// keys.
/// </summary>
public class ObjectAsset : ScriptableObject
{
	public int id;
	public string titleKey;
	public string descKey;
	public Sprite sprite;
	public GameObject prefab;
	public int HP;
	public int Damage;
	public int Exp;
	public int LightRadius;
	public float UseCoolDown = 0.35f;
	public Sfx useSound;
	public int damagedEffect;
	public bool shakeOnTouch;
	public LayerMask shakeOnTouchLayers;
	public bool stackable;
	public int stackSize = 1;
	public int SellValue;
	public bool CanSell = true;
	public bool DropOnDeath = true;
	public bool deleteConfirmation;
	public bool placeable;

	public string Title
	{
		get { return LanguageController.instance.Translate(titleKey); }
	}

	public string Desc
	{
		get { return descKey == null ? string.Empty : LanguageController.instance.Translate(descKey); }
	}

	public Sprite ItemSprite
	{
		get { return sprite; }
	}

	/// <summary>
	/// The asset as one of its subclasses; throws when it is not one.
	/// </summary>
	public T Asset<T>() where T : ObjectAsset
	{
		return (T)this;
	}

	public bool Tool { get { return this is ToolAsset; } }
	public bool Weapon { get { return this is WeaponAsset; } }
	public bool Placeable { get { return placeable; } }
	public bool Scroll { get { return this is ItemAsset && ((ItemAsset)this).scrollProperty != ScrollProperty.None; } }
	public bool Key { get { return this is TreasureKeyAsset; } }
	public bool Repair { get { return this is ItemAsset && ((ItemAsset)this).repair; } }
	public bool Projectile { get { return this is AmmoAsset; } }
	public bool Arrow { get { return this is AmmoAsset; } }
	public bool Helmet { get { return this is HelmetAsset; } }
	public bool Armor { get { return this is ArmorAsset; } }
	public bool Ring { get { return this is AccessoryAsset && !((AccessoryAsset)this).shield; } }
	public bool Shield { get { return this is AccessoryAsset && ((AccessoryAsset)this).shield; } }
	public bool Tile { get { return this is TileAsset; } }
	public bool WallTile { get { return this is WallTileAsset; } }
	public bool Seed { get { return this is PlantAsset; } }
	public bool Food { get { return this is FoodAsset; } }
	public bool Consumerable { get { return this is FoodAsset || this is MedKitAsset; } }
	public bool Bucket { get { return this is WaterBucketAsset; } }
	public bool Mount { get { return this is MountAsset; } }
}
