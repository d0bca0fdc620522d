/*
 * Drives a companion unit that follows its owner, picks the nearest object on its attack layers
 * and attacks it when in range. InitUnit makes the local player the owner, and SetMaster can hand
 * ownership to another networked player, who is then told by RPC to sync the pet. Each RunLoop
 * tick either attacks or moves: Wander trails the owner, FindTarget takes a strictly closer hit as
 * the new target, and CheckTargetIsValid refreshes targetDistance. Position changes go to the
 * master client, which kills the pet when the reported floor differs from its own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;

public class PetUnit : Unit {

	/// <summary>
	/// Owner the pet follows; offline, the pet dies as soon as this is no longer the local player.
	/// </summary>
	private Objects masterTarget;

	public override void InitUnit(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0) {
		base.InitUnit(pos, prop, delay, currentFloor);
        masterTarget = GameController.instance.player;
	}

    /// <summary>
    /// Only a player in otherPlayers can match, so passing the local player leaves the owner set by
    /// InitUnit; a match without a PlayerController tag object destroys the networked pet instead.
    /// </summary>
    public void SetMaster(PhotonPlayer master)
    {
        for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
        {
            if (PhotonNetwork.otherPlayers[i] == master)
            {
                PlayerController ctrler = (PlayerController)PhotonNetwork.otherPlayers[i].TagObject;
                if(ctrler != null)
                {
                    masterTarget = ctrler;
                    // Sent only to the new owner, whose client registers the pet with its own
                    // local player.
                    photonView.RPC("RpcSetMaster", master);
                }      
                else
                {
                    PhotonNetwork.Destroy(gameObject);
                }
                break;
            }
        }
    }

    [PunRPC]
    void RpcSetMaster()
    {
        GameController.instance.player.SyncPet(this);
    }

	/// <summary>
	/// Repeats every DespawnTimer seconds by restarting itself under instanceIdString, and kills
	/// the pet at the first check that finds no target or a target on another floor; a timer of
	/// zero or less never despawns.
	/// </summary>
	override protected IEnumerator<float> _DespawnTimer() {
		if(Asset.DespawnTimer > 0) {
			yield return Timing.WaitForSeconds(Asset.DespawnTimer);
			if(target == null || myFloor != target.CurrentFloor) {
				Dead();
			} else {
				Timing.RunCoroutine(_DespawnTimer(), instanceIdString);
			}
		} else {
			yield return 0;
		}
	}

    public void SetPosition(Vector2 position, int currentFloor)
    {
        if (GameController.instance.multiplayer.inRoom)
            photonView.RPC("RpcSetPosition", PhotonTargets.MasterClient, position, currentFloor);
        else
            RpcSetPosition(position, currentFloor);
    }

    [PunRPC]
    void RpcSetPosition(Vector2 position, int currentFloor)
    {
        myTransform.position = position;
        // Only the master kills the pet, so on other clients a floor mismatch just moves it.
        if(CurrentFloor != currentFloor && GameController.instance.multiplayer.IsMaster)
        {
            dead = true;
            CheckDead();
        }
    }

    override protected void RunLoop()
    {
        if(!dead && GameController.instance.IsPlaying())
        {
            if (!GameController.instance.multiplayer.inRoom && GameController.instance.player != masterTarget)
            {
                Dead();
                return;
            }
            if (knockedback)
                return;
            if (target)
                CheckTargetIsValid();
            if (target && targetDistance < Asset.AttackRange)
            {
                // The animator flag and syncMoving change only on transitions, so the two stay in
                // step.
                if (anim.GetBool(Definitions.anim_Moving))
                {
                    syncMoving = false;
                    anim.SetBool(Definitions.anim_Moving, false);
                }
                DoAttack();
            }
            else
            {
                if (targetDistance > Asset.sightRange) target = null;
                if(!anim.GetBool(Definitions.anim_Moving))
                {
                    syncMoving = true;
                    anim.SetBool(Definitions.anim_Moving, true);
                }
                SeekOrGoToTarget();
            }
        }
    }

    private float TargetDistance
    {
        get
        {
            return Vector2.Distance(target.SpritePosition, SpritePosition);
        }
    }

    private PetUnitAsset Asset
    {
        get
        {
            return (PetUnitAsset)asset;
        }
    }

    private int WaitInSecs(int i)
    {
        return i * TimeController.Instance.HourInSeconds;
    }
    #region ObjectInteraction

    override public bool Interact(ObjectAsset obj)
    {
        return true;
    }

    #endregion

    override protected void CheckTargetIsValid()
    {
        targetDistance = TargetDistance;
    }

    override protected void Wander()
    {
        if (masterTarget == null)
            return;
        
        // 2.25 is 1.5 squared, so the pet halts within 1.5 units of its owner.
        if (Vector2.SqrMagnitude(MyPosition - masterTarget.MyPosition) < 2.25f)
        {
            return;
        }
        Vector2 dir = MyPosition + WalkWander(masterTarget.MyPosition);
        Vector2 chck = dir;
        chck.x += 0.5f;
        chck.y += 0.5f;
        if (GameController.instance.map.CheckFloorObjectWalkable(chck))
        {
            // The unit direction clamped to 0.35, times 5, gives 1.75, so speed is the lower of
            // 1.75 and MoveSpeed.
            Vector2 by = Vector2.ClampMagnitude((dir - MyPosition).normalized, 0.35f);
            velocity = Vector2.ClampMagnitude(by * 5.0f, MoveSpeed);
            myRigid.velocity = velocity;
            UpdateZ();
        }
    }

    override protected bool FindTarget()
    {
        int hitCount = Physics2D.CircleCastNonAlloc(myTransform.position, Asset.sightRange, Vector2.down, targets, 1.0f, Asset.attackLayers);
        Objects closestObj = null;

        if (hitCount > 0)
        {
            // A hit must be strictly closer than the current target to replace it; if the target
            // is already closest, false is returned but the target is kept.
            float distance = target ? Vector2.SqrMagnitude(MyPosition - target.MyPosition) : 1000000f;
            for (int i = 0; i < hitCount; i++)
            {
                Objects objs = targets[i].collider.GetComponent<Objects>();
                if (objs != null && objs != this)
                {
                    float distancePlayer = Vector2.SqrMagnitude(MyPosition - objs.MyPosition);
                    if (distancePlayer < distance)
                    {
                        distance = distancePlayer;
                        closestObj = objs;
                    }
                }
            }
            if (closestObj)
                target = closestObj;
            else
                return false;
            return true;
        }

        return false;
    }
}
