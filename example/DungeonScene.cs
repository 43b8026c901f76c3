using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "Level1 Dungeon": the kept singletons, hero1 at the origin, the cameras, the Canvas, the Grid that
/// the floor grows in, and Rooms with the room templates for each opening side and type.
/// </summary>
public static class DungeonScene
{
    static readonly Vector2Int[] Sizes = { new Vector2Int(14, 10), new Vector2Int(12, 12), new Vector2Int(16, 10), new Vector2Int(12, 10) };

    public static void Build()
    {
        Common.Kit k = Common.MakeKit();
        Common.Singletons<LevelInfo>(k);
        Common.Cameras();
        Common.Canvas(Common.Player(k));
        GameObject grid = Common.Go("Grid");

        // A "left" room is entered through its west opening (a corridor that grew toward +x), and so
        // on: each side gets battle rooms with two or three more openings and a treasure room.
        string sides = "WENS", opposite = "EWSN";
        GameObject[][] battle = new GameObject[4][], treasure = new GameObject[4][];
        for (int s = 0; s < 4; s++)
        {
            string[] open = { "" + sides[s] + opposite[s] + (s < 2 ? "N" : "W"), "" + sides[s] + opposite[s] + (s < 2 ? "S" : "E"), s < 2 ? sides[s] + "NS" : sides[s] + "WE", "WENS" };
            battle[s] = new GameObject[open.Length];
            for (int i = 0; i < open.Length; i++)
                battle[s][i] = Common.Room(k, "Room " + open[i] + " " + i, RoomManager.RoomType.Battle, Sizes[i].x, Sizes[i].y, open[i]);
            treasure[s] = new[] { Common.Room(k, "Treasure " + sides[s], RoomManager.RoomType.Treasure, 6, 6, "" + sides[s]) };
        }

        GameObject rooms = Common.Go("Rooms", null, 0, 0, "Rooms");
        Common.Add<RoomTemplates>(rooms, "left", battle[0], "right", battle[1], "up", battle[2], "down", battle[3],
            "leftTreasure", treasure[0], "rightTreasure", treasure[1], "upTreasure", treasure[2], "downTreasure", treasure[3],
            "boss", new GameObject[0], "starting", new[] { Common.Room(k, "Entry", RoomManager.RoomType.Entry, 12, 10, "WENS") },
            "grid", grid, "corridors", new List<GameObject>(),
            "wallTileL", k.walls[0], "wallTileR", k.walls[1], "wallTileU", k.walls[2], "wallTileD", k.walls[3],
            "wallTileUR", k.walls[4], "wallTileUL", k.walls[5], "wallTileDL", k.walls[6], "wallTileDR", k.walls[7],
            "floorTile", k.floor, "minimapTile", k.minimap);
    }
}
