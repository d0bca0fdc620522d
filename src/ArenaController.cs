using UnityEngine;

/// <summary>
/// The arena's units: summoned units in the arena are spawned here instead of on the map.
/// </summary>
public class ArenaController : MonoBehaviour
{
	/// <summary>
	/// In a room the unit is a scene object of the room, so every client gets it; offline it
	/// comes from the unit's pool.
	/// </summary>
	public void SpawnUnit(float x, float y, ObjectAsset unitAsset)
	{
		Vector2 position = new Vector2(x, y);
		GameObject unit;
		if (GameController.instance.multiplayer.inRoom)
			unit = PhotonNetwork.InstantiateSceneObject(unitAsset.prefab.name, position, Quaternion.identity, 0, null);
		else
			unit = FastPoolManager.GetPool(unitAsset.id, unitAsset.prefab).FastInstantiate();
		unit.GetComponent<Unit>().InitUnit(position, new ItemProperties(), false, 0);
	}
}
