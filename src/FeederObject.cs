/*
 * Feeder that stores a count of food units. Using it with the accepted item adds one unit, up to
 * the asset's maxFeed, and Feed removes one unit for whatever consumes it. The sprite shows
 * onSprite while the count is above zero. Save writes the count to SavePath with Easy Save and
 * Load reads it back, so Setup must create feedSave before Save runs.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class FeederObject : PlacableObject {
	ObscuredInt feed;
	FeederSaveData feedSave;

	protected override void Setup()
	{
		base.Setup();
		feedSave = new FeederSaveData( );
	}

	public override WorldObjectSaveData Save ()
	{
		UpdateBasicSaveData ();

		feedSave.quantity = feed;
		ES2.Save<FeederSaveData> (feedSave, SavePath);
		return saveData;
	}

	public override void Load(int id) {
		instanceId = id;
		instanceIdString = instanceId.ToString ();
		if (ES2.Exists (SavePath)) {
			saveData.instanceId = id;
			FeederSaveData s = ES2.Load<FeederSaveData> (SavePath);
			feed = s.quantity;
			UpdateSprite ();
		} else {
			SaveNewInstanceId ();
		}
	}

	public override void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true) {
		base.InitPlaced (pos, prop, delay, currentFloor, mine);
		feed = 0;
		UpdateSprite ();
	}

	public override bool Interact(ObjectAsset obj) {
		// The accepted item fills the feeder, an empty hand is reported as handled without effect,
		// and tools damage it. Anything else returns false.
		if (obj == Asset<FeederAsset> ().accepts) {
			Use ();
			return true;

		} else if (obj == null) {
				return true;

		} else if (obj.Tool) {
			int damage = obj == null ? Definitions.kHandsDamage:obj.Damage;
			TakeDamage (damage, 0);
			return true;
		}
		return false;
	}

	protected override void Use() {
		// For example, with maxFeed 3 and feed 3, the full message shows and no item is taken.
		if (feed < Asset<FeederAsset>().maxFeed) {
			feed++;
			GameController.instance.hotkey.RemoveItemsFromHotKeys (Asset<FeederAsset> ().accepts, 1);
			UpdateSprite ();
			if (asset.Exp > 0) {
					GameController.instance.level.GainExp (LevelSkills.Farming, asset.Exp);
			}
		} else {
			GameController.instance.hud.ui_Message.Show (Translations.kFeederIsFull, true);
		}
	}

	public bool HasFood { get{return feed > 0;}}

	public bool Feed() {
		if (feed > 0) {
			feed--;
			UpdateSprite ();
			return true;
		}
		return false;
	}

	void UpdateSprite() {
		if (feed > 0) {
			sprite.sprite = Asset<FeederAsset> ().onSprite;
		} else {
			sprite.sprite = asset.ItemSprite;
		}
	}
}
