// Stand-in for Super Tilemap Editor (CreativeSpore.SuperTilemapEditor): a Tilemap is a grid of
// GridWidth x GridHeight cells of tile data (the tile id, or empty), read against its Tileset,
// whose tiles carry named parameters.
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

    public class Tile
    {
        public ParameterContainer paramContainer = new ParameterContainer();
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

        /// <summary>Redraws the changed cells (nothing is drawn here).</summary>
        public void UpdateMesh() { }
    }
}
