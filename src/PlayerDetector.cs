using UnityEngine;

/// <summary>
/// The dungeon's waiting area: Detect counts the players within radius of it and reports the
/// count.
/// </summary>
public class PlayerDetector : MonoBehaviour
{
	public delegate void InDungeonWaitingArea(int count);
	public event InDungeonWaitingArea inDungeonWaitingArea;

	[SerializeField]
	float radius = 3f;

	RaycastHit2D[] hits = new RaycastHit2D[10];

	public void Detect()
	{
		int count = Physics2D.CircleCastNonAlloc(transform.position, radius, Vector2.down, hits, 0f, 1 << Definitions.kPlayerLayer);
		if (inDungeonWaitingArea != null)
			inDungeonWaitingArea(count);
	}
}
