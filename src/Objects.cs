using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// Base of everything placed, looted or alive in the world: its asset, place and floor, life,
/// light, save data and the events the world state listens to. Pooled objects are reused, so every
/// Init method starts the object afresh.
/// </summary>
public class Objects : MonoBehaviour
{
	public delegate void OnDead(Vector2 position, Objects obj, bool playerKilled);
	public delegate void OnPickup(Vector2 position, Objects obj, int quantity);
	public event OnDead onDead;
	public event OnPickup onPickup;

	public ObjectAsset asset;
	[SerializeField]
	protected Transform spriteTransform;
	[SerializeField]
	protected SpriteRenderer sprite;

	protected Transform myTransform;
	protected int instanceId;
	protected string instanceIdString;
	protected WorldObjectSaveData saveData = new WorldObjectSaveData();
	protected int currentHP;
	protected bool dead;
	protected bool canShowEffect;
	protected int quantity;
	protected bool mine = true;
	protected int myFloor;
	protected ItemProperties itemProperties;
	/// <summary>
	/// Speed factor of an ice slow; 1 when not slowed.
	/// </summary>
	protected float slowFactor = 1f;

	static readonly int idBase = new System.Random().Next(1, 1 << 30);
	static int idCount;
	bool shouldSave;
	bool pickable;
	bool removed;
	bool lightRegistered;
	PhotonView view;
	FastPool pool;

	void Awake()
	{
		myTransform = transform;
		if (spriteTransform == null)
			spriteTransform = myTransform;
		NewInstanceId();
		Setup();
	}

	/// <summary>
	/// Runs once, when the object is made; subclasses take their components and asset values here.
	/// </summary>
	protected virtual void Setup()
	{
	}

	public PhotonView photonView
	{
		get
		{
			if (view == null)
				view = GetComponent<PhotonView>();
			return view;
		}
	}

	public Transform MyTransform { get { return myTransform; } }
	public Vector2 MyPosition { get { return myTransform.position; } }
	public Vector2 MyRoundedPosition { get { return new Vector2(Mathf.Round(myTransform.position.x), Mathf.Round(myTransform.position.y)); } }
	public Vector2 SpritePosition { get { return spriteTransform.position; } }
	public int CurrentFloor { get { return myFloor; } set { myFloor = value; } }
	public int InstanceId { get { return instanceId; } }
	public bool Alive { get { return !dead && !removed; } }
	public bool ShouldSave { get { return shouldSave; } set { shouldSave = value; } }
	public ItemProperties ItemProperties { get { return itemProperties; } }
	public int HP { get { return currentHP; } }
	/// <summary>
	/// The pool the object came from, when it is not the pool of its asset's prefab (loot).
	/// </summary>
	public FastPool Pool { set { pool = value; } }

	/// <summary>
	/// Every life of an object gets an id of its own, from a base that differs from run to run,
	/// so saved ids and new ones do not meet.
	/// </summary>
	void NewInstanceId()
	{
		instanceId = idBase + ++idCount;
		instanceIdString = instanceId.ToString();
	}

	/// <summary>
	/// Common start of every Init: alive again, placed, on its floor, with no listeners left from
	/// an earlier life in the pool.
	/// </summary>
	void Begin(Vector2 pos, ItemProperties prop, int floor)
	{
		onDead = null;
		onPickup = null;
		dead = false;
		removed = false;
		slowFactor = 1f;
		NewInstanceId();
		myTransform.position = new Vector3(pos.x, pos.y, pos.y * 0.01f);
		myFloor = floor;
		itemProperties = prop;
		currentHP = asset.HP;
		canShowEffect = true;
		quantity = 1;
		if (sprite != null && asset.sprite != null)
			sprite.sprite = asset.sprite;
	}

	public virtual void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
	{
		Begin(pos, prop, currentFloor);
		this.mine = mine;
		shouldSave = true;
		if (sprite != null)
			sprite.sortingOrder = Definitions.kPlacedSortingOrder;
	}

	/// <summary>
	/// Loot lies on the ground; with delay it may be picked up only after a second, so items
	/// dropped at the player's feet are not taken back at once.
	/// </summary>
	public virtual void InitLootable(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
	{
		Begin(pos, prop, currentFloor);
		shouldSave = false;
		pickable = !delay;
		if (sprite != null)
			sprite.sortingOrder = Definitions.kLootSortingOrder;
		if (delay)
			Timing.RunCoroutine(_PickableAfter(1f).CancelWith(gameObject), instanceIdString);
	}

	public virtual void InitUnit(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
	{
		Begin(pos, prop, currentFloor);
		shouldSave = false;
	}

	IEnumerator<float> _PickableAfter(float seconds)
	{
		yield return Timing.WaitForSeconds(seconds);
		pickable = true;
	}

	protected string SavePath
	{
		get { return GameController.instance.SlotSavePath + "&tag=itemObject_" + instanceIdString; }
	}

	protected void InitSaveData()
	{
		saveData = new WorldObjectSaveData();
	}

	protected void UpdateBasicSaveData()
	{
		saveData.objectAssetId = asset.id;
		saveData.instanceId = instanceId;
		saveData.x = myTransform.position.x;
		saveData.y = myTransform.position.y;
		saveData.floor = myFloor;
		saveData.currentHP = currentHP;
	}

	/// <summary>
	/// Keeps the id this object was loaded under.
	/// </summary>
	protected void SaveNewInstanceId()
	{
		saveData.instanceId = instanceId;
	}

	public virtual WorldObjectSaveData Save()
	{
		UpdateBasicSaveData();
		return saveData;
	}

	/// <summary>
	/// Takes the saved instance id, under which the object's own data is kept.
	/// </summary>
	public virtual void Load(int id)
	{
		instanceId = id;
		instanceIdString = id.ToString();
		saveData.instanceId = id;
	}

	/// <summary>
	/// Sets the saved life after Load.
	/// </summary>
	public void SetHP(int hp)
	{
		if (hp > 0)
			currentHP = hp;
	}

	public virtual bool Interact()
	{
		return false;
	}

	public virtual bool Interact(ObjectAsset obj)
	{
		return false;
	}

	public virtual bool UseStairs()
	{
		return false;
	}

	public virtual void TakeDamage(int damage, Objects attacker, bool knockback = false, bool magic = false)
	{
		if (!Alive)
			return;
		currentHP -= damage;
		DamagedEffect();
		if (currentHP <= 0)
			Dead(attacker is PlayerController);
	}

	/// <summary>
	/// Burning, poison and bleeding hurt value each second for duration seconds; ice slows the
	/// object to 1/value of its speed for duration seconds. A new effect of a kind replaces the
	/// running one.
	/// </summary>
	public virtual void AddStatusEffect(StatusEffect effect, int duration, int value)
	{
		if (!Alive || effect == StatusEffect.None)
			return;
		string tag = instanceIdString + effect;
		Timing.KillCoroutines(tag);
		Timing.RunCoroutine(_StatusEffect(effect, duration, value).CancelWith(gameObject), tag);
	}

	IEnumerator<float> _StatusEffect(StatusEffect effect, int duration, int value)
	{
		if (effect == StatusEffect.IceSlow)
		{
			Slow(1f / Mathf.Max(1, value));
			yield return Timing.WaitForSeconds(duration);
			Slow(1f);
			yield break;
		}
		for (int i = 0; i < duration && Alive; i++)
		{
			yield return Timing.WaitForSeconds(1f);
			if (Alive)
				TakeDamage(value, null, false, true);
		}
	}

	protected virtual void Slow(float factor)
	{
		slowFactor = factor;
	}

	/// <summary>
	/// The object dies: its light goes out, its timers stop, the world hears of it and it leaves
	/// the scene.
	/// </summary>
	public virtual void Dead(bool playerKilled = false)
	{
		if (removed)
			return;
		dead = true;
		if (lightRegistered)
		{
			lightRegistered = false;
			FovController.Instance.RemoveRevealer(this, myFloor);
		}
		Timing.KillCoroutines(instanceIdString);
		if (onDead != null)
			onDead(MyPosition, this, playerKilled);
		Remove();
	}

	/// <summary>
	/// Back to its pool (or gone, when it came from none) without any event.
	/// </summary>
	public virtual void Remove()
	{
		removed = true;
		dead = true;
		FastPool p = pool != null ? pool : asset != null && asset.prefab != null ? FastPoolManager.GetPool(asset.id, asset.prefab) : null;
		if (p != null)
			p.FastDestroy(gameObject);
		else
			Destroy(gameObject);
	}

	/// <summary>
	/// Loot that could not be taken stays and may be picked up again.
	/// </summary>
	public void Pickable()
	{
		pickable = true;
	}

	protected void Pickup()
	{
		if (!pickable || !Alive)
			return;
		pickable = false;
		if (onPickup != null)
			onPickup(MyPosition, this, Mathf.Max(quantity, itemProperties.Quantity));
	}

	protected void RoundMyPosition()
	{
		Vector2 p = MyRoundedPosition;
		myTransform.position = new Vector3(p.x, p.y, myTransform.position.z);
	}

	/// <summary>
	/// Lights the field of view around this object on floor.
	/// </summary>
	protected void RegisterLight(int floor)
	{
		if (lightRegistered || asset.LightRadius <= 0)
			return;
		lightRegistered = true;
		FovController.Instance.RegisterRevealer(this, floor);
	}

	/// <summary>
	/// Keeps the drawing order by depth: lower on the screen is nearer.
	/// </summary>
	protected void UpdateZ()
	{
		Vector3 p = myTransform.position;
		myTransform.position = new Vector3(p.x, p.y, p.y * 0.01f);
	}

	protected void DamagedEffect()
	{
		if (canShowEffect && asset.damagedEffect > 10000)
			FastPoolManager.GetPool(asset.damagedEffect).FastInstantiate(SpritePosition, Quaternion.identity);
	}

	protected void DamagedSound()
	{
		GameController.instance.sound.PlaySfx(Sfx.hit);
	}

	protected void DeadSound()
	{
		GameController.instance.sound.PlaySfx(asset.useSound);
	}

	protected void DeadEffect()
	{
		DamagedEffect();
	}
}
