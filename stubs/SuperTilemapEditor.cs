// Stand-in for Super Tilemap Editor (CreativeSpore.SuperTilemapEditor): a Tilemap is a grid of
// GridWidth x GridHeight cells of tile data (the tile id, or empty), read against its Tileset,
// whose tiles carry named parameters and collider data. Cell (x, y) spans [x, x + 1) x [y, y + 1)
// from the tilemap's position; an active tilemap's full-collider tiles are solid to 2D physics.
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    /// <summary>The named parameters of a tile (ints, bools and object references).</summary>
    public class ParameterContainer
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void AddParam(string name, object value) { values[name] = value; }
        public bool ContainsParam(string name) => values.ContainsKey(name);
        public int GetIntParam(string name, int defaultValue = 0) => values.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public bool GetBoolParam(string name, bool defaultValue = false) => values.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        public Object GetObjectParam(string name, Object defaultValue = null) => values.TryGetValue(name, out var v) && v is Object o ? o : defaultValue;
    }

    public enum eTileCollider { None, Full }

    public struct TileColliderData
    {
        public eTileCollider type;
    }

    public class Tile
    {
        public ParameterContainer paramContainer = new ParameterContainer();
        public TileColliderData collData;
    }

    /// <summary>The tiles by id.</summary>
    public class Tileset : ScriptableObject
    {
        public const uint k_TileData_Empty = 0xFFFFFFFF;
        public const uint k_TileDataMask_TileId = 0x0000FFFF;

        public List<Tile> Tiles = new List<Tile>();

        public Tile GetTile(int tileId) => tileId >= 0 && tileId < Tiles.Count ? Tiles[tileId] : null;
    }

    public class Tilemap : MonoBehaviour
    {
        internal static readonly List<Tilemap> all = new List<Tilemap>();
        internal Tilemap() { all.Add(this); }

        public Tileset Tileset;
        [SerializeField] int width;
        [SerializeField] int height;
        [SerializeField] uint[] data = new uint[0];

        public int GridWidth => width;
        public int GridHeight => height;

        /// <summary>Makes the grid w x h, every cell empty.</summary>
        public void SetMapBounds(int w, int h)
        {
            width = w;
            height = h;
            data = new uint[w * h];
            for (int i = 0; i < data.Length; i++) data[i] = Tileset.k_TileData_Empty;
        }

        bool Inside(int x, int y) => x >= 0 && y >= 0 && x < width && y < height;

        /// <summary>The tile data at the cell; empty outside the grid.</summary>
        public uint GetTileData(int gridX, int gridY) => Inside(gridX, gridY) ? data[gridY * width + gridX] : Tileset.k_TileData_Empty;

        /// <summary>Sets the cell; cells outside the grid are ignored.</summary>
        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            if (Inside(gridX, gridY)) data[gridY * width + gridX] = tileData;
        }

        public Tile GetTile(int gridX, int gridY)
        {
            uint d = GetTileData(gridX, gridY);
            return d == Tileset.k_TileData_Empty || Tileset == null ? null : Tileset.GetTile((int)(d & Tileset.k_TileDataMask_TileId));
        }

        /// <summary>The world boxes of the full-collider cells that the world rect (min, max) touches.</summary>
        internal List<Bounds> SolidCells(Vector2 min, Vector2 max)
        {
            var found = new List<Bounds>();
            Vector2 o = transform.position;
            for (int y = Mathf.FloorToInt(min.y - o.y); y < max.y - o.y; y++)
                for (int x = Mathf.FloorToInt(min.x - o.x); x < max.x - o.x; x++)
                    if (GetTile(x, y) is { } t && t.collData.type == eTileCollider.Full)
                        found.Add(new Bounds(o + new Vector2(x + 0.5f, y + 0.5f), Vector2.one));
            return found;
        }

        /// <summary>Redraws the changed cells (nothing is drawn here).</summary>
        public void UpdateMesh() { }
    }
}
