using UnityEngine;

/// <summary>
/// A list of assets looked up by id, as saves store ids.
/// </summary>
public class AssetList<T> : ScriptableObject where T : ObjectAsset
{
	public T[] items;

	/// <summary>
	/// The asset with that id, or null.
	/// </summary>
	public T Item(int id)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].id == id)
				return items[i];
		}
		return null;
	}
}
