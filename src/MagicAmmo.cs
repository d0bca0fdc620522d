/*
 * Resolves a projectile's 2D trigger hits. It ignores its shooter, ignores enemies when an enemy
 * fired it, and ignores players hit by a player's shot unless PVP or arena battle mode is on. A
 * player or enemy hit is damaged only on the master client, but the projectile is removed on every
 * client. Any other collider ends the projectile only when its asset dies on collision.
 */
using UnityEngine;
using Mad.Utility;
using MovementEffects;

public class MagicAmmo : Ammo 
{
    protected override void OnTriggerEnter2D(Collider2D col)
    {
        // hit self and enemy shooter
        if (col.gameObject == shooter || (enemy && col.gameObject.layer == Definitions.kEnemyLayer))
            return;

        // Avoid player hits player in pvp
        if(col.gameObject.layer == Definitions.kPlayerLayer && !enemy)
        {
            // Both flags must be off to skip the hit; either one alone allows player-versus-player
            // damage.
            if(!GameController.instance.multiplayer.PVP && 
                !GameController.instance.pvpArenaController.BattleMode)
            {
                return;
            }
        }

        // hit self and enemy shooter
        if (col.gameObject == shooter || (enemy && col.gameObject.layer == Definitions.kEnemyLayer))
            return;

        if (col.gameObject.layer == Definitions.kPlayerLayer || 
            col.gameObject.layer == Definitions.kEnemyLayer)
        {
            // Only the master applies damage and status effects, so one hit is not applied once
            // per client.
            if (GameController.instance.multiplayer.IsMaster)
            {
                Objects hitObject = col.GetComponent<Objects>();
                if (hitObject != null)
                {
                    // The cast truncates extraDamage, so Damage 10 with extraDamage 2.7 deals 12.
                    hitObject.TakeDamage(asset.Damage + (int)extraDamage, null, false, true);
                }
                if (Asset.statusEffect != StatusEffect.None)
                {
                    TryStatusEffect(hitObject);
                }
            }
            
            Dead(false);
            return;
        }

        if (Asset.deathOnCollision)
        {
            var l = col.GetComponent<Objects>();
            // Objects whose asset has a positive LightRadius let the projectile pass through.
            if (l != null && l.asset != null && l.asset.LightRadius > 0)
                return;
            
            DeadSound();
            DeadEffect();
            Dead(false);
        }
    }
}
