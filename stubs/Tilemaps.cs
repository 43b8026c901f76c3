// Stands in for the Unity engine's tilemaps (UnityEngine.Tilemaps): cells of 1 unit from the tilemap's position.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct BoundsInt
    {
        public Vector3Int position, size;
        public BoundsInt(Vector3Int position, Vector3Int size) { this.position = position; this.size = size; }
        public int xMin => position.x;
        public int yMin => position.y;
        public int xMax => position.x + size.x;
        public int yMax => position.y + size.y;
        public override string ToString() => "Position: " + position + ", Size: " + size;
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public enum ColliderType { None, Sprite, Grid }
        public ColliderType colliderType = ColliderType.Sprite;
    }

    public class Tilemap : Behaviour
    {
        internal readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        internal int version;   // counts changes, so the collider knows when its cells changed
        public Color color = Color.white;
        /// The smallest block of cells holding every tile.
        public BoundsInt cellBounds
        {
            get
            {
                // Recomputed from the present tiles on each read, so it shrinks when tiles are
                // removed; Unity's Tilemap keeps grown bounds until CompressBounds is called.
                if (tiles.Count == 0) return new BoundsInt();
                var k = tiles.Keys;
                int x = k.Min(c => c.x), y = k.Min(c => c.y), z = k.Min(c => c.z);
                return new BoundsInt(new Vector3Int(x, y, z), new Vector3Int(k.Max(c => c.x) - x + 1, k.Max(c => c.y) - y + 1, k.Max(c => c.z) - z + 1));
            }
        }
        Vector3 Origin => go.tr.position;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            version++;
            if (tile == null) tiles.Remove(position); else tiles[position] = tile;
        }
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase t) && t != null ? t : null;
        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
        public bool HasTile(Vector3Int position) => GetTile(position) != null;
        public void ClearAllTiles() { version++; tiles.Clear(); }
        /// The cell holding a world point (tilemaps here are flat: z is always 0).
        public Vector3Int WorldToCell(Vector3 position)
        {
            Vector3 p = position - Origin;
            // Cells are 1 unit and the transform's rotation and scale are ignored; Unity takes
            // cell size, gap and layout from the parent Grid and converts through the transform.
            return new Vector3Int((int)MathF.Floor(p.x), (int)MathF.Floor(p.y), 0);
        }
        /// The world point at the cell's lower left corner.
        public Vector3 CellToWorld(Vector3Int cell) => Origin + new Vector3(cell.x, cell.y, 0);
        public Vector3 GetCellCenterWorld(Vector3Int cell) => CellToWorld(cell) + new Vector3(0.5f, 0.5f, 0);

        internal override void CopyFrom(Component source)
        {
            version++;
            foreach (var kv in ((Tilemap)source).tiles) tiles[kv.Key] = kv.Value;
        }
    }

    /// One solid box for each cell whose Tile has a collider.
    public class TilemapCollider2D : Collider2D
    {
        Tilemap Map => go.GetComponent<Tilemap>();
        /// <summary>
        /// Any collider type but None gives a full one-unit box here; in Unity, Sprite uses the
        /// physics shape of the tile's sprite and only Grid fills the whole cell.
        /// </summary>
        bool Solid(Tilemap m, int x, int y) => m.GetTile(new Vector3Int(x, y, 0)) is Tile t && t.colliderType != Tile.ColliderType.None;

        Tilemap cachedMap;
        int cachedVersion = -1;
        bool any;
        Vector2 cellMin, cellMax;

        internal override bool Bounds(out Vector2 min, out Vector2 max)
        {
            Tilemap m = Map;
            if (m != cachedMap || m != null && m.version != cachedVersion)
            {
                cachedMap = m;
                cachedVersion = m == null ? -1 : m.version;
                var solid = m == null ? new List<Vector3Int>() : m.tiles.Keys.Where(k => k.z == 0 && Solid(m, k.x, k.y)).ToList();
                any = solid.Count > 0;
                if (any)
                {
                    cellMin = new Vector2(solid.Min(k => k.x), solid.Min(k => k.y));
                    cellMax = new Vector2(solid.Max(k => k.x) + 1, solid.Max(k => k.y) + 1);
                }
            }
            Vector2 o = go.tr.position;
            min = o + cellMin; max = o + cellMax;
            return any;
        }

        internal override void Shapes(Vector2 min, Vector2 max, List<Shape> into)
        {
            Tilemap m = Map;
            if (m == null) return;
            Vector2 o = go.tr.position;
            int x0 = (int)MathF.Floor(min.x - o.x), x1 = (int)MathF.Floor(max.x - o.x), y0 = (int)MathF.Floor(min.y - o.y), y1 = (int)MathF.Floor(max.y - o.y);
            if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) > m.tiles.Count)
            {
                foreach (Vector3Int k in m.tiles.Keys)
                    if (k.z == 0 && k.x >= x0 && k.x <= x1 && k.y >= y0 && k.y <= y1 && Solid(m, k.x, k.y)) into.Add(Shape.Box(o + new Vector2(k.x, k.y), o + new Vector2(k.x + 1, k.y + 1)));
                return;
            }
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                    if (Solid(m, x, y)) into.Add(Shape.Box(o + new Vector2(x, y), o + new Vector2(x + 1, y + 1)));
        }

        /// Walks the cells along the ray; the first solid one is the hit (the origin's own cell only when queries start in colliders).
        internal bool Ray(Vector2 origin, Vector2 d, float maxDist, out float t)
        {
            t = 0;
            if (!Bounds(out Vector2 min, out Vector2 max) || !Shape.Box(min, max).Ray(origin, d, out float t0) || t0 > maxDist) return false;
            Tilemap m = Map;
            Vector2 p = origin - (Vector2)go.tr.position + d * t0;
            int x = (int)MathF.Floor(p.x + d.x * 1e-4f), y = (int)MathF.Floor(p.y + d.y * 1e-4f);
            int sx = d.x > 0 ? 1 : -1, sy = d.y > 0 ? 1 : -1;
            float dx = d.x == 0 ? float.PositiveInfinity : 1 / Math.Abs(d.x), dy = d.y == 0 ? float.PositiveInfinity : 1 / Math.Abs(d.y);
            float tx = d.x == 0 ? float.PositiveInfinity : ((d.x > 0 ? x + 1 : x) - p.x) / d.x, ty = d.y == 0 ? float.PositiveInfinity : ((d.y > 0 ? y + 1 : y) - p.y) / d.y;
            float along = 0, span = Math.Min(maxDist - t0, (max - min).magnitude + 2);
            while (along <= span)
            {
                if (Solid(m, x, y) && !(t0 + along == 0 && !Physics2D.queriesStartInColliders)) { t = t0 + along; return true; }
                if (tx < ty) { along = tx; tx += dx; x += sx; } else { along = ty; ty += dy; y += sy; }
            }
            return false;
        }
    }
}
