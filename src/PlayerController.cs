using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// The player's unit: life, hunger, worn defense and properties, eating and healing, the mount,
/// the pet, death and respawn, and the sync of attacks and shots to other players. The local
/// player is Mine; its state is saved with the slot.
/// </summary>
public class PlayerController : UnitBody
{
	public delegate void OnExtraSpeedChanged(float extra);
	public event OnExtraSpeedChanged onExtraSpeedChanged;
	public delegate void OnMounted(bool mounted, float speed, Sfx rideSound);
	public event OnMounted onMounted;
	public delegate void OnPotionSpeedChange(int speed);
	public event OnPotionSpeedChange onPotionSpeedChange;
	public delegate void OnPlayerDead();
	public event OnPlayerDead onPlayerDead;

	/// <summary>
	/// Seconds of play between the hits of starving.
	/// </summary>
	const float StarveInterval = 3f;

	public bool mounted;
	[SerializeField]
	SpriteRenderer hair, face;

	GameController gc;
	PlayerMovement movement;
	PlayerWeapon weapon;
	InventorySlot[] worn = new InventorySlot[0];
	PetUnit pet;
	int maxHP;
	int bonusHP;
	float hunger;
	float starving;
	float medKitReady;

	PlayerAsset PlayerAsset
	{
		get { return (PlayerAsset)asset; }
	}

	public bool Mine { get { return mine; } }
	public int MaxHP { get { return maxHP; } }
	public int Hunger { get { return (int)hunger; } }

	/// <summary>
	/// The local player hears every sound; another player's sounds are heard near by on the same
	/// floor.
	/// </summary>
	public bool CanHearSound
	{
		get
		{
			PlayerController me = GameController.instance.player;
			return me == this || me != null && me.CurrentFloor == myFloor && Vector2.Distance(me.MyPosition, MyPosition) < 10f;
		}
	}

	public bool Light
	{
		get { return asset.LightRadius > 0; }
	}

	protected override void Setup()
	{
		base.Setup();
		movement = GetComponent<PlayerMovement>();
		weapon = GetComponentInChildren<PlayerWeapon>(true);
	}

	string PlayerSavePath
	{
		get { return GameController.instance.SlotSavePath + "&tag=player"; }
	}

	/// <summary>
	/// Places the player at its saved place (or the map's start) on the map's floor with its
	/// saved life, hunger and pet, and follows its worn equipment.
	/// </summary>
	public void Init()
	{
		gc = GameController.instance;
		mine = true;
		// The attack button attacks while it is held.
		PlayerWeapon.WEAPONLOCK = true;
		dead = false;
		bonusHP = 0;
		hunger = PlayerAsset.MaxHunger;
		Vector2 pos = gc.map.StartPosition;
		currentHP = -1;
		ObjectAsset savedPet = null;
		if (ES2.Exists(PlayerSavePath))
		{
			PlayerSaveData data = ES2.Load<PlayerSaveData>(PlayerSavePath);
			pos = new Vector2(data.x, data.y);
			savedPet = gc.world.unitAssetList.Item(data.pet);
			bonusHP = data.bonusHP;
			currentHP = data.hp;
			hunger = data.hunger;
		}
		maxHP = asset.HP + bonusHP;
		if (currentHP <= 0)
			currentHP = maxHP;
		movement.m_MoveSpeed = PlayerAsset.MoveSpeed;
		gc.equipment.onEquipmentChanged += OnEquipmentChanged;
		gc.equipment.Refresh();
		Place(pos, gc.map.CurrentFloor);
		SpawnPet(savedPet);
		gc.character.onCharacterCreated += ShowLook;
		ShowLook();
	}

	/// <summary>
	/// The player wears the hair and face chosen for the slot.
	/// </summary>
	void ShowLook()
	{
		hair.sprite = gc.character.HairSprite;
		face.sprite = gc.character.FaceSprite;
	}

	void OnDestroy()
	{
		if (gc != null)
		{
			gc.equipment.onEquipmentChanged -= OnEquipmentChanged;
			gc.character.onCharacterCreated -= ShowLook;
		}
	}

	/// <summary>
	/// Moves the player to pos on floor (the map has already changed to it) and loads the map
	/// around.
	/// </summary>
	public void Place(Vector2 pos, int floor)
	{
		myFloor = floor;
		myTransform.position = new Vector3(pos.x, pos.y, pos.y * 0.01f);
		gc.map.LoadChunkData((int)pos.x, (int)pos.y, floor, true);
		gc.map.MyCurrentChunk((int)pos.x, (int)pos.y);
		gc.camera.CenterOnMe(pos);
		if (pet != null && pet.Alive)
			pet.SetPosition(pos + Vector2.right, floor);
	}

	public override WorldObjectSaveData Save()
	{
		if (!mine)
			return null;
		PlayerSaveData data = new PlayerSaveData();
		data.x = myTransform.position.x;
		data.y = myTransform.position.y;
		data.hp = currentHP;
		data.bonusHP = bonusHP;
		data.hunger = hunger;
		if (pet != null && pet.Alive)
			data.pet = pet.asset.id;
		ES2.Save<PlayerSaveData>(data, PlayerSavePath);
		return null;
	}

	void OnEquipmentChanged(InventorySlot helm, InventorySlot armor, InventorySlot ring, InventorySlot ring2, InventorySlot projectile)
	{
		worn = new InventorySlot[] { helm, armor, ring, ring2 };
	}

	/// <summary>
	/// Whether a worn item has the property, as an accessory's own or an enchantment.
	/// </summary>
	public bool EquipmentPropertiesContain(ItemProperty property)
	{
		if (property == ItemProperty.None)
			return false;
		for (int i = 0; i < worn.Length; i++)
		{
			if (worn[i] == null || worn[i].item == null)
				continue;
			if (worn[i].EnchantmentProperty == property)
				return true;
			if (worn[i].item is AccessoryAsset && ((AccessoryAsset)worn[i].item).itemProperty == property)
				return true;
		}
		return false;
	}

	int Defense(bool magic)
	{
		int defense = 0;
		for (int i = 0; i < worn.Length; i++)
		{
			EquipmentAsset item = worn[i] == null ? null : worn[i].item as EquipmentAsset;
			if (item != null)
				defense += (magic ? item.MagicDefense : item.Defense) + worn[i].EnchantValue;
		}
		return defense;
	}

	void Update()
	{
		if (!mine || dead || gc == null || !gc.IsPlaying(true))
			return;
		hunger -= Definitions.kHungerRate * Time.deltaTime / TimeController.Instance.HourInSeconds;
		if (hunger > 0)
			return;
		hunger = 0;
		starving += Time.deltaTime;
		if (starving >= StarveInterval)
		{
			starving = 0;
			TakeDamage(1, null, false, true);
		}
	}

	/// <summary>
	/// Worn defense takes off the damage, at least 1 is taken; at no life left the player dies.
	/// </summary>
	public override void TakeDamage(int damage, Objects attacker, bool knockback = false, bool magic = false)
	{
		if (dead || !mine)
			return;
		int dmg = Mathf.Max(1, damage - Defense(magic));
		currentHP -= dmg;
		ShowDamageText(dmg, false, true);
		GameController.instance.sound.PlaySfx(Sfx.hit);
		if (currentHP <= 0)
			Die();
	}

	public override void AddStatusEffect(StatusEffect effect, int duration, int value)
	{
		if (effect == StatusEffect.Poison && EquipmentPropertiesContain(ItemProperty.ImmunePoison)
			|| effect == StatusEffect.Burning && EquipmentPropertiesContain(ItemProperty.ImmuneFire)
			|| effect == StatusEffect.Bleeding && EquipmentPropertiesContain(ItemProperty.ImmuneBleed))
			return;
		base.AddStatusEffect(effect, duration, value);
	}

	protected override void Slow(float factor)
	{
		base.Slow(factor);
		if (onExtraSpeedChanged != null)
			onExtraSpeedChanged(factor - 1f);
	}

	void Heal(int hp)
	{
		currentHP = Mathf.Min(maxHP, currentHP + hp);
	}

	/// <summary>
	/// Eats food (hunger, healing, and a stats food's lasting life or timed speed) or uses a med
	/// kit (healing over its duration, then a cool down), using up one of the slot.
	/// </summary>
	public void UseItem(InventorySlot slot)
	{
		if (slot == null || slot.item == null || dead)
			return;
		ObjectAsset item = slot.item;
		if (item is MedKitAsset)
		{
			MedKitAsset kit = (MedKitAsset)item;
			if (Time.time < medKitReady)
			{
				gc.hud.ui_Message.Show(Translations.kCantDoThat, true);
				return;
			}
			medKitReady = Time.time + kit.EatingCoolDown;
			Timing.RunCoroutine(_HealOverTime(kit.HealValue, kit.Duration).CancelWith(gameObject));
		}
		else if (item is FoodAsset)
		{
			FoodAsset food = (FoodAsset)item;
			hunger = Mathf.Min(PlayerAsset.MaxHunger, hunger + food.Hunger);
			Heal(food.HealValue);
			StatsFoodAsset stats = food as StatsFoodAsset;
			if (stats != null)
			{
				bonusHP += stats.PermanentHP;
				maxHP += stats.PermanentHP;
				Heal(stats.PermanentHP);
				if (stats.MoveSpeed > 0)
					Timing.RunCoroutine(_PotionSpeed(stats.MoveSpeed, stats.Duration).CancelWith(gameObject));
			}
		}
		else
		{
			return;
		}
		gc.sound.PlaySfx(item.useSound == Sfx.None ? Sfx.eat : item.useSound);
		if (slot == gc.hotkey.WeaponSlot)
			gc.hotkey.UseEquippedSlot();
		else
			slot.Use();
	}

	IEnumerator<float> _HealOverTime(int hp, int seconds)
	{
		int steps = Mathf.Max(1, seconds);
		int given = 0;
		for (int i = 1; i <= steps && !dead; i++)
		{
			yield return Timing.WaitForSeconds(1f);
			int now = hp * i / steps;
			Heal(now - given);
			given = now;
		}
	}

	IEnumerator<float> _PotionSpeed(int speed, int seconds)
	{
		if (onPotionSpeedChange != null)
			onPotionSpeedChange(speed);
		yield return Timing.WaitForSeconds(seconds);
		if (onPotionSpeedChange != null)
			onPotionSpeedChange(0);
	}

	/// <summary>
	/// Gets on the mount, or off it when riding.
	/// </summary>
	public void Mount(ObjectAsset mount)
	{
		if (mounted)
		{
			mounted = false;
			movement.Dismount();
			if (onMounted != null)
				onMounted(false, 1f, Sfx.None);
		}
		else if (mount is MountAsset)
		{
			mounted = true;
			if (onMounted != null)
				onMounted(true, ((MountAsset)mount).speed, ((MountAsset)mount).rideSound);
		}
	}

	/// <summary>
	/// Calls the pet beside the player; an earlier pet leaves.
	/// </summary>
	public void SpawnPet(ObjectAsset petAsset)
	{
		if (petAsset == null || dead)
			return;
		if (pet != null && pet.Alive)
			pet.Dead(false);
		pet = gc.map.SpawnUnit(MyPosition.x + 1f, MyPosition.y, petAsset, myFloor) as PetUnit;
	}

	public void SyncPet(PetUnit pet)
	{
		this.pet = pet;
	}

	public void DoUpdateZ()
	{
		UpdateZ();
	}

	/// <summary>
	/// Snaps the drawn sprite to the pixel grid (16 pixels a tile) while the body moves freely.
	/// </summary>
	public void DoRoundMyPosition()
	{
		if (spriteTransform == myTransform)
			return;
		Vector3 p = myTransform.position;
		spriteTransform.position = new Vector3(Mathf.Round(p.x * 16f) / 16f, Mathf.Round(p.y * 16f) / 16f, p.z);
	}

	void Die()
	{
		dead = true;
		currentHP = 0;
		if (mounted)
			Mount(null);
		if (gc.fishing.Fishing)
			gc.fishing.EndFishing();
		if (onPlayerDead != null)
			onPlayerDead();
		if (EquipmentPropertiesContain(ItemProperty.DropProtect))
		{
			gc.equipment.DestroyRingOfDeath();
		}
		else
		{
			gc.inventory.DropAllItems(MyPosition);
			for (int i = 0; i < Definitions.MAXHOTKEY; i++)
			{
				InventorySlot slot = gc.hotkey.GetInventorySlot(i);
				if (slot.item != null && slot.item.DropOnDeath)
				{
					gc.map.SpawnItemCopy(slot, MyPosition, MyPosition, true);
					slot.Clear();
				}
			}
			weapon.OnWeaponChanged(gc.hotkey.WeaponSlot);
		}
		gc.sound.PlaySfx(Sfx.death);
		gc.QuickSave(false);
		gc.hud.ui_Gameover.Gameover(false);
	}

	/// <summary>
	/// The game-over panel's button: back to life at the resurrection stone, else a placed bed (not
	/// one dropped as loot), else the map's start; the wild units leave.
	/// </summary>
	public void Respawn()
	{
		if (!dead)
			return;
		dead = false;
		gc.world.Reset(false, true);
		currentHP = maxHP;
		hunger = Mathf.Max(hunger, PlayerAsset.MaxHunger / 2f);
		Objects spot = gc.world.ResStone;
		if (spot == null || !spot.Alive)
			spot = gc.world.FindBed() as PlacableObject;
		if (spot != null && spot.Alive)
			gc.map.MovePlayer(spot.MyPosition + Vector2.down, spot.CurrentFloor);
		else
			gc.map.MovePlayer(gc.map.StartPosition, 0);
		if (gc.hud.ui_Gameover.Active)
			gc.hud.ui_Gameover.TogglePanel();
	}

	public void SyncAttack(bool attacking, Sfx sound, Vector3 weaponSpot)
	{
		photonView.RPC("RpcSyncAttack", PhotonTargets.Others, attacking, (int)sound);
	}

	[PunRPC]
	void RpcSyncAttack(bool attacking, int sound)
	{
		weapon.attacking = attacking;
		if (sound != (int)Sfx.None && CanHearSound)
			GameController.instance.sound.PlaySfx((Sfx)sound);
	}

	public void SyncFireMissle(Vector2 direction, int floor, int damage, int ammoId)
	{
		photonView.RPC("RpcFireMissile", PhotonTargets.Others, direction, floor, damage, ammoId);
	}

	[PunRPC]
	void RpcFireMissile(Vector2 direction, int floor, int damage, int ammoId)
	{
		AmmoAsset ammo = GameController.instance.world.ammoAssetList.Item(ammoId);
		if (ammo == null)
			return;
		GameObject shot = FastPoolManager.GetPool(ammo.id, ammo.prefab).FastInstantiate();
		shot.GetComponent<Ammo>().Launch(gameObject, MyPosition, direction, floor, damage);
	}
}
