using UnityEngine;

/// <summary>
/// The fishing bar's ball: while it overlaps the target the line reels in, off it the fish pulls
/// away.
/// </summary>
public class FishingBall : MonoBehaviour
{
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.transform == GameController.instance.fishing.target)
			GameController.instance.fishing.Hit(true);
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (other.transform == GameController.instance.fishing.target)
			GameController.instance.fishing.Hit(false);
	}
}
