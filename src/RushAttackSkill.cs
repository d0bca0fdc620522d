/*
 * Charges the unit at its target by letting physics move its rigidbody under a single push, flags
 * it as knocked back, and clears that flag after 0.2 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;

public class RushAttackSkill : UnitSkills{

	public RushAttackSkill(){}

	public override void SpecialAttack (){
		if( unit.target != null ){
			unit.Knockbacked ( true );
			unit.RigidBody.isKinematic = false;
			GameController.instance.sound.PlaySfx( Sfx.footsteps );
			Vector2 dir = unit.target.MyPosition - unit.MyPosition;
			// The direction is not normalized, so a target twice as far away gets twice the force.
			unit.RigidBody.AddForce( dir * 175f );
			CoolDown ();
			// Cancelled along with this GameObject, so the flag reset is skipped if the object
			// goes away first.
			Timing.RunCoroutine( _MyCoolDown().CancelWith( gameObject ) );
		}
	}
	IEnumerator<float> _MyCoolDown(){
		yield return Timing.WaitForSeconds( 0.2f );
		unit.Knockbacked ( false );
	}
	public override bool CanUse (){
		return canUse && Random.Range( 0f, 1f ) < 0.1f;
	}
}
