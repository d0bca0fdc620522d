using UnityEngine;

/// <summary>
/// One shop offer: Qty of item for Cost copper when Coins is set, otherwise Cost of costCurrency
/// (the diamond for gems, or any item).
/// </summary>
public class IAPAsset : ScriptableObject
{
	public ObjectAsset item;
	public int Qty = 1;
	public int Cost;
	public bool Coins = true;
	public ObjectAsset costCurrency;
}
