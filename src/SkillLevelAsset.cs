using System;
using UnityEngine;

/// <summary>
/// The experience thresholds of one skill's levels, in order.
/// </summary>
public class SkillLevelAsset : ScriptableObject
{
	[Serializable]
	public struct SkillLevel
	{
		public int ExpRequired;
	}

	public SkillLevel[] levels;
}
