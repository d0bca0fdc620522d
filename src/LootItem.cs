/*
 * Ground loot that is picked up when interacted with or touched by a collider on the player layer.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class LootItem : Objects
{
    public override void InitLootable(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
    {
        base.InitLootable(pos, prop, delay, currentFloor);
        quantity = 1;
    }

	public override bool Interact()
	{		
		Pickup();
		return true;
	}

    void Shake()
    {
        spriteTransform.DOShakeRotation(0.25f, 9, 1, 90, true);
    }

	void OnTriggerEnter2D(Collider2D col)
	{
		if(col.gameObject.layer == Definitions.kPlayerLayer)
        {
            // Online, only the local player's own collider triggers pickup; other players' touches
            // are ignored here.
            if (GameController.instance.multiplayer.online)
            {
                if (col.GetComponent<PlayerController>().Mine)
                    Pickup();

                return;
            }

            Pickup();
		}
	}
}
