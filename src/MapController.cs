using UnityEngine;
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;

/// <summary>
/// The world's floors: floor 0 is the surface, the others caves, each a tilemap whose tiles carry
/// what the tools make of them (Definitions.kTile* parameters: digTo for the hoe and shovel, pickTo,
/// axeTo, brushTo for the hands, objectAsset for what a tile drops or holds, walkable) and how hard
/// they are (power) and how many hits they take (hp). Tile cell (x, y) is centred on world (x, y);
/// methods given an action spot (already shifted by half a tile) take the cell it falls in.
/// Layout objects (the objectAsset of a tile, when it has a prefab) spawn chunk by chunk as the
/// player comes near; removed, their tile becomes its brushTo tile. Objects, units and loot are
/// spawned here and reported to the world state; tile changes are saved with the slot.
/// </summary>
public class MapController : MonoBehaviour
{
	public delegate void OnUnitSpawned(Vector2 position, Objects obj);
	public delegate void OnObjectSpawned(Vector2 position, Objects obj);
	public delegate void OnObjectPlaced(Vector2 position, Objects obj, bool mine, bool rpc);
	public delegate void OnFloorChanged(Vector2 holePosition, int floor);
	public delegate void OnChunkChanged(int x, int y);
	public event OnUnitSpawned onUnitSpawned;
	public event OnObjectSpawned onObjectSpawned;
	public event OnObjectPlaced onObjectPlaced;
	public event OnFloorChanged onFloorChanged;
	public event OnChunkChanged onChunkChanged;

	public const int ChunkSize = 8;
	const string kTilePower = "power";
	const string kTileHP = "hp";

	[SerializeField]
	Tilemap[] floors;
	[SerializeField]
	GameObject lootPrefab;
	[SerializeField]
	Vector2 startPosition;
	[SerializeField]
	ObjectAsset stairsUp;
	[SerializeField]
	ObjectAsset stairsDown;

	int currentFloor;
	int[][] layouts;
	Dictionary<int, int>[] changes;
	Dictionary<int, Objects>[] cells;
	HashSet<int>[] loadedChunks;
	HashSet<Objects> spawned = new HashSet<Objects>();
	Dictionary<int, int> tileDamage = new Dictionary<int, int>();
	int chunkX = int.MinValue;
	int chunkY = int.MinValue;
	GameController gc;

	public int Floors { get { return floors.Length; } }
	public int CurrentFloor { get { return currentFloor; } }
	public Vector2 StartPosition { get { return startPosition; } }

	string SavePath
	{
		get { return GameController.instance.SlotSavePath + "&tag=map"; }
	}

	void Awake()
	{
		layouts = new int[floors.Length][];
		changes = new Dictionary<int, int>[floors.Length];
		cells = new Dictionary<int, Objects>[floors.Length];
		loadedChunks = new HashSet<int>[floors.Length];
		for (int f = 0; f < floors.Length; f++)
		{
			Tilemap map = floors[f];
			layouts[f] = new int[map.GridWidth * map.GridHeight];
			for (int y = 0; y < map.GridHeight; y++)
				for (int x = 0; x < map.GridWidth; x++)
					layouts[f][y * map.GridWidth + x] = Tile(f, x, y);
			changes[f] = new Dictionary<int, int>();
			cells[f] = new Dictionary<int, Objects>();
			loadedChunks[f] = new HashSet<int>();
		}
		ShowFloor(0);
	}

	static int Key(int x, int y)
	{
		return (y << 12) + x;
	}

	static Vector2Int Cell(Vector2 spot)
	{
		return new Vector2Int(Mathf.FloorToInt(spot.x), Mathf.FloorToInt(spot.y));
	}

	static Vector2Int Round(Vector2 pos)
	{
		return new Vector2Int(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y));
	}

	int Tile(int floor, int x, int y)
	{
		uint data = floors[floor].GetTileData(x, y);
		return data == Tileset.k_TileData_Empty ? -1 : (int)(data & Tileset.k_TileDataMask_TileId);
	}

	ParameterContainer Params(int floor, int tile)
	{
		Tile t = tile < 0 ? null : floors[floor].Tileset.GetTile(tile);
		return t == null ? null : t.paramContainer;
	}

	void SetTile(int floor, int x, int y, int tile)
	{
		floors[floor].SetTileData(x, y, (uint)tile);
		floors[floor].UpdateMesh();
		if (layouts[floor][y * floors[floor].GridWidth + x] == tile)
			changes[floor].Remove(Key(x, y));
		else
			changes[floor][Key(x, y)] = tile;
	}

	bool Walkable(int floor, int x, int y)
	{
		ParameterContainer p = Params(floor, Tile(floor, x, y));
		return p != null && p.GetBoolParam(Definitions.kTileWalkable);
	}

	Objects ObjectAt(int floor, int x, int y)
	{
		Objects obj;
		if (!cells[floor].TryGetValue(Key(x, y), out obj))
			return null;
		if (obj != null && obj.Alive)
			return obj;
		cells[floor].Remove(Key(x, y));
		return null;
	}

	bool Free(int floor, Vector2Int c)
	{
		return Walkable(floor, c.x, c.y) && ObjectAt(floor, c.x, c.y) == null;
	}

	/// <summary>
	/// The tile at pos (a spot, or with center a position, which is shifted by half a tile) on
	/// floor (-1 for the current one); -1 outside the map.
	/// </summary>
	public int TileType(Vector2 pos, int floor = -1, bool center = false)
	{
		if (center)
			pos += Definitions.kHalfVector;
		Vector2Int c = Cell(pos);
		return Tile(floor < 0 ? currentFloor : floor, c.x, c.y);
	}

	/// <summary>
	/// Whether a unit may step on the spot: a walkable tile with no object on it.
	/// </summary>
	public bool CheckFloorObjectWalkable(Vector2 pos)
	{
		return Free(currentFloor, Cell(pos));
	}

	/// <summary>
	/// Whether something may spawn at the position (a tile centre).
	/// </summary>
	public bool WalkableTile(Vector2 pos)
	{
		return Free(currentFloor, Cell(pos + Definitions.kHalfVector));
	}

	/// <summary>
	/// What the tile drops when worked: a resource rolls its drops, an item comes back.
	/// </summary>
	void DropTileObject(ParameterContainer p, Vector2Int c)
	{
		ObjectAsset o = p.GetObjectParam(Definitions.kTileToAsset) as ObjectAsset;
		if (o is ResourceAsset && ((ResourceAsset)o).drops != null)
			((ResourceAsset)o).DropItems(c);
		else if (o != null && o.prefab == null)
			LootSpawn(c, o, true);
	}

	/// <summary>
	/// The shovel digs the tile to its digTo tile, giving back what it holds; the hoe (till) tills
	/// a tile that has a digTo and holds nothing. Returns the new tile, or -1.
	/// </summary>
	public int DigTileTo(Vector2 pos, int power, bool till = false, bool dig = true)
	{
		Vector2Int c = Cell(pos);
		int tile = Tile(currentFloor, c.x, c.y);
		ParameterContainer p = Params(currentFloor, tile);
		if (p == null || ObjectAt(currentFloor, c.x, c.y) != null || power < p.GetIntParam(kTilePower))
			return -1;
		int to = p.GetIntParam(Definitions.kTileHoe, -1);
		if (to < 0)
			return -1;
		if (till)
		{
			if (tile == TilesetHelpers.Tilled || p.GetObjectParam(Definitions.kTileToAsset) != null)
				return -1;
			to = TilesetHelpers.Tilled;
		}
		else if (to == tile)
		{
			return -1;
		}
		if (dig)
			DropTileObject(p, c);
		SetTile(currentFloor, c.x, c.y, to);
		return to;
	}

	/// <summary>
	/// The pickaxe (pickTo) or axe (axeTo) works a tile of no more power than the tool's; each hit
	/// adds the tool's power, and when the tile's hp is reached it drops its resource and becomes
	/// the new tile. Returns the new tile, -2 for a hit that did not break it, or -1.
	/// </summary>
	public int ToolTheTile(Vector2 pos, int power, bool pick = true, bool axe = false)
	{
		Vector2Int c = Cell(pos);
		ParameterContainer p = Params(currentFloor, Tile(currentFloor, c.x, c.y));
		if (p == null)
			return -1;
		int to = p.GetIntParam(pick ? Definitions.kTilePick : Definitions.kTileAxe, -1);
		if (to < 0 || power < p.GetIntParam(kTilePower))
			return -1;
		int key = Key(c.x, c.y);
		int hits;
		tileDamage.TryGetValue(key, out hits);
		hits += Mathf.Max(1, power);
		if (hits < p.GetIntParam(kTileHP, 1))
		{
			tileDamage[key] = hits;
			return -2;
		}
		tileDamage.Remove(key);
		DropTileObject(p, c);
		SetTile(currentFloor, c.x, c.y, to);
		return to;
	}

	/// <summary>
	/// Bare hands clear a tile with a brushTo (tall grass), which drops what it holds.
	/// </summary>
	public bool InteractWithTile(Vector2 pos)
	{
		Vector2Int c = Cell(pos);
		ParameterContainer p = Params(currentFloor, Tile(currentFloor, c.x, c.y));
		if (p == null || ObjectAt(currentFloor, c.x, c.y) != null)
			return false;
		int to = p.GetIntParam(Definitions.kTileInteract, -1);
		if (to < 0)
			return false;
		DropTileObject(p, c);
		SetTile(currentFloor, c.x, c.y, to);
		return true;
	}

	/// <summary>
	/// Casting on water: -1 when the spot is not water, the id of the water's fish resource when
	/// one bites (better rods bite more), else 0.
	/// </summary>
	public int FishAtTile(Vector2 pos, int power)
	{
		Vector2Int c = Cell(pos);
		int tile = Tile(currentFloor, c.x, c.y);
		if (!TilesetHelpers.IsWater(tile))
			return -1;
		ObjectAsset fish = Params(currentFloor, tile).GetObjectParam(Definitions.kTileToAsset) as ObjectAsset;
		if (fish != null && Random.Range(0f, 1f) < 0.5f + 0.1f * power)
			return fish.id;
		return 0;
	}

	/// <summary>
	/// Waters the plant on the spot; true when there was one or the ground is tilled.
	/// </summary>
	public bool WaterTheTile(Vector2 pos)
	{
		Vector2Int c = Cell(pos);
		PlantObject plant = ObjectAt(currentFloor, c.x, c.y) as PlantObject;
		if (plant != null)
		{
			plant.Water();
			return true;
		}
		return Tile(currentFloor, c.x, c.y) == TilesetHelpers.Tilled;
	}

	/// <summary>
	/// Rain waters every plant.
	/// </summary>
	public void WaterAllTilled()
	{
		foreach (Objects obj in new List<Objects>(spawned))
		{
			if (obj is PlantObject && obj.Alive)
				((PlantObject)obj).Water();
		}
	}

	/// <summary>
	/// 1 at water, 2 at swamp water, -1 elsewhere.
	/// </summary>
	public int FillWaterBucket(Vector2 pos)
	{
		int tile = TileType(pos);
		if (tile == TilesetHelpers.Water)
			return 1;
		if (tile == TilesetHelpers.Swamp)
			return 2;
		return -1;
	}

	/// <summary>
	/// Lays a ground tile (or pours water) on free ground or water.
	/// </summary>
	public bool FillTile(Vector2 pos, int fillType)
	{
		Vector2Int c = Cell(pos);
		int tile = Tile(currentFloor, c.x, c.y);
		if (tile < 0 || tile == fillType || ObjectAt(currentFloor, c.x, c.y) != null)
			return false;
		if (!Walkable(currentFloor, c.x, c.y) && !TilesetHelpers.IsWater(tile))
			return false;
		SetTile(currentFloor, c.x, c.y, fillType);
		return true;
	}

	public bool PlaceWallTile(Vector2 pos, int fillType)
	{
		Vector2Int c = Cell(pos);
		if (!Free(currentFloor, c))
			return false;
		SetTile(currentFloor, c.x, c.y, fillType);
		return true;
	}

	/// <summary>
	/// Places the item's object on a free tile; stairs down cannot go below the last floor.
	/// </summary>
	public bool PlaceObject(Vector2 pos, ObjectAsset asset)
	{
		Vector2Int c = Cell(pos);
		if (asset.prefab == null || !Free(currentFloor, c))
			return false;
		HoleDown hole = asset.prefab.GetComponent<HoleDown>();
		if (hole != null && hole.down && currentFloor == floors.Length - 1)
			return false;
		Place(asset, c, currentFloor);
		return true;
	}

	/// <summary>
	/// Plants the seed on free tilled ground.
	/// </summary>
	public bool PlantSeed(Vector2 pos, PlantAsset seed)
	{
		Vector2Int c = Cell(pos);
		if (seed.prefab == null || Tile(currentFloor, c.x, c.y) != TilesetHelpers.Tilled || ObjectAt(currentFloor, c.x, c.y) != null)
			return false;
		Place(seed, c, currentFloor);
		return true;
	}

	Objects Place(ObjectAsset asset, Vector2Int c, int floor)
	{
		Objects obj = SpawnObject(asset, c, floor, true);
		if (onObjectPlaced != null)
			onObjectPlaced(c, obj, true, false);
		return obj;
	}

	Objects SpawnObject(ObjectAsset asset, Vector2Int c, int floor, bool placed)
	{
		Objects obj = FastPoolManager.GetPool(asset.id, asset.prefab).FastInstantiate().GetComponent<Objects>();
		obj.InitPlaced(c, new ItemProperties(), false, floor, true);
		obj.ShouldSave = placed;
		cells[floor][Key(c.x, c.y)] = obj;
		obj.onDead += ObjectGone;
		Track(obj, floor);
		return obj;
	}

	void Track(Objects obj, int floor)
	{
		spawned.Add(obj);
		if (floor != currentFloor)
			obj.gameObject.SetActive(false);
	}

	/// <summary>
	/// A removed object frees its tile; a layout object's tile becomes its brushTo tile so that it
	/// does not come back.
	/// </summary>
	void ObjectGone(Vector2 pos, Objects obj, bool playerKilled)
	{
		obj.onDead -= ObjectGone;
		Vector2Int c = Round(pos);
		Objects there;
		if (cells[obj.CurrentFloor].TryGetValue(Key(c.x, c.y), out there) && there == obj)
			cells[obj.CurrentFloor].Remove(Key(c.x, c.y));
		if (obj.ShouldSave)
			return;
		ParameterContainer p = Params(obj.CurrentFloor, Tile(obj.CurrentFloor, c.x, c.y));
		if (p != null && p.GetObjectParam(Definitions.kTileToAsset) == obj.asset && p.GetIntParam(Definitions.kTileInteract, -1) >= 0)
			SetTile(obj.CurrentFloor, c.x, c.y, p.GetIntParam(Definitions.kTileInteract, -1));
	}

	/// <summary>
	/// Frees the tile of a removed object of that asset; with revert the tile goes back to its
	/// layout tile.
	/// </summary>
	public void ClearMapObjectTile(Vector2 pos, int floor, int assetId, bool revert)
	{
		Vector2Int c = Round(pos);
		Objects there;
		if (cells[floor].TryGetValue(Key(c.x, c.y), out there) && (there == null || there.asset.id == assetId))
			cells[floor].Remove(Key(c.x, c.y));
		if (revert && c.x >= 0 && c.y >= 0 && c.x < floors[floor].GridWidth && c.y < floors[floor].GridHeight)
			SetTile(floor, c.x, c.y, layouts[floor][c.y * floors[floor].GridWidth + c.x]);
	}

	public Objects SpawnUnit(int x, int y, ObjectAsset unit)
	{
		return SpawnUnit((float)x, (float)y, unit, currentFloor);
	}

	public Objects SpawnUnit(int x, int y, ObjectAsset unit, int floor)
	{
		return SpawnUnit((float)x, (float)y, unit, floor);
	}

	public Objects SpawnUnit(float x, float y, ObjectAsset unit, int floor)
	{
		Unit u = FastPoolManager.GetPool(unit.id, unit.prefab).FastInstantiate().GetComponent<Unit>();
		Vector2 pos = new Vector2(x, y);
		u.InitUnit(pos, new ItemProperties(), false, floor);
		Track(u, floor);
		if (onUnitSpawned != null)
			onUnitSpawned(pos, u);
		return u;
	}

	/// <summary>
	/// Drops qty of the item as loot at pos (scattered around it): one loot of the whole stack for
	/// a stackable item, else one each.
	/// </summary>
	public void LootSpawn(Vector2 pos, ObjectAsset item, bool scatter = false, int floor = -1, int qty = 1)
	{
		if (item == null || qty <= 0)
			return;
		int f = floor < 0 ? currentFloor : floor;
		int count = item.stackable ? 1 : qty;
		for (int i = 0; i < count; i++)
		{
			ItemProperties props = new ItemProperties();
			props.id = item.id;
			props.item = item;
			props.quantity = item.stackable ? qty : 1;
			props.maxHP = item.Tool || item.Weapon ? item.HP : -1;
			props.currentHP = props.maxHP;
			props.loaded = true;
			Loot(pos, item, props, scatter, f, false);
		}
	}

	/// <summary>
	/// Drops a copy of the slot's stack at to; with delay it cannot be picked up at once.
	/// </summary>
	public void SpawnItemCopy(InventorySlot slot, Vector2 from, Vector2 to, bool delay = false)
	{
		if (slot.item != null)
			Loot(to, slot.item, slot.properties, true, currentFloor, delay);
	}

	void Loot(Vector2 pos, ObjectAsset item, ItemProperties props, bool scatter, int floor, bool delay)
	{
		FastPool pool = FastPoolManager.GetPool(lootPrefab);
		LootItem loot = pool.FastInstantiate().GetComponent<LootItem>();
		loot.asset = item;
		loot.Pool = pool;
		if (scatter)
			pos += new Vector2(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f));
		loot.InitLootable(pos, props, delay, floor);
		Track(loot, floor);
		if (onObjectSpawned != null)
			onObjectSpawned(pos, loot);
	}

	/// <summary>
	/// Loads the layout objects of the chunks around the cell (x, y) of floor; force scans loaded
	/// chunks again for objects missing from them.
	/// </summary>
	public void LoadChunkData(int x, int y, int floor, bool force)
	{
		int cx = Mathf.FloorToInt((float)x / ChunkSize);
		int cy = Mathf.FloorToInt((float)y / ChunkSize);
		for (int dx = -1; dx <= 1; dx++)
		{
			for (int dy = -1; dy <= 1; dy++)
			{
				if (loadedChunks[floor].Add(Key(cx + dx + 64, cy + dy + 64)) || force)
					LoadChunk(floor, cx + dx, cy + dy);
			}
		}
	}

	void LoadChunk(int floor, int cx, int cy)
	{
		for (int x = cx * ChunkSize; x < (cx + 1) * ChunkSize; x++)
		{
			for (int y = cy * ChunkSize; y < (cy + 1) * ChunkSize; y++)
			{
				ParameterContainer p = Params(floor, Tile(floor, x, y));
				ObjectAsset o = p == null ? null : p.GetObjectParam(Definitions.kTileToAsset) as ObjectAsset;
				if (o == null || o.prefab == null || o is UnitAsset || ObjectAt(floor, x, y) != null)
					continue;
				Objects obj = SpawnObject(o, new Vector2Int(x, y), floor, false);
				if (onObjectSpawned != null)
					onObjectSpawned(obj.MyPosition, obj);
			}
		}
	}

	/// <summary>
	/// Reports the chunk the player is in when it changes, by the chunk's centre.
	/// </summary>
	public void MyCurrentChunk(int x, int y)
	{
		int cx = Mathf.FloorToInt((float)x / ChunkSize);
		int cy = Mathf.FloorToInt((float)y / ChunkSize);
		if (cx == chunkX && cy == chunkY)
			return;
		chunkX = cx;
		chunkY = cy;
		if (onChunkChanged != null)
			onChunkChanged(cx * ChunkSize + ChunkSize / 2, cy * ChunkSize + ChunkSize / 2);
	}

	/// <summary>
	/// Down the stairs at pos (a spot in the hole's cell) to the next floor, beside its stairs up.
	/// </summary>
	public void GoDown(Vector2 pos)
	{
		if (currentFloor + 1 < floors.Length)
			TakeStairs(pos, currentFloor + 1, stairsUp);
	}

	public void GoUp(Vector2 pos)
	{
		if (currentFloor > 0)
			TakeStairs(pos, currentFloor - 1, stairsDown);
	}

	/// <summary>
	/// Makes sure the other end of the stairs stands at the same cell of floor (digging out the
	/// cells around it in a cave), then moves the player beside it.
	/// </summary>
	void TakeStairs(Vector2 pos, int floor, ObjectAsset otherEnd)
	{
		Vector2Int c = Cell(pos);
		LoadChunkData(c.x, c.y, floor, false);
		if (!(ObjectAt(floor, c.x, c.y) is HoleDown))
		{
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					if (!Walkable(floor, c.x + dx, c.y + dy) && Tile(floor, c.x + dx, c.y + dy) >= 0)
						SetTile(floor, c.x + dx, c.y + dy, TilesetHelpers.CaveFloor);
				}
			}
			Objects old = ObjectAt(floor, c.x, c.y);
			if (old != null)
				old.Dead(false);
			Objects obj = SpawnObject(otherEnd, c, floor, true);
			if (onObjectPlaced != null)
				onObjectPlaced(c, obj, true, false);
		}
		Vector2Int to = c + new Vector2Int(0, -1);
		Vector2Int[] sides = { new Vector2Int(0, -1), new Vector2Int(-1, 0), new Vector2Int(1, 0), new Vector2Int(0, 1) };
		for (int i = 0; i < sides.Length; i++)
		{
			if (Free(floor, c + sides[i]))
			{
				to = c + sides[i];
				break;
			}
		}
		ChangeFloor(floor, pos, to);
	}

	/// <summary>
	/// The player moves to pos on floor (a respawn).
	/// </summary>
	public void MovePlayer(Vector2 pos, int floor)
	{
		if (floor != currentFloor)
			ChangeFloor(floor, pos, pos);
		else
			gc.player.Place(pos, floor);
	}

	/// <summary>
	/// Shows the floor and its objects only; the wild units of the floor left are gone.
	/// </summary>
	void ChangeFloor(int floor, Vector2 holePosition, Vector2 playerPosition)
	{
		gc.world.Reset(false, true);
		foreach (Objects obj in new List<Objects>(spawned))
		{
			if (obj == null || !obj.Alive)
				spawned.Remove(obj);
			else
				obj.gameObject.SetActive(obj.CurrentFloor == floor);
		}
		tileDamage.Clear();
		ShowFloor(floor);
		gc.player.Place(playerPosition, floor);
		if (onFloorChanged != null)
			onFloorChanged(holePosition, floor);
	}

	void ShowFloor(int floor)
	{
		currentFloor = floor;
		for (int f = 0; f < floors.Length; f++)
			floors[f].gameObject.SetActive(f == floor);
	}

	/// <summary>
	/// Loads the slot's map (floor and changed tiles), the plants, machines and hatched units, and
	/// spawns the saved objects and units of the world.
	/// </summary>
	public void Init()
	{
		gc = GameController.instance;
		Clear();
		if (ES2.Exists(SavePath))
		{
			MapSaveData data = ES2.Load<MapSaveData>(SavePath);
			for (int i = 0; data.tiles != null && i + 3 < data.tiles.Length; i += 4)
			{
				if (data.tiles[i] < floors.Length)
					SetTile(data.tiles[i], data.tiles[i + 1], data.tiles[i + 2], data.tiles[i + 3]);
			}
			ShowFloor(Mathf.Clamp(data.floor, 0, floors.Length - 1));
		}
		PlantController.Instance.Load();
		MachineController.Instance.Load();
		UnitController.Instance.Load();
		List<WorldObjectSaveData> saved = gc.world.Load();
		if (saved == null)
			return;
		for (int i = 0; i < saved.Count; i++)
			SpawnSaved(saved[i]);
	}

	void SpawnSaved(WorldObjectSaveData sd)
	{
		ObjectAsset asset = FindAsset(sd.objectAssetId);
		if (asset == null || asset.prefab == null || sd.floor >= floors.Length)
			return;
		Objects obj;
		if (asset is UnitAsset)
		{
			obj = SpawnUnit(sd.x, sd.y, asset, sd.floor);
		}
		else
		{
			Vector2Int c = Round(new Vector2(sd.x, sd.y));
			if (ObjectAt(sd.floor, c.x, c.y) != null)
				return;
			obj = SpawnObject(asset, c, sd.floor, true);
			if (onObjectPlaced != null)
				onObjectPlaced(c, obj, true, false);
		}
		obj.Load(sd.instanceId);
		obj.SetHP(sd.currentHP);
	}

	ObjectAsset FindAsset(int id)
	{
		WorldStateController world = gc.world;
		ObjectAsset asset = world.itemAssetList.Item(id);
		if (asset == null)
			asset = world.resourceAssetList.Item(id);
		if (asset == null)
			asset = world.unitAssetList.Item(id);
		return asset;
	}

	/// <summary>
	/// Writes the current floor and the changed tiles under the slot (own world only).
	/// </summary>
	public void Save()
	{
		if (!GameController.instance.multiplayer.MyWorld)
			return;
		List<int> tiles = new List<int>();
		for (int f = 0; f < floors.Length; f++)
		{
			foreach (KeyValuePair<int, int> change in changes[f])
			{
				tiles.Add(f);
				tiles.Add(change.Key & 0xFFF);
				tiles.Add(change.Key >> 12);
				tiles.Add(change.Value);
			}
		}
		MapSaveData data = new MapSaveData();
		data.floor = currentFloor;
		data.tiles = tiles.ToArray();
		ES2.Save<MapSaveData>(data, SavePath);
	}

	/// <summary>
	/// Removes everything spawned and puts every floor back to its layout, on the surface.
	/// </summary>
	public void Clear()
	{
		foreach (Objects obj in new List<Objects>(spawned))
		{
			if (obj != null && obj.Alive)
				obj.Dead(false);
		}
		spawned.Clear();
		for (int f = 0; f < floors.Length; f++)
		{
			cells[f].Clear();
			loadedChunks[f].Clear();
			changes[f].Clear();
			int w = floors[f].GridWidth;
			for (int i = 0; i < layouts[f].Length; i++)
				floors[f].SetTileData(i % w, i / w, layouts[f][i] < 0 ? Tileset.k_TileData_Empty : (uint)layouts[f][i]);
			floors[f].UpdateMesh();
		}
		tileDamage.Clear();
		chunkX = chunkY = int.MinValue;
		ShowFloor(0);
		PlantController.Instance.Clear();
		MachineController.Instance.Clear();
		UnitController.Instance.Clear();
	}
}
