/*
 * Stair hole that sends the player down or up a floor at its position shifted half a unit on each
 * axis, so (4, 7) becomes (4.5, 7.5). Tools never trigger it.
 */
using UnityEngine;

public class HoleDown : Objects
{
    public bool down;

    private void Start()
    {
        if (!down)
        {
            RoundMyPosition();
            RegisterLight(1);
        }
    }

    public override bool UseStairs()
    {
        EnterStairs();
        return true;
    }

	public override bool Interact(ObjectAsset obj) {
		if (obj == null || !obj.Tool) {
			EnterStairs ();
		}
		return true;
	}

    protected void EnterStairs()
    {
		Vector2 pos = MyPosition;
		pos.x += 0.5f;
		pos.y += 0.5f;
		if (down) {
			GameController.instance.map.GoDown (pos);
		} else {
			GameController.instance.map.GoUp (pos);
		}
    }
}
