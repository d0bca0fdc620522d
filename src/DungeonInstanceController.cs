/*
 * Sets up one dungeon instance in the scene. InitDungeon moves the player to the spawn marker,
 * fits and centers the camera on the tilemap, and starts the dungeon's music. On the multiplayer
 * master only, it then rolls assets from the DungeonAsset and spawns one unit at each child of the
 * spawns, miniBosses and boss marker objects, and afterwards starts the fog. Each spawn pass
 * replaces the shared rolled list with a fresh roll sized to its marker count. SpawnUnit either
 * network-instantiates or pools the prefab, parents it to this instance and registers it with the
 * dungeon controller.
 */
using UnityEngine;
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;

public class DungeonInstanceController : MonoBehaviour
{
    [SerializeField] protected DungeonAsset asset;
    [SerializeField] protected GameObject spawns;
    [SerializeField] protected GameObject boss;
    [SerializeField] protected GameObject miniBosses;
    [SerializeField] protected GameObject treasures;
    [SerializeField] protected GameObject spawnPoint;
    [SerializeField] protected Tilemap map;
    [SerializeField] protected GameObject lightSource;
    protected Transform myTransform;
    /// <summary>
    /// Holds the latest roll. Each Spawn method overwrites it, and the new list must have at least
    /// as many entries as that group has children, since rolled[i] is read for every child.
    /// </summary>
    List<ObjectAsset> rolled;
    string tag;
    /// <summary>
    /// Reused instantiation data for the networked spawn; its single element is reset to 0 before
    /// each spawn.
    /// </summary>
    object[] spawnSyncData = new object[1];

    private void Awake()
    {
        tag = GetInstanceID().ToString();
        myTransform = transform;
    }

    public Vector2 SpawnPoint
    {
        get
        {
            return spawnPoint.transform.position;
        }
    }

    public void InitDungeon()
    {
        GameController.instance.player.MyTransform.position = spawnPoint.transform.position;
        SetCamera();
        GameController.instance.camera.CenterOnMe(spawnPoint.transform.position);
        GameController.instance.sound.PlayMusic(asset.music);
        // Only the master client rolls and spawns enemies; SpawnTreasure is not called from this
        // path.
        if(GameController.instance.multiplayer.IsMaster)
        {
            // Created on first use so that the first Spawn call has a list to Clear.
            if (rolled == null) rolled = new List<ObjectAsset>();
            SpawnUnits();
            SpawnMiniBosses();
            SpawnBoss();
        }
        StaticFogController.Instance.Init(lightSource.transform);
    }

    public int MaxLevel
    {
        get
        {
            return asset.MaxLevel;
        }
    }

    public int MinLevel
    {
        get
        {
            return asset.MinLevel;
        }
    }

    protected void SpawnUnits()
    {
        rolled.Clear();
        // One asset is rolled per marker child, and the children are read in index order to match
        // roll order.
        rolled = asset.RollUnit(spawns.transform.childCount);
        for (int i = 0; i < spawns.transform.childCount; i++)
        {
            SpawnUnit(spawns.transform.GetChild(i).transform.position, rolled[i]);
        }
    }

    protected void SpawnTreasure()
    {
        rolled.Clear();
        rolled = asset.RollTreasure(treasures.transform.childCount);
        for (int i = 0; i < treasures.transform.childCount; i++)
        {
            SpawnUnit(treasures.transform.GetChild(i).transform.position, rolled[i]);
        }
    }

    public void SpawnUnit(Vector2 startingPos, ObjectAsset unitAsset)
    {
        GameObject unit = null;
        spawnSyncData[0] = 0;
        if (GameController.instance.multiplayer.inRoom)
        {
            // In a room the prefab is instantiated as a networked scene object by its prefab name,
            // so it must be loadable by that name; offline it comes from a pool keyed by the asset
            // id.
            unit = PhotonNetwork.InstantiateSceneObject(unitAsset.prefab.name, startingPos, Quaternion.identity, 0, spawnSyncData);
        }
        else
        {
            unit = FastPoolManager.GetPool(unitAsset.id, unitAsset.prefab).FastInstantiate();
        }

        Unit enemy = unit.GetComponent<Unit>();
        // Parented without keeping the world position; the start position is handed to InitUnit on
        // the next line.
        enemy.MyTransform.SetParent(myTransform, false);
	    enemy.InitUnit(startingPos, new ItemProperties(), false, 0);
        GameController.instance.dungeonController.AddUnits(enemy);
    }

    protected void SpawnMiniBosses()
    {
        rolled.Clear();
        rolled = asset.RollMiniBosses(miniBosses.transform.childCount);
        for (int i = 0; i < miniBosses.transform.childCount; i++)
        {
            SpawnUnit(miniBosses.transform.GetChild(i).transform.position, rolled[i]);
        }
    }

    protected void SpawnBoss()
    {
        rolled.Clear();
        rolled = asset.RollBosses(boss.transform.childCount);
        for (int i = 0; i < boss.transform.childCount; i++)
        {
            SpawnUnit(boss.transform.GetChild(i).transform.position, rolled[i]);
        }
    }

    protected void SetCamera()
    {
        // Camera bounds span the tilemap from this instance's origin, with margins. For example,
        // origin (10,20) and a 30x40 grid give x from 8.5 to 39.85 and y from 18.5 to 61.5.
        GameController.instance.camera.SetBounds(myTransform.position.x - 1.5F, myTransform.position.x + map.GridWidth - 0.15F, myTransform.position.y - 1.5F, myTransform.position.y + map.GridHeight+ 1.5F);
    }
}
