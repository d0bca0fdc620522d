/*
 * Tracks the world objects and spawned units that the map reports, keeps a per-floor spawn budget,
 * spawns units near a player once per second and saves the result. Start subscribes to the map's
 * spawn and placement events. Their handlers add each instance to the objects or units list and
 * hook its death and pickup events. Those handlers later remove the entry, give back spawn space
 * and raise onObjectRemoved or onUnitDestroyedByPlayer. The spawn loop started by Init and the
 * Save method both read state that Start sets up.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldStateController : MonoBehaviour {
	public delegate void OnObjectRemoved(Vector2 pos, int floor, int assetId);
	public delegate void OnUnitDestroyedByPlayer(int assetId, Vector2 pos, int floor);
    public event OnObjectRemoved onObjectRemoved;
    public event OnUnitDestroyedByPlayer onUnitDestroyedByPlayer;

    /// <summary>
    /// Running total of SpawnSpace for the tracked units on each floor index, sized to map.Floors
    /// in Start. AddSpawnedUnit adds to it, UnitDead subtracts from it, and the spawn loop compares
    /// it against AdjustedLimit.
    /// </summary>
    private float[] currentSpawnLimit;
    public WorldSpawnAsset spawnAssetList;
    public ItemAssetList itemAssetList;
    public ResourceAssetList resourceAssetList;
    public UnitAssetList unitAssetList;
    public AmmoAssetList ammoAssetList;
    [SerializeField]
    private ItemAsset bed;

    List<Objects> units = new List<Objects>();
    List<Objects> objects = new List<Objects>();
    MapController map;
    GameController gc;
    ResurrectionStone resStone;

    /// <summary>
    /// Coroutine tag that lets Init kill a running loop before starting another, so repeated Init
    /// calls leave only one loop active.
    /// </summary>
    readonly string tag = "worldLoop";
    /// <summary>
    /// The full world list is written here under the slot path. The storage, machine, sprinkler and
    /// plant subset in Save goes under SlotSavePathRaw instead, so two separate files result.
    /// </summary>
    string SavePath {
        get {
            return gc.SlotSavePath+Tag;
        }
    }
    public string Tag {
		get {
			return "&tag=worldStateController";
		}
	}

    List<WorldObjectSaveData> saveData = new List<WorldObjectSaveData>();
    List<WorldObjectSaveData> tmpSaveData = new List<WorldObjectSaveData>();
    public void Save() {
        // Nothing is written when this is not the player's own world or when no objects are
        // tracked. In that case units are not saved either.
        if (!MyWorld) {
            return;
        }

        if (objects.Count == 0) {
            return;
        }

        saveData.Clear();
        tmpSaveData.Clear();
        plants.plantData.Clear();

        WorldObjectSaveData sd = null;
        for (int i = 0; i < objects.Count; i++) {
            if (objects[i] != null) {
                if (objects[i].ShouldSave) {
                    sd = objects[i].Save();
                    if (sd != null) {
                        saveData.Add(sd);

                        //this is not a mistake, sprinklers have to be saved first or they wont be set correctly on reset
                        if (objects[i].asset is StorageAsset) {
                            tmpSaveData.Add(sd);
                        } else if (objects[i].asset is MachineAsset) {
                            tmpSaveData.Add(sd);
                        } else if (objects[i].asset is SprinklerAsset) {
                            tmpSaveData.Add(sd);
                        } else if (objects[i].asset is PlantAsset) {
                            tmpSaveData.Add(sd);
                        }
                    }
                }
            }
        }

        // The subset file is written before units are gathered, so it holds only object records.
        ES2.Save(tmpSaveData, GameController.instance.SlotSavePathRaw + Tag);

        // Units are appended after the object loop, so in saveData every object record comes
        // before every unit record.
        for (int i = 0; i < units.Count; i++) {
            //dont save pets as units because they are saved with the player
            if (units[i].gameObject.layer != Definitions.kPetLayer) {
                sd = units[i].Save();
                if (sd != null) {
                    saveData.Add(sd);
                }
            }
        }

        // Each controller saves its own data before the combined world list is written last.
        PlantController.Instance.Save();
        MachineController.Instance.Save();
        GameController.instance.storage.SaveData();
        UnitController.Instance.Save();

        ES2.Save(saveData, SavePath);
    }

    /// <summary>
    /// Returns null when no file exists. Otherwise the loaded list replaces the saveData field and
    /// that same list is returned, so a later Save, which clears saveData, also empties the list a
    /// caller is holding.
    /// </summary>
    public List<WorldObjectSaveData> Load ()
    {
        if (ES2.Exists(SavePath))
        {
            saveData = ES2.LoadList<WorldObjectSaveData>(SavePath);
            return saveData;
        }

        return null;
    }

    PlantSaves plants = new PlantSaves();
    CodeStage.AntiCheat.ObscuredTypes.ObscuredBool myWorld;
    public bool MyWorld {
        get { return myWorld; }
        set { myWorld = value; }
    }

    List<FastPool> pools = new List<FastPool>();
    /// <summary>
    /// Registers the pool for ResetPools only when destroyPool is true, ignoring duplicates, and
    /// returns the same pool either way.
    /// </summary>
    public FastPool AddPool(FastPool pool, bool destroyPool) {
        if (destroyPool) {
            if (!pools.Contains(pool)) {
                pools.Add(pool);
            }
        }

        return pool;
    }

    public void ResetPools() {

        for(int i = 0; i < pools.Count; i++) {
            FastPoolManager.DestroyPool(pools[i]);	
        }
        pools.Clear();
    }

    /// <summary>
    /// Units are always cleared, but objects only when resetObjects is true. The respawn flag is
    /// passed through to ClearUnits to decide which units survive.
    /// </summary>
    public void Reset(bool resetObjects = false, bool respawn = false) {
        ClearUnits(respawn);

        if(resetObjects)
            ClearObjects();
    }

	public int ObjectCount {
		get {
			return objects.Count;
		}
	}

    public void WipeFloor2AndBeyond() {
        // Iterates a copy so the loop is unaffected if Dead's handlers remove entries from
        // objects. On floor 1 only asset 309 is removed, and its map tile is cleared before Dead.
        List<Objects> allObjects = new List<Objects>(objects);
        for(int i = 0; i < allObjects.Count; i++) {
            if(allObjects[i].CurrentFloor >= 2) {
                allObjects[i].Dead(false);
            } else if(allObjects[i].CurrentFloor == 1 && allObjects[i].asset.id == 309) { //fertile ground
                map.ClearMapObjectTile(allObjects[i].MyPosition, 1, 309, true);
                allObjects[i].Dead(false);
            }
        }
    }

    public void WipeFloor1AndBeyond() {
        List<Objects> allObjects = new List<Objects>(objects);
        for (int i = 0; i < allObjects.Count; i++) {
            if (allObjects[i].CurrentFloor >= 1) {
                allObjects[i].Dead(false);
            }
        }
    }

    List<Objects> readdClearUnits = new List<Objects>();
    /// <summary>
    /// With respawn true, stationed NPCs and hatched units are kept and every other unit gets
    /// Dead(false). For example, a stationed NPC, a hatched unit and a wild unit leave the first
    /// two in units. With respawn false, all units die. The list is emptied in every case and then
    /// refilled from the reusable readdClearUnits buffer.
    /// </summary>
    void ClearUnits(bool respawn) {
        List<Objects> allUnits = new List<Objects>(units);
        readdClearUnits.Clear();

        for (int i = 0; i < allUnits.Count; i++) {
            if(respawn && allUnits[i] is NPCUnit && ((NPCUnit)allUnits[i]).IsStationed) {
                readdClearUnits.Add(allUnits[i]);
            } else if (respawn && allUnits[i] is HatchedUnit) {
                readdClearUnits.Add(allUnits[i]);
            } else {
                allUnits[i].Dead(false);
            }
        }

        units.Clear();
        if (respawn) {
            for (int i = 0; i < readdClearUnits.Count; i++) {
                units.Add(readdClearUnits[i]);
            }
        }
    }

    public void ClearObjects() {
        // Kills a copy of the list, then empties objects even if some Dead calls left entries
        // behind.
        List<Objects> allObjects = new List<Objects>(objects);

        for(int i = 0; i < allObjects.Count; i++) {
            allObjects[i].Dead(false);
        }

        objects.Clear();
    }

    // Use this for initialization
    void Start () {
        gc = GameController.instance;
        map = gc.map;
        map.onUnitSpawned += AddSpawnedUnit;
        map.onObjectSpawned += AddSpawnedObject;
        map.onObjectPlaced += AddPlacedObject;
        // One budget slot per floor, all starting at zero.
        currentSpawnLimit = new float[map.Floors];
    }

    public void Init() {
        // Runs on MovementEffects timing under the shared tag.
        MovementEffects.Timing.KillCoroutines(tag);
        MovementEffects.Timing.RunCoroutine(_WorldLoop(), tag);
    }

    IEnumerator<float> _WorldLoop() {
        while(true) {
            yield return MovementEffects.Timing.WaitForSeconds(1f);

            // Only the master spawns, and only while playing. The floor index is checked against
            // spawns.Length before it indexes spawns and currentSpawnLimit. At most one spawn
            // attempt happens per second.
            if(gc.IsPlaying(true)) {
                if (gc.multiplayer.IsMaster) {
                    if(map.CurrentFloor < spawnAssetList.spawns.Length && currentSpawnLimit[map.CurrentFloor] < AdjustedLimit) {
                        SpawnUnit();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Online play allows 7 more spawn space. For example, a floor limit of 10 becomes 17.
    /// </summary>
    int AdjustedLimit {
        get {
            if(gc.multiplayer.online) {
                return spawnAssetList.spawns[map.CurrentFloor].limit + 7;
            } else {
                return spawnAssetList.spawns[map.CurrentFloor].limit;
            }
        }
    } 

    void SpawnUnit () {
        Vector2 emptySpawn = FindEmptySpawnNearPlayer();
        // Vector2.zero means no walkable spot was found this tick.
        if (emptySpawn != Vector2.zero) {
            if (map.CurrentFloor < spawnAssetList.spawns.Length) {
                ObjectAsset unit = spawnAssetList.spawns[map.CurrentFloor].RollUnit(gc.time.dayTime);
                if (unit != null) {
                    // found stays true only when no tracked unit already uses this asset. If one
                    // does, a Unique unit is not spawned again.
                    if (unit.Asset<UnitAsset>().Unique) {
                        bool found = true;
                        for (int i = 0; i < units.Count; i++) {
                            if (units[i].asset == unit) {
                                found = false;
                                break;
                            }
                        }
                        if (!found) {
                            return;
                        }
                    }
                    // Spawn space is counted only after the map fires onUnitSpawned, which reaches
                    // AddSpawnedUnit.
                    map.SpawnUnit((int)emptySpawn.x, (int)emptySpawn.y, unit);
                }
            }
        }
    }

    /// <summary>
    /// Starts from the local player. In a room it makes up to 50 random picks and takes the first
    /// non-null player's position, keeping the local position if all picks fail.
    /// </summary>
    Vector2 FindEmptySpawnNearPlayer() {
        if (gc.player == null) {
            return Vector2.zero;
        }

        Vector2 pos = gc.player.MyPosition;

        if(gc.multiplayer.inRoom) {
            int attempts = 50;

            while (attempts > 0) {
                attempts--;
                int playerIndex = UnityEngine.Random.Range(0, gc.multiplayer.players.Count);
                if(playerIndex < gc.multiplayer.players.Count) {
                    if (gc.multiplayer.players[playerIndex] != null) {
                        pos = gc.multiplayer.players[playerIndex].MyPosition;
                        break;
                    }
                }
            }
        }

        // Integer Random.Range excludes its upper bound, so roll is 0 to 3. Rolls 0 and 1 offset
        // each axis by 8 to 11, roll 2 by 11 to 14 and roll 3 by 14 to 17. Each axis gets its own
        // random sign. For example, a player at (50,50) with roll 2, x negative and y positive,
        // could give (37,62).
        int roll = Random.Range(0, 4);

        if(roll == 0 || roll == 1) {
            pos.x += (Random.Range(0, 2) == 1 ? Random.Range(-12, -8) : Random.Range(8,12));
            pos.y += (Random.Range(0, 2) == 1 ? Random.Range(-12, -8) : Random.Range(8,12));
        } else if (roll == 2) {
            pos.x += (Random.Range(0, 2) == 1 ? Random.Range(-15, -11) : Random.Range(11,15));
            pos.y += (Random.Range(0, 2) == 1 ? Random.Range(-15, -11) : Random.Range(11,15));
        } else if (roll == 3) {
            pos.x += (Random.Range(0, 2) == 1 ? Random.Range(-18, -14) : Random.Range(14,18));
            pos.y += (Random.Range(0, 2) == 1 ? Random.Range(-18, -14) : Random.Range(14,18));
        }
        

        // Only one candidate is tried per call, and a non-walkable tile returns zero.
        if (map.WalkableTile(pos)) {
            return pos;
        }

        return Vector2.zero;
    }

    void AddSpawnedObject(Vector2 position, Objects obj) {
        objects.Add(obj);
        obj.onDead += ItemRemoved;
        obj.onPickup += ItemPickedUp;
    }

    /// <summary>
    /// Placed objects are tracked like spawned ones, and resStone holds the most recently placed
    /// resurrection stone.
    /// </summary>
    void AddPlacedObject(Vector2 position, Objects obj, bool mine, bool rpc) {
        objects.Add(obj);
        obj.onDead += ItemRemoved;
        obj.onPickup += ItemPickedUp;

        if (obj is ResurrectionStone) {
            resStone = obj as ResurrectionStone;
        }
    }

    /// <summary>
    /// Frees the map tile for placeable assets. onObjectRemoved is raised only when doCall is true,
    /// so pickups and NetworkItemRemoved remove objects without notifying listeners.
    /// </summary>
    void RemoveSpawnedObject(Objects obj, bool doCall = true) {
        if(obj.asset.Placeable) {
            map.ClearMapObjectTile(obj.MyPosition, obj.CurrentFloor, obj.asset.id, false);
        }

        if (doCall) {
            if(onObjectRemoved != null) {
                onObjectRemoved(obj.MyPosition, obj.CurrentFloor, obj.asset.id);
            }
        }
        
        if (objects.Contains(obj)) {
            objects.Remove(obj);
        }

        if (obj is ResurrectionStone) {
            resStone = null;
        }
    }

    void AddSpawnedUnit(Vector2 position, Objects obj) {
        units.Add(obj);
        obj.onDead += UnitDead;
        obj.onDead += gc.stats.UnitKilled;
        // Assumes every spawned unit's asset is a UnitAsset and charges its SpawnSpace to the
        // floor it is on.
        currentSpawnLimit[obj.CurrentFloor] += ((UnitAsset)obj.asset).SpawnSpace;
    }

    /// <summary>
    /// Unsubscribes first so a repeated death event does not run this handler again.
    /// onUnitDestroyedByPlayer fires only for player kills. Spawn space is returned to the unit's
    /// CurrentFloor at the time of death.
    /// </summary>
    void UnitDead(Vector2 pos, Objects unit, bool playerKilled) {
        unit.onDead -= UnitDead;
        unit.onDead -= gc.stats.UnitKilled;
        if (units.Contains(unit)) {
            units.Remove(unit);
        }

        if(playerKilled) {
            if(onUnitDestroyedByPlayer != null) {
                onUnitDestroyedByPlayer(unit.asset.id, pos, unit.CurrentFloor);
            }
		}

        currentSpawnLimit[unit.CurrentFloor] -= ((UnitAsset)unit.asset).SpawnSpace;
    }

    /// <summary>
    /// Matches position with exact Vector2 equality and skips objects that are not Alive. A floor
    /// of -1 accepts any floor, and the first match is returned.
    /// </summary>
    public Objects FindObjectByPosition(Vector2 pos, int floor = -1) {
        for(int i = 0; i < objects.Count; i++) {
            if (objects[i].MyPosition == pos && objects[i].Alive) {
                if(floor == -1 || floor == objects[i].CurrentFloor) {
                    return objects[i];
                }
                
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first object with this asset whether or not it is alive, or null.
    /// </summary>
    public Objects FindObject(ItemAsset obj) {
        for(int i = 0; i < objects.Count; i++) {
            if(objects[i].asset == obj) {
                return objects[i];
            }
        }
        return null;
    }
    
    public Objects FindBed() {
        // Uses the serialized bed asset.
        return FindObject(bed);
    }

    public ResurrectionStone ResStone {
        get { return resStone; }
    }

    /// <summary>
    /// Tries the hotkey bar first and falls back to the inventory, where -1 means no room. If both
    /// are full, Pickable leaves the item in the world and keeps it tracked. On success the item is
    /// untracked silently, unsubscribed, and then removed. The loot animation plays only on the
    /// inventory path.
    /// </summary>
    void ItemPickedUp(Vector2 pos, Objects item, int quantity) {
        int itemIndex = gc.hotkey.AddToHotKey(item.asset, quantity, item.ItemProperties);
        if (itemIndex == -1)
        {
            itemIndex = gc.inventory.AddToInventory(item.asset, quantity, item.ItemProperties);
            if (itemIndex > -1)
            {
                gc.hud.ui_Inventory.LootItem(item.asset.sprite, pos, itemIndex);
                RemoveSpawnedObject(item, false);
                item.onDead -= ItemRemoved;
                item.onPickup -= ItemPickedUp;
                item.Remove();
            }
            else
            {
                item.Pickable();
            }
        }
        else
        {
            RemoveSpawnedObject(item, false);
            item.onDead -= ItemRemoved;
            item.onPickup -= ItemPickedUp;
            item.Remove();
        }
    }

    /// <summary>
    /// Death path that does notify onObjectRemoved listeners, then unhooks both handlers.
    /// </summary>
    void ItemRemoved(Vector2 pos, Objects item, bool playerKilled) {
        RemoveSpawnedObject(item, true);
        item.onDead -= ItemRemoved;
        item.onPickup -= ItemPickedUp;
    }

    /// <summary>
    /// Public counterpart of ItemRemoved that untracks the item without raising onObjectRemoved.
    /// </summary>
    public void NetworkItemRemoved(Vector2 pos, Objects item, bool playerKilled) {
        RemoveSpawnedObject(item, false);
        item.onDead -= ItemRemoved;
        item.onPickup -= ItemPickedUp;
    }
}
