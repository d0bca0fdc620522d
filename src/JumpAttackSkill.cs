/*
 * Leaps the unit onto its target with a DOTween jump, starts the unit's attack and locks the skill
 * for the shared cooldown.
 */
using UnityEngine;
using DG.Tweening;

public class JumpAttackSkill : UnitSkills {

	public JumpAttackSkill(){}
	public override void SpecialAttack (){
		if( unit.target != null ){
			unit.MyTransform.DOJump ( unit.target.MyPosition, 2f, 1, 0.5f );
			unit.RunAttackCoroutine();
			CoolDown ();
		}
	}
	public override bool CanUse (){
		// Passes on about one call in ten while off cooldown.
		return canUse && Random.Range( 0f, 1f ) < 0.1f;
	}
}
