using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Floor generation and exploring in "Level1 Dungeon", and the rules they rest on.
/// Seed 3 grows a treasure room west of the entry room and a battle room east of it.
/// </summary>
public class DungeonTests
{
    static Vector3 Pos(string path) => GameObject.Find(path).transform.position;
    /// <summary>
    /// Positions are compared to within 0.01 units, not exactly.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
    static void Run(Driver d, params string[] commands) { foreach (string c in commands) d.Execute(c); }

    /// <summary>
    /// How far hero1 moves in 10 frames after the commands (input read in one frame moves the body
    /// in the next physics step, so the change is given a frame first).
    /// </summary>
    static Vector3 Moved(Driver d, params string[] commands)
    {
        Run(d, commands);
        d.Execute("wait 1");
        Vector3 from = Pos("hero1");
        d.Execute("wait 10");
        return Pos("hero1") - from;
    }

    static float Alpha(string room) => GameObject.Find("Grid/" + room + "/Filter").GetComponent<SpriteRenderer>().color.a;
    /// <summary>
    /// Only direct children of Grid count as rooms, in hierarchy order, so rooms[0] is Grid's first
    /// room child.
    /// </summary>
    static List<RoomManager> Rooms() =>
        GameObject.Find("Grid").GetComponentsInChildren<RoomManager>().Where(r => r.transform.parent.name == "Grid").ToList();

    /// <summary>
    /// Each opening of each room leads into a corridor's floor, or is walled off with its door removed
    /// and the wall marked on the room's minimap.
    /// </summary>
    static void AssertOpeningsJoinedOrWalled()
    {
        // Only active corridors are found.
        Tilemap[] corridors = GameObject.FindGameObjectsWithTag("Corridor").Select(c => c.GetComponent<Tilemap>()).ToArray();
        bool IsCorridorFloor(Vector3 world) => corridors.Any(c => c.GetTile<Tile>(c.WorldToCell(world)) == LevelInfo.Instance.floorTile);
        foreach (RoomManager room in Rooms())
        {
            Tilemap tiles = room.GetComponent<Tilemap>(), minimap = room.transform.Find("Minimap").GetComponent<Tilemap>();
            foreach (Transform door in room.transform.Cast<Transform>().Where(t => t.CompareTag("Door")))
            {
                Vector3Int cell = tiles.WorldToCell(door.position);
                // Of the four cells beside the door (−x, +x, +y, −y), exactly one must be empty in
                // the room's tilemap; that is the cell outside. Single throws on none or several.
                Vector3Int outside = new[] { -1, 1, 0, 0 }.Select((dx, i) => new Vector3Int(cell.x + dx, cell.y + new[] { 0, 0, 1, -1 }[i], 0)).Single(c => tiles.GetTile(c) == null);
                Assert.True(IsCorridorFloor(tiles.GetCellCenterWorld(outside)), room.name + " opens onto nothing at " + outside);
            }
            // A corridor with no tile at its own cell (0, 0, 0) is taken as one that was walled
            // off.
            foreach (Corridor c in room.GetComponentsInChildren<Corridor>().Where(c => !c.GetComponent<Tilemap>().HasTile(new Vector3Int(0, 0, 0))))
            {
                // Opening per startDir, from the corridor's position: 0 → (+1.5, +0.5), 1 → (+0.5,
                // −0.5), 2 → (−0.5, +0.5), 3 → (+0.5, +1.5). A corridor at (10, 0) with startDir 0
                // gives (11.5, 0.5).
                Vector3 opening = c.transform.position + new Vector3(c.startDir == 0 ? 1.5f : c.startDir == 2 ? -0.5f : 0.5f, c.startDir == 1 ? -0.5f : c.startDir == 3 ? 1.5f : 0.5f);
                Tilemap wall = c.GetComponent<Tilemap>();
                Assert.Equal(LevelInfo.Instance.wallTile, wall.GetTile<Tile>(wall.WorldToCell(opening)));
                Assert.Equal(LevelInfo.Instance.minimapTile, minimap.GetTile<Tile>(minimap.WorldToCell(opening)));
                // No door may stay within 1 unit of a walled opening.
                Assert.DoesNotContain(room.transform.Cast<Transform>(), t => t.CompareTag("Door") && (t.position - opening).magnitude < 1);
            }
        }
    }

    [Fact]
    public void FloorGrowsFromTheEntryRoomWithTreasureBattleRoomsAndExits()
    {
        var d = Driver.Start("Level1 Dungeon", 1);
        Image fade = GameObject.Find("Canvas/FadeScreen").GetComponent<Image>();
        SpriteRenderer hero = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        d.Execute("wait 30");
        // 30 frames in, the fade-in is still running: screen mostly dark, hero hidden, game
        // paused.
        Assert.True(fade.color.a > 0.5f && hero.color.a == 0 && LevelInfo.Instance.getPaused());
        d.Execute("wait 270");
        Assert.True(fade.color.a == 0 && hero.color.a == 1 && !LevelInfo.Instance.getPaused());

        RoomTemplates templates = RoomTemplates.Instance;
        List<RoomManager> rooms = Rooms();
        // Eight rooms are built; the raise to 10 below fits (int)(8 × 1.2f) + 1, the rule the
        // final-boss test checks.
        Assert.Equal(8, templates.numRooms);
        Assert.Equal(10, LevelInfo.Instance.maxRooms); // raised for the next floor at the end of the fade-in
        Assert.Equal(templates.numRooms, rooms.Count);
        Assert.Equal(RoomManager.RoomType.Entry, rooms[0].roomType);
        Assert.Equal(Vector3.zero, rooms[0].transform.position);
        // Every room after the entry room is a battle or treasure room.
        Assert.All(rooms.Skip(1), r => Assert.Contains(r.roomType, new[] { RoomManager.RoomType.Battle, RoomManager.RoomType.Treasure }));
        Assert.InRange(rooms.Count(r => r.roomType == RoomManager.RoomType.Treasure), LevelInfo.Instance.minTreasureRooms, LevelInfo.Instance.maxTreasureRooms);

        string[] exits = d.Execute("list Interactable").Split('\n');
        // (rooms + 2) / 4 in integer division: 8 rooms → 2 exits, 1 room → 0.
        Assert.Equal((rooms.Count + 2) / 4, exits.Length);
        // Exits are root objects, not children of Grid.
        foreach (GameObject exit in EngineHost.RootObjects().Where(o => o.GetComponent<ExitTile>() != null))
        {
            // getArea()[0] is the room's min-x/max-y corner and [1] its max-x/min-y corner; each
            // exit must lie strictly inside exactly one room.
            RoomManager room = rooms.Single(r => r.getArea()[0].x < exit.transform.position.x && exit.transform.position.x < r.getArea()[1].x
                && r.getArea()[1].y < exit.transform.position.y && exit.transform.position.y < r.getArea()[0].y);
            Assert.Equal(RoomManager.RoomType.Battle, room.roomType);
            Tilemap minimap = room.transform.Find("Minimap").GetComponent<Tilemap>();
            Assert.Equal(LevelInfo.Instance.exitMinimapTile, minimap.GetTile<Tile>(minimap.WorldToCell(exit.transform.position)));
        }
        AssertOpeningsJoinedOrWalled();
        // Another corridor passes within 5 units of Room ENS 2's south opening without reaching it.
        Assert.DoesNotContain(GameObject.Find("Grid/Room ENS 2(Clone)").transform.Cast<Transform>(), t => t.CompareTag("Door") && t.position == new Vector3(0.5f, 11.5f));
    }

    [Fact]
    public void WasdMovesAimsAndRoomsClearAsThePlayerEnters()
    {
        var d = Driver.Start("Level1 Dungeon", 3);
        d.Execute("wait 300");
        // 10 frames of W move exactly 1 unit, i.e. 0.1 units per frame.
        Near(new Vector3(0, 1), Moved(d, "hold W"));
        Near(new Vector3(1, 0), Moved(d, "release W", "hold D"));
        // D and S together still cover 1 unit in 10 frames: the diagonal is normalised, about
        // (0.707, −0.707).
        Vector3 diagonal = Moved(d, "hold S");
        Assert.True(Mathf.Abs(diagonal.magnitude - 1) < 0.01f && diagonal.x > 0.7f && diagonal.y < -0.7f, "diagonal " + diagonal);
        // The waits after each release let hero1 stop before its position is read.
        Run(d, "release S", "release D", "hold W", "wait 2", "release W", "wait 2");
        Vector3 hero = Pos("hero1");

        d.Execute($"mouse {hero.x + 10} {hero.y + 2}");
        d.Execute("wait 2");
        // Target 10 right and 2 up: atan(2/10) ≈ 11.31°, so the gun's z rotation is −78.69°, read
        // back as 281.31°.
        Assert.Equal(360 - 78.69f, GameObject.Find("hero1/FireObject").transform.eulerAngles.z, 1);
        // The cast drops z, so only x and y are compared.
        Near(hero + new Vector3(3, 1), (Vector2)Pos("CameraPos"));
        d.Execute("mouse -3 3");
        d.Execute("wait 2");
        // For a target on the left the sprite is mirrored (scale x = −1) and the angle uses the
        // horizontal distance with its sign flipped.
        Assert.Equal(90 - Mathf.Atan2(3 - hero.y, hero.x + 3) * Mathf.Rad2Deg, GameObject.Find("hero1/FireObject").transform.eulerAngles.z, 1);
        Assert.Equal(-1, GameObject.Find("hero1/FireObject").transform.localScale.x);

        d.Execute("hold D");
        d.Execute("wait 180");
        // Walking east into the next room clears it, dims the entry room to 0.3 with its minimap
        // at 0.7, and moves the minimap camera over.
        Assert.Equal(0, Alpha("Room WEN 0(Clone)"));
        Assert.Equal(0.3f, Alpha("Entry(Clone)"), 3);
        Assert.Equal(0.7f, GameObject.Find("Grid/Entry(Clone)/Minimap").GetComponent<Tilemap>().color.a, 3);
        Near(new Vector3(20, 0, 50), Pos("MinimapCamera"));
        Assert.Equal(LevelInfo.Instance.currRoom, GameObject.Find("Grid/Room WEN 0(Clone)").GetComponent<RoomManager>());
    }

    [Fact]
    public void ArrowsMoveTooAndOppositeKeysNeverCancel()
    {
        var d = Driver.Start("Level1 Dungeon", 3);
        d.Execute("wait 300");
        // A with RightArrow moves right and S with UpArrow moves up at full speed: the arrow wins
        // over the opposite letter instead of both cancelling.
        Near(new Vector3(1, 0), Moved(d, "hold A", "hold RightArrow"));
        Near(new Vector3(0, 1), Moved(d, "release A", "release RightArrow", "hold UpArrow", "hold S"));
    }

    [Fact]
    public void ReenteringALeftRoomClearsItAgainAndDimsTheOneLeft()
    {
        var d = Driver.Start("Level1 Dungeon", 3);
        // A short step north, then west into the treasure room.
        Run(d, "wait 300", "hold W", "wait 6", "release W", "hold A", "wait 170", "release A", "wait 30");
        Assert.Equal(0, Alpha("Treasure E(Clone)"));
        Near(new Vector3(-16, 0, 50), Pos("MinimapCamera"));
        Run(d, "hold D", "wait 170", "release D", "wait 60");
        Assert.Equal(0.3f, Alpha("Treasure E(Clone)"), 3);
        Assert.Equal(0, Alpha("Entry(Clone)"));
        Near(new Vector3(0, 0, 50), Pos("MinimapCamera"));
        Assert.Equal(GameObject.Find("Grid/Entry(Clone)").GetComponent<RoomManager>(), LevelInfo.Instance.currRoom);
    }

    /// <summary>
    /// With room for one room only, the entry room's four openings are all walled off, the treasure
    /// room finds no battle slot to take, and no exit can be placed.
    /// </summary>
    [Fact]
    public void AOneRoomFloorIsWalledOffWithoutTreasureOrExit()
    {
        var d = Driver.Start("Level1 Dungeon", 3);
        // Set before the first frame runs, so generation sees it.
        LevelInfo.Instance.maxRooms = 1;
        d.Execute("wait 300");
        Assert.Single(Rooms());
        Assert.Equal(new[] { RoomManager.RoomType.Entry }, RoomTemplates.Instance.roomTypes);
        // All four of the entry room's corridors are walled stubs.
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Corridor").Length);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Door"));
        // (1 + 2) / 4 = 0 exits.
        Assert.Equal("no active object tagged Interactable", d.Execute("list Interactable"));
        AssertOpeningsJoinedOrWalled();
    }
}
