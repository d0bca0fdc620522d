using System;
using UnityEngine;

/// <summary>
/// The prize wheel's sets of twelve gifts; one set is in use until the next spin. Never marks a
/// slot the wheel may not stop on.
/// </summary>
public class GiftsSpinnerAsset : ScriptableObject
{
	[Serializable]
	public class GiftSlot
	{
		public ObjectAsset gift;
		public int Qty = 1;
		public bool Never;
	}

	[Serializable]
	public class GiftDay
	{
		public GiftSlot[] gifts;
	}

	public GiftDay[] days;
}
