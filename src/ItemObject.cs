/*
 * Places a world item that loses hit points when hit bare-handed or with a weapon, as its asset
 * allows, and drops resources once those reach zero. Load picks the instance id behind the
 * per-object save key, and touches on configured layers make it wobble.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class ItemObject : Objects
{
	bool shakeOnTouch;
	LayerMask shakeOnTouchLayers;
    
    protected override void Setup()
    {
        base.Setup();
        InitSaveData();
    }

	string SavePath
	{
        get { return GameController.instance.SlotSavePath + "&tag=itemObject_" + instanceIdString; }
	}

    public override WorldObjectSaveData Save()
    {
        UpdateBasicSaveData();
        return saveData;
    }

    /// <summary>
    /// If nothing is stored under the key built from the given id, the object falls back to Unity's
    /// own instance id and leaves saveData untouched.
    /// </summary>
    public override void Load(int id) 
    {
        instanceId = id;
		instanceIdString = instanceId.ToString();

        if (!ES2.Exists(SavePath))
        {
            instanceId = GetInstanceID();
            instanceIdString = instanceId.ToString();
			return;
        }

        saveData.instanceId = id;
    }

    public override void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
    {
		base.InitPlaced (pos, prop, delay, currentFloor, mine);

		currentHP = asset.HP;
		dead = false;
		canShowEffect = true;
		quantity = 1;
		shakeOnTouch = asset.shakeOnTouch;
		shakeOnTouchLayers = asset.shakeOnTouchLayers;
    }

	public override bool Interact(ObjectAsset obj)
	{
		// Bare hands count only when no object is passed; a passed object counts only if it is a
		// weapon and the asset accepts weapons.
		if(((ItemAsset)asset).Handsable && obj == null
		||
		    obj != null && ((ItemAsset)asset).Weaponable && obj.Weapon)			
		{
			int dmg = (obj == null) ? Definitions.kHandsDamage : obj.Damage;
			TakeDamage(dmg);
			return true;
		}

		return false;
	}
		
	void TakeDamage(int dmg = 1)
	{		
		if(!mine)
			return;
		
		currentHP -= dmg;

		Shake();
		DamagedEffect();
		DamagedSound();

		if (currentHP <= 0)
		{
			Drop();
			dead = true;
			Dead(false);			
		}
	}
		
	void Shake()
	{
		spriteTransform.DOShakePosition(Definitions.kShakeSpeed, Definitions.kShakePower);
	}
	
	void Shiver()
	{
		spriteTransform.DOPunchRotation(Definitions.kShiverPower, Definitions.kShiverDuration, 3);
	}

	ResourceAsset ItemAsset
	{
		get{return (ResourceAsset)asset;}
	}
	
	void Drop()
	{
        if(mine)
        {
            ItemAsset.DropItems(MyPosition);
        }
	}
    
	void OnTriggerEnter2D(Collider2D col)
	{
		if(shakeOnTouch)
		if(shakeOnTouchLayers == (shakeOnTouchLayers | (1 << col.gameObject.layer)))
		{
			Shiver();
		}
	}
}
