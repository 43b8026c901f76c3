using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// "Tutorial": the kept singletons with the TutorialManager as the LevelInfo, hero1 (tutorial
/// components) at the origin, the cameras, the Canvas (weapon icon and force bar hidden until taught)
/// and five rooms under the Grid, laid out along x where TutorialManager's phases test the player's
/// position: room 0 at the origin, rooms 1 to 3 to the east (doors 0 to 3), room 4 to the west behind
/// door 4, with the enemies, barrels, explosive barrel, unknown-corridor marks and the exit.
/// Corridors belong to the room they lead to, except the one east of room 2, which the manager
/// crosses before it shows room 3.
/// </summary>
public static class TutorialScene
{
    public static void Build()
    {
        Common.Kit k = Common.MakeKit();
        TutorialManager t = Common.Singletons<TutorialManager>(k);
        Common.Cameras();
        GameObject canvas = Common.Canvas(Common.Player(k, 0, 0, true));
        canvas.transform.Find("Weapon Icon").gameObject.SetActive(false);
        t.forceBarUI = canvas.transform.Find("ForceBar").gameObject;
        t.forceBarUI.SetActive(false);
        t.cameraPos = GameObject.Find("CameraPos");

        Transform grid = Common.Go("Grid").transform;
        t.rooms = new List<GameObject>
        {
            Room(k, grid, "Room 0", -5, 5, 4, "WE"),
            Room(k, grid, "Room 1", 10, 27, 4, "WE", 6, 9),
            Room(k, grid, "Room 2", 30, 63, 5, "WE", 28, 29, 64, 73),
            Room(k, grid, "Room 3", 74, 86, 4, "W"),
            Room(k, grid, "Room 4", -18, -10, 4, "E", -9, -6),
        };
        Transform[] r = t.rooms.ConvertAll(g => g.transform).ToArray();
        t.doors = new List<GameObject> { Door(r[1], 9), Door(r[1], 27), Door(r[2], 29), Door(r[3], 73), Door(r[0], -6) };
        t.unknowns = new List<GameObject> { Unknown(r[0], 5, true), Unknown(r[1], 27, false), Unknown(r[2], 63, false), Unknown(r[0], -6, false) };

        GameObject trooper = Common.Trooper<TutorialEnemy>(k, "Tutorial Trooper", 4, new LevelInfo.ItemDrop[0]);
        t.enemies = new List<GameObject>
        {
            Put(k.ahp, r[1], "Enemy 0", 25, 2),
            Put(trooper, r[2], "Enemy 1", 43.5f, 3),
            Put(trooper, r[2], "Enemy 2", 44, -0.5f),
            Put(trooper, r[2], "Enemy 3", 43.5f, -4),
            Put(k.ahp, r[3], "Enemy 4", 81, 2.5f),
            Put(k.burst, r[3], "Enemy 5", 83, -0.5f),
            Put(k.ahp, r[3], "Enemy 6", 81, -3),
        };
        // The laser troopers stand frozen until phase 13 sends them in.
        for (int i = 1; i < 4; i++) t.enemies[i].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;

        t.barrels = new List<GameObject> { Put(k.crate, r[2], "Barrel 0", 32, 3), Put(k.crate, r[2], "Barrel 1", 36, 2.5f), Put(k.crate, r[2], "Barrel 2", 32, -3.5f) };
        // Out of the enemies' line of fire (x < 38.5 and y < 1), frozen and unbreakable until phase 15.
        t.explosiveBarrel = Put(k.explBarrel, r[2], "Explosive Barrel", 37.5f, 3.5f);
        t.explosiveBarrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        Common.Set(t.explosiveBarrel.GetComponent<ExplBarrel>(), "invincible", true);

        Put(k.exit, r[4], "Exit", -16.5f, 0.5f);
    }

    /// <summary>
    /// A room under the Grid (tag Map, walls solid): floor cells x0..x1-1 by -h..h-1 inside a ring of
    /// walls, with a 2-cell opening (y -1 and 0) in the west and/or east wall ("W", "E"), and its
    /// corridors: floor cells from..to-1 at y -1 and 0 between walls. Its "Filter" is the room's shade.
    /// </summary>
    static GameObject Room(Common.Kit k, Transform grid, string name, int x0, int x1, int h, string open, params int[] corridors)
    {
        GameObject room = Common.Go(name, grid, 0, 0, "Map");
        Tilemap tiles = room.AddComponent<Tilemap>();
        room.AddComponent<TilemapCollider2D>();
        for (int x = x0 - 1; x <= x1; x++)
            for (int y = -h - 1; y <= h; y++)
            {
                bool opening = (y == -1 || y == 0) && (x == x0 - 1 && open.Contains("W") || x == x1 && open.Contains("E"));
                bool wall = (x == x0 - 1 || x == x1 || y == -h - 1 || y == h) && !opening;
                tiles.SetTile(new Vector3Int(x, y, 0), wall ? k.wall : k.floor);
            }
        for (int c = 0; c < corridors.Length; c += 2)
            for (int x = corridors[c]; x < corridors[c + 1]; x++)
                for (int y = -2; y <= 1; y++)
                    tiles.SetTile(new Vector3Int(x, y, 0), y == -2 || y == 1 ? k.wall : k.floor);

        GameObject filter = Common.Go("Filter", room.transform, (x0 + x1) / 2f, 0);
        filter.transform.localScale = new Vector3(x1 - x0 + 2, 2 * h + 2, 1);
        Common.Spr(filter).color = new Color(0, 0, 0, 0.3f);
        return room;
    }

    /// <summary>The door in the opening of the wall at column x: solid only while ACTIVE.</summary>
    static GameObject Door(Transform room, int x)
    {
        GameObject door = Common.Go("Door", room, x + 0.5f, 0, "Door");
        Common.Spr(door).color = new Color(1, 1, 1, 0);
        Common.Box(door, 0.4f, 2, false).enabled = false;
        door.AddComponent<Door>();
        return door;
    }

    /// <summary>The minimap mark of an unexplored way on through the opening at column x.</summary>
    static GameObject Unknown(Transform room, int x, bool active)
    {
        GameObject mark = Common.Go("Unknown", room, x + 0.5f, 0, null, active);
        Common.Spr(mark);
        return mark;
    }

    static GameObject Put(GameObject prefab, Transform room, string name, float x, float y)
    {
        GameObject go = Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity, room);
        go.name = name;
        return go;
    }
}
