/*
 * NPC unit that follows the local player, or walks to the nearest object whose asset is its
 * station. It follows the player while the player is in sight range and wears equipment with the
 * asset's follow property. Reaching a non-player target within attack range marks the NPC
 * stationed. ES2 saves and loads that flag, and the flag keeps the repeating despawn timer from
 * killing the NPC. On interaction, a stationed NPC without a weapon involved opens its HUD panel;
 * otherwise a thinking bubble shows for five seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using MovementEffects;
using Mad.Utility;

/// <summary>
/// used for NPC
/// </summary>
public class NPCUnit : Unit {
	/// <summary>
	/// Set on reaching a station or by Stationed(); RunLoop clears it whenever the NPC has no
	/// target.
	/// </summary>
	private bool stationed;

    [SerializeField]
    protected SpriteRenderer thinkingBubble;

    public ObjectAsset[] items; //items that can be accepted as interaction

	/// <summary>
	/// Init unit asset things here
	/// </summary>
	protected override void Setup() {
		base.Setup();

		//setup thinkingbubble
		if(thinkingBubble != null) {
			thinkingBubble.sprite = Asset.wantBubble;
			thinkingBubble.gameObject.SetActive(false);
		}
	}

	public override WorldObjectSaveData Save()
	{
        // saveData is refreshed and returned for the base unit, while the stationed flag is
        // written separately to SavePath.
        UpdateBasicSaveData();

        NpcUnitSaveData npcUnitSaveData = new NpcUnitSaveData();
        npcUnitSaveData.stationed = this.stationed;
        ES2.Save<NpcUnitSaveData>(npcUnitSaveData, SavePath);
        return saveData;
	}

	public override void Load(int id)
	{
		instanceId = id;
        instanceIdString = instanceId.ToString();
        if (ES2.Exists(SavePath))
		{
			NpcUnitSaveData npcUnitSaveData = ES2.Load<NpcUnitSaveData>(SavePath);
			this.stationed = npcUnitSaveData.stationed;
			// A restored stationed NPC kills the coroutines tagged with its Unity instance ID.
			if(this.stationed) Timing.KillCoroutines(GetInstanceID().ToString());
			saveData.instanceId = id;
		}
		else
		{
			// With no saved NPC data, the given id is replaced by the Unity instance ID.
			instanceId = GetInstanceID();
			instanceIdString = instanceId.ToString();
		}
	}


    public override void InitUnit(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0) {    
        base.InitUnit(pos, prop, delay, currentFloor);
        thinkingBubble.gameObject.SetActive(false);
        //Remove previous coroutines ( despawn timer)
        if(stationed) Timing.KillCoroutines(instanceIdString);
    }

	/// <summary>
	/// Every DespawnTimer seconds the master kills a non-stationed NPC that has no target or is on
	/// a different floor from it. Otherwise the timer reschedules itself under the same tag,
	/// cancelled with the gameObject. With a non-positive timer it yields once and stops.
	/// </summary>
	protected override IEnumerator<float> _DespawnTimer() {
		if(Asset.DespawnTimer > 0) {
			yield return Timing.WaitForSeconds(Asset.DespawnTimer);
			if (target == null || myFloor != target.CurrentFloor) {
				if (!stationed && GameController.instance.multiplayer.IsMaster) {
					Dead(false); //no destroy, let network destroy
					yield break;
				}
			}

			Timing.RunCoroutine(this._DespawnTimer().CancelWith(gameObject), instanceIdString); //run again until free
		}
		else yield return 0f;
	}

	public void Stationed() {
		stationed = true;
	}

	public bool IsStationed {
		get { return stationed; }
	}

	protected override void RunLoop() {
		if(dead || !GameController.instance.IsPlaying(true)) return;
		if(knockedback) return;

		if (target != null) {
			CheckTargetIsValid();
		} else {
			// Losing the target also drops stationed, so the despawn check applies again.
			stationed = false;
		}

		//attack
		if(target != null && targetDistance < Asset.AttackRange) {
			// The animator bool and syncMoving change only on transitions, not every tick.
			if(anim.GetBool(Definitions.anim_Moving)) {
				syncMoving = false;
				anim.SetBool(Definitions.anim_Moving, false);
			}
			DoAttack();
		} else {
			//out of range, remove target
			if(targetDistance > Asset.sightRange) target = null;

			//move to target
			if(!anim.GetBool(Definitions.anim_Moving)) {
				syncMoving = true;
				anim.SetBool(Definitions.anim_Moving, true);
			}
			SeekOrGoToTarget();
		}
	}

    private float TargetDistance {
        get { return Vector2.Distance(target.SpritePosition, SpritePosition); }
    }

    private NPCAsset Asset {
        get { return (NPCAsset)asset; }
    }

    private int WaitInSecs(int i) {
        return i * TimeController.Instance.HourInSeconds;
    }

    protected override void DoAttack()
    {
        // No damage is dealt; reaching a station-type target in range is what marks the NPC
        // stationed.
        if (target.gameObject.layer != Definitions.kPlayerLayer)
            stationed = true;
    }

	public override bool Interact(ObjectAsset obj) {
		if(stationed) {
			// A weapon skips the station panel and falls through to the bubble.
			if(obj == null || !obj.Weapon) {
				//Stay at one position and interact        
				StationInteract();
				return true;
			}
		}
		//show thinking bubble
		if(!thinkingBubble.gameObject.activeInHierarchy) 
		{
			Timing.RunCoroutine(_ShowNPCBubble().CancelWith(gameObject));
		}

		//don't need event result thing
		return true;
    }

    void OnDisable() {
        // The bubble coroutine runs with CancelWith(gameObject) and can stop before hiding it, so
        // disabling hides it here.
        if(thinkingBubble != null) {
            thinkingBubble.gameObject.SetActive(false);
        }
    }

	protected IEnumerator<float> _ShowNPCBubble() {
		thinkingBubble.gameObject.SetActive(true);
		yield return Timing.WaitForSeconds(5f);
		thinkingBubble.gameObject.SetActive(false);
	}

	protected void StationInteract()
    {
		GameController.instance.hud.ShowNPC(Asset);
    }

    protected override void CheckTargetIsValid() {
        //Current target is the player
        if (target.gameObject.layer == Definitions.kPlayerLayer) {
            if (!CanFollowPlayer())
                target = null;
        }
        else
            targetDistance = TargetDistance;
    }

    protected bool CanFollowPlayer() {
        // Following happens only in the local player's own world.
        if (GameController.instance.player != null && GameController.instance.multiplayer.MyWorld) {
            float distance = Vector2.Distance(MyPosition, GameController.instance.player.MyPosition);
            if (distance < Asset.sightRange && GameController.instance.player.EquipmentPropertiesContain(Asset.followProperty)) {
                targetDistance = distance; 
                target = GameController.instance.player;
                return true;
            }
        }

        return false;
    }

    protected override bool FindTarget() {
        if (this.CanFollowPlayer()) {
            return true;
        }
        else {
            // Hits are written into the preallocated targets buffer; count is how many were
            // stored.
            int count = Physics2D.CircleCastNonAlloc((Vector2)this.myTransform.position, Asset.sightRange, Vector2.down, targets, 1f, (int)Asset.attackLayers);
            Objects closest = null;
            if (count <= 0)
                return false;
            // Stations must beat the current target's distance, or 100 with none. With a target 8
            // away, a station 5 away replaces it; a station 9 away does not.
            float closestDistance = target != null ? Vector2.Distance(MyPosition, target.MyPosition) : 100f;
            Objects candidate = null;
            for (int index = 0; index < count; ++index) {
                candidate = targets[index].collider.GetComponent<Objects>();
                if (candidate.asset == Asset.station) {
                    float distance = Vector2.Distance(MyPosition, (Vector2)targets[index].transform.position);
                    if (distance < closestDistance) {
                        closestDistance = distance;
                        closest = candidate;
                    }
                }
            }
            if (closest != null)
                this.target = closest;
            // Returns true whenever the cast found anything, even if no station was among the
            // hits.
            return true;
        }
    }
}
