// Stand-in for FastPool (FastPoolManager, FastPool): object pools by id or by prefab; released clones are kept inactive and reused.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A pool of clones of one prefab. FastDestroy deactivates a clone (it stays where it is) for reuse.</summary>
public class FastPool
{
    public readonly int ID;
    public readonly GameObject prefab;
    readonly List<GameObject> released = new List<GameObject>();

    public FastPool(int id, GameObject prefab) { ID = id; this.prefab = prefab; }

    public GameObject FastInstantiate(Transform parent = null)
    {
        GameObject go = null;
        while (go == null && released.Count > 0)
        {
            go = released[released.Count - 1];
            released.RemoveAt(released.Count - 1);
        }
        if (go == null) go = Object.Instantiate(prefab, parent);
        else if (go.transform.parent != parent) go.transform.SetParent(parent, false);
        go.SetActive(true);
        return go;
    }

    public GameObject FastInstantiate(Vector3 position, Quaternion rotation, Transform parent = null)
    {
        var go = FastInstantiate(parent);
        go.transform.SetPositionAndRotation(position, rotation);
        return go;
    }

    public void FastDestroy(GameObject go)
    {
        if (go == null || released.Contains(go)) return;
        go.SetActive(false);
        released.Add(go);
    }

    internal void Clear()
    {
        foreach (var go in released) if (go != null) Object.Destroy(go);
        released.Clear();
    }
}

/// <summary>
/// The pools, by id (set up with GetPool(id, prefab)) or by prefab. Like the scene's pool manager,
/// the pools are dropped when the scene goes (their hidden marker object in the scene is gone).
/// </summary>
public static class FastPoolManager
{
    static readonly Dictionary<int, FastPool> byId = new Dictionary<int, FastPool>();
    static readonly Dictionary<GameObject, FastPool> byPrefab = new Dictionary<GameObject, FastPool>();
    static GameObject scene;

    static void NewSceneCheck()
    {
        if (scene != null) return;
        byId.Clear();
        byPrefab.Clear();
        scene = new GameObject("[FastPoolManager]") { hideFlags = HideFlags.HideAndDontSave };
    }

    /// <summary>The pool with this id; when there is none, a new one of prefab (if given and createIfNotExists), else null.</summary>
    public static FastPool GetPool(int id, GameObject prefab = null, bool createIfNotExists = true)
    {
        NewSceneCheck();
        if (byId.TryGetValue(id, out var pool) && (pool.prefab != null || prefab == null)) return pool;
        if (prefab == null || !createIfNotExists)
        {
            Debug.LogError("FastPoolManager: no pool with id " + id);
            return null;
        }
        return byId[id] = new FastPool(id, prefab);
    }

    /// <summary>The pool of this prefab, created on first use when createIfNotExists.</summary>
    public static FastPool GetPool(GameObject prefab, bool createIfNotExists = true)
    {
        NewSceneCheck();
        if (prefab == null) return null;
        if (byPrefab.TryGetValue(prefab, out var pool) || !createIfNotExists) return pool;
        return byPrefab[prefab] = new FastPool(prefab.GetInstanceID(), prefab);
    }

    /// <summary>Removes the pool and destroys its released clones.</summary>
    public static void DestroyPool(FastPool pool)
    {
        if (pool == null) return;
        pool.Clear();
        if (byId.TryGetValue(pool.ID, out var p) && p == pool) byId.Remove(pool.ID);
        if (pool.prefab != null) byPrefab.Remove(pool.prefab);
    }
}
