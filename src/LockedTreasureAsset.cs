using UnityEngine;

/// <summary>
/// A chest opened with a key gives one roll of its treasures.
/// </summary>
public class LockedTreasureAsset : ItemAsset
{
	public ItemDrop[] Treasures;

	/// <summary>
	/// Rolls each treasure in order against its chance; the first that passes is given, and an
	/// empty roll has no item.
	/// </summary>
	public RolledItem RollItem()
	{
		RolledItem rolled = new RolledItem();
		for (int i = 0; i < Treasures.Length; i++)
		{
			if (Treasures[i].always || Random.Range(0f, 1f) <= Treasures[i].chance)
			{
				rolled.item = Treasures[i].item;
				rolled.qty = Random.Range(Treasures[i].MinQty, Treasures[i].MaxQty + 1);
				break;
			}
		}
		return rolled;
	}
}
