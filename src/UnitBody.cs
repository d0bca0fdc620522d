/*
 * Base for unit bodies that keeps the previous integer X and Y, reports the GameObject's layer and
 * a default "Player" title, and spawns pooled damage numbers.
 */
using UnityEngine;
using DG.Tweening;

public class UnitBody : Objects {

	protected int prevX;
	protected int prevY;


	public UnitBody(){}

	public int PrevX{
		get{ return prevX; } 
		set{ prevX = value; }
	}
	public int PrevY{
		get{ return prevY; }
		set{ prevY = value; }
	}

	public virtual string Title{
		get{ return "Player"; }
	}

	public int Layer{
		get{ return gameObject.layer; }
	}

	/// <summary>
	/// Takes a text object from the damage-text pool and places it at the sprite's position. The
	/// player flag chooses SetPlayerDamage over SetDamage.
	/// </summary>
	protected void ShowDamageText( int damage, bool crit, bool player = false ){
		GameObject go = FastPoolManager.GetPool( Definitions.kDmgTextPoolId ).FastInstantiate();
		if( player ){
			go.GetComponent<DamageText>().SetPlayerDamage( damage, null, crit, spriteTransform.position );
		}
		else{
			go.GetComponent<DamageText>().SetDamage( damage, null, crit, spriteTransform.position );
		}
	}

}
