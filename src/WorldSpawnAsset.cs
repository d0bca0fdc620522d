using System;
using UnityEngine;

/// <summary>
/// Per floor: the spawn budget and the units that spawn by day and by night, each with a chance.
/// </summary>
public class WorldSpawnAsset : ScriptableObject
{
	[Serializable]
	public class FloorSpawn
	{
		public int limit = 10;
		public ItemDrop[] day;
		public ItemDrop[] night;

		/// <summary>
		/// Picks one unit of the day or night list by its chance; null when none passes.
		/// </summary>
		public ObjectAsset RollUnit(bool dayTime)
		{
			ItemDrop[] list = dayTime ? day : night;
			if (list == null || list.Length == 0)
				return null;
			ItemDrop drop = list[UnityEngine.Random.Range(0, list.Length)];
			return UnityEngine.Random.Range(0f, 1f) <= drop.chance ? drop.item : null;
		}
	}

	public FloorSpawn[] spawns;
}
