/*
 * Base for unit skills. Awake caches the Unit on the same GameObject. Subclasses override CanUse
 * and SpecialAttack and call CoolDown, which blocks the skill for four seconds.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;

public class UnitSkills : MonoBehaviour {

	protected Unit unit;
	protected bool canUse = true;

	private void Awake () {
		unit = GetComponent<Unit>();
	}

	public virtual void SpecialAttack (){}

	/// <summary>
	/// The base skill is never usable.
	/// </summary>
	public virtual bool CanUse (){
		return false;
	}

	protected void CoolDown (){
		Timing.RunCoroutine( _CoolDown () );
	}

	/// <summary>
	/// A second call during a cooldown starts another coroutine, and the first one still sets
	/// canUse back to true when its four seconds end.
	/// </summary>
	protected IEnumerator<float> _CoolDown(){
		canUse = false;
		yield return Timing.WaitForSeconds( 4f );
		canUse = true;
	}
}
