/*
 * Periodically spawns extra units near itself. Setup copies the summon settings from the unit
 * asset; Ability accumulates Time.deltaTime up to the interval, rolls the chance when the target
 * is within 5 units, then plays the animation, sound and effect and spawns summonCount units
 * through the spawner for the current mode.
 */
using UnityEngine;
using MovementEffects;

public class SummonerUnit : Unit {
    
    /// <summary>
    /// Seconds since the last roll; reset each time the interval passes, whether or not a summon
    /// follows.
    /// </summary>
    private float lastSummon = 0;
    
    private float chance;
    private int interval;
    private ObjectAsset toSummon;
    private int summonCount;
    private Sfx summonSound;
    private int summonEffect;
    /// <summary>
    /// After a summon it is set to 2, so the next two successful rolls are spent and the third
    /// summons again.
    /// </summary>
    private int preventSummonStackCount = 0;
    
    protected override void Setup()
    {
        base.Setup();
        interval = asset.Asset<UnitAsset>().SummonInterval;
        chance = asset.Asset<UnitAsset>().SummonChance;
        toSummon = asset.Asset<UnitAsset>().summonUnit;
        summonCount = asset.Asset<UnitAsset>().SummonCount;
        summonEffect = (int)asset.Asset<UnitAsset>().summonEffect;
        summonSound = asset.Asset<UnitAsset>().summonSound;
    }

    protected override void Ability()
    {
        lastSummon += Time.deltaTime;
        if (lastSummon > interval)
        { 
            lastSummon = 0;
            if(targetDistance <= 5 && Random.Range(0.0f, 1.0f) < chance)
            {
                if(preventSummonStackCount > 0)
                {
                    preventSummonStackCount--;
                    return;
                }
                preventSummonStackCount = 2;
                anim.SetTrigger(Definitions.anim_Attack);
                SummonSound();
                SummonEffect();
                Summon();
            }
        }
    }

    protected void SummonSound()
    {
        if (gameObject.activeInHierarchy)
        {
            GameController.instance.sound.PlaySfx(summonSound);
        }        
    }

    protected void SummonEffect()
    {
        if (gameObject.activeInHierarchy && summonEffect > 10000)
        {
            FastPoolManager.GetPool(summonEffect).FastInstantiate(SpritePosition, Quaternion.identity);
        }
    }

    private void Summon()
    {
        for (int i = 0; i < summonCount; i++)
        {
            // Each summon lands at a random offset of up to 2 units on each axis, inside a 4 by 4
            // square around the summoner; only the map spawner also takes the floor.
            float newX = Random.Range(-2.0f, 2.0f);
            float newY = Random.Range(-2.0f, 2.0f);
            if (GameController.instance.multiplayer.Arena)
            {
                GameController.instance.arenaController.SpawnUnit(MyPosition.x + newX, MyPosition.y + newY, toSummon);
            }  
            else if (GameController.instance.multiplayer.Dungeon)
            {
                GameController.instance.dungeonController.SpawnUnit(MyPosition.x + newX, MyPosition.y + newY, toSummon);
            }
            else
            {
                GameController.instance.map.SpawnUnit(MyPosition.x + newX, MyPosition.y + newY, toSummon, myFloor);
            }
        }
    }
}
