using UnityEngine;

/// <summary>
/// Trees, rocks, bushes, fishing waters and chests: what breaking or working them drops.
/// </summary>
public class ResourceAsset : ItemAsset
{
	public ItemDrop[] drops;

	/// <summary>
	/// Rolls every drop against its chance (always-drops pass) and spawns the rolled quantity plus
	/// extra as loot at position; after one unique drop no other unique drop is rolled. Returns
	/// whether anything dropped.
	/// </summary>
	public bool DropItems(Vector2 position, int extra = 0, bool scatter = true)
	{
		bool dropped = false;
		bool uniqueDropped = false;
		for (int i = 0; i < drops.Length; i++)
		{
			if (drops[i].unique && uniqueDropped)
				continue;
			if (drops[i].always || Random.Range(0f, 1f) <= drops[i].chance)
			{
				int qty = Random.Range(drops[i].MinQty, drops[i].MaxQty + 1) + extra;
				GameController.instance.map.LootSpawn(position, drops[i].item, scatter, -1, qty);
				dropped = true;
				uniqueDropped |= drops[i].unique;
			}
		}
		return dropped;
	}
}
