using System;
using UnityEngine;

/// <summary>
/// The player's looks to choose from at character creation, and the base stats of the player unit.
/// </summary>
public class PlayerAsset : ObjectAsset
{
	[Serializable]
	public class Hair
	{
		public Sprite sprite;
	}

	public Hair[] hair;
	public Sprite[] face;
	public float MoveSpeed = 2.5f;
	public int MaxHunger = 100;
}
