/*
 * Fires pooled projectiles at the current target after an attack animation. DoAttack starts the
 * animation, a short aiming coroutine and the cooldown once per cooldown; _DoAttack plays the
 * sound and fires, and when MasterRpc is set the shot is replayed on other clients by RPC.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using MovementEffects;

public class RangedUnit : Unit {

	[SerializeField]
	private Transform weaponTransform;

	override protected void DoAttack()
    {
		if(!coolingDown)
        {
			coolingDown = true;
			UpdateTargetFaceDirection();
			myRigid.isKinematic = true;
			anim.SetTrigger(Definitions.anim_Attack);
			Timing.RunCoroutine(_UpdateWeaponFaceDirection().CancelWith(gameObject));
			Timing.RunCoroutine(_CoolDown().CancelWith(gameObject));
		}
	}

	protected IEnumerator<float> _UpdateWeaponFaceDirection() {
		// Five steps of 0.05 seconds keep the weapon turned toward the target for 0.25 seconds.
		int times = 5;
		while(times > 0) {
			times--;
			yield return Timing.WaitForSeconds(0.05f);
			if(target != null) {
				Vector2 direction = (target.MyPosition - (Vector2)weaponTransform.position).normalized;
				weaponTransform.up = direction;
			}
		}
	}

	override protected IEnumerator<float> _DoAttack() {
        AttackSound();
		FireMissile();
		yield return 0;
	}

	private void FireMissile() {
        // Without a target no projectile is taken from the pool.
        if (target != null)
        {         
            GameObject ammo = FastPoolManager.GetPool(Asset.ammoAsset.id, Asset.ammoAsset.prefab).FastInstantiate();
            Vector2 direction = (target.MyPosition - (Vector2)weaponTransform.position).normalized;
            weaponTransform.up = direction;
            ammo.GetComponent<Ammo>().Launch(gameObject, (Vector2)weaponTransform.position, direction, CurrentFloor);
            if (GameController.instance.multiplayer.MasterRpc)
                photonView.RPC("RpcFireMissileOnClients", PhotonTargets.Others, (Vector2)weaponTransform.position, direction, CurrentFloor, 0, true);
        }
    }

    [PunRPC]
    protected void RpcFireMissileOnClients(Vector2 position, Vector2 direction, int floor, int extraDmg, bool enemy)
    {
        GameObject ammo = FastPoolManager.GetPool(Asset.ammoAsset.id, Asset.ammoAsset.prefab).FastInstantiate();
        ammo.GetComponent<Ammo>().Launch(gameObject, position, direction, floor, extraDmg, enemy);
    }
}
