/*
 * Holds a dungeon's level range, music and four pools of assets for units, mini bosses, bosses and
 * treasures, each drawn from with replacement.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dungeon's level range, music and the units rolled for its spawn points.
/// </summary>
public class DungeonAsset : ScriptableObject
{
	public int MinLevel;
	public int MaxLevel;
	public Music music;
	public ObjectAsset[] units;
	public ObjectAsset[] miniBosses;
	public ObjectAsset[] bosses;
	public ObjectAsset[] treasures;

	public List<ObjectAsset> RollUnit(int count) { return Roll(units, count); }
	public List<ObjectAsset> RollTreasure(int count) { return Roll(treasures, count); }
	public List<ObjectAsset> RollMiniBosses(int count) { return Roll(miniBosses, count); }
	public List<ObjectAsset> RollBosses(int count) { return Roll(bosses, count); }

	/// <summary>
	/// Integer Random.Range excludes its upper bound, so a 2-entry array gives index 0 or 1;
	/// duplicates can occur, and count 0 or less returns an empty list.
	/// </summary>
	List<ObjectAsset> Roll(ObjectAsset[] from, int count)
	{
		List<ObjectAsset> rolled = new List<ObjectAsset>();
		for (int i = 0; i < count; i++)
			rolled.Add(from[Random.Range(0, from.Length)]);
		return rolled;
	}
}
