using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Finds walking paths through the room being fought in. The grid is built from the room's
/// minimap layer, where only walls hold tiles; paths step between cell centres in 4 directions.
/// </summary>
public class Pathfinding : MonoBehaviour
{
    public static Pathfinding Instance;

    private Tilemap minimap;
    /// <summary>
    /// Walkable cells of the tiles' bounding box; null until a grid is built.
    /// </summary>
    private bool[,] walkable;
    private int xOrigin, yOrigin; // cell of walkable[0, 0]

    void Awake()
    {
        Instance = this;
    }

    public void generateArray(Tilemap minimap)
    {
        this.minimap = minimap;

        // Cells outside the bounds of the minimap's tiles are not part of the room.
        BoundsInt bounds = minimap.cellBounds;
        xOrigin = bounds.xMin;
        yOrigin = bounds.yMin;
        walkable = new bool[bounds.xMax - bounds.xMin, bounds.yMax - bounds.yMin];
        for (int x = 0; x < walkable.GetLength(0); x++) {
            for (int y = 0; y < walkable.GetLength(1); y++) {
                walkable[x, y] = !minimap.HasTile(new Vector3Int(x + xOrigin, y + yOrigin, 0));
            }
        }
    }

    private bool isWalkable(int x, int y) {
        return x >= 0 && y >= 0 && x < walkable.GetLength(0) && y < walkable.GetLength(1) && walkable[x, y];
    }

    /// <summary>
    /// Returns the cell centres of a shortest path from the cell of from to the cell of to (the
    /// cells after the start one), or an empty list when there is no grid, either end is not
    /// walkable, no path exists, or both are in one cell.
    /// </summary>
    public List<Vector2> findVectorPath(Vector2 from, Vector2 to)
    {
        List<Vector2> path = new List<Vector2>();
        if (walkable == null) {
            return path;
        }

        Vector3Int startCell = minimap.WorldToCell(from);
        Vector3Int endCell = minimap.WorldToCell(to);
        int startX = startCell.x - xOrigin, startY = startCell.y - yOrigin;
        int endX = endCell.x - xOrigin, endY = endCell.y - yOrigin;
        if (!isWalkable(startX, startY) || !isWalkable(endX, endY)) {
            return path;
        }

        // Breadth-first search from the end, so each reached cell links to its next step toward
        // the end and the path can be read forward from the start.
        int height = walkable.GetLength(1);
        bool[,] reached = new bool[walkable.GetLength(0), height];
        int[,] next = new int[walkable.GetLength(0), height];
        int[,] directions = {{1, 0}, {-1, 0}, {0, 1}, {0, -1}};
        Queue<int> queue = new Queue<int>();
        reached[endX, endY] = true;
        queue.Enqueue(endX * height + endY);
        while (queue.Count > 0 && !reached[startX, startY]) {
            int cell = queue.Dequeue();
            for (int i = 0; i < 4; i++) {
                int x = cell / height + directions[i, 0];
                int y = cell % height + directions[i, 1];
                if (isWalkable(x, y) && !reached[x, y]) {
                    reached[x, y] = true;
                    next[x, y] = cell;
                    queue.Enqueue(x * height + y);
                }
            }
        }

        if (!reached[startX, startY]) {
            return path;
        }

        // The start cell is left out: from anywhere in it the walk straight to the next cell's
        // centre stays within the two cells.
        int currX = startX, currY = startY;
        while (currX != endX || currY != endY) {
            int cell = next[currX, currY];
            currX = cell / height;
            currY = cell % height;
            path.Add(minimap.GetCellCenterWorld(new Vector3Int(currX + xOrigin, currY + yOrigin, 0)));
        }
        return path;
    }
}
