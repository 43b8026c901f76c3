/*
 * Generates a dungeon floor from room prefabs. Start assigns a type to every room slot (entry
 * first, battle otherwise, with some turned into treasure), spawns one random starting room under
 * grid and starts spawnDungeon. Rooms and corridors report back through addRoom and addCorridor,
 * and getNextRoomType gives each new room the type for its slot. Once no corridors remain pending,
 * spawnExit places exits in random rooms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class RoomTemplates : MonoBehaviour
{
    public static RoomTemplates Instance;

    // rooms
    public GameObject[] left, right, up, down;
    public GameObject[] leftTreasure, rightTreasure, upTreasure, downTreasure;
    public GameObject[] boss;
    public GameObject[] starting;

    // structures
    public GameObject grid;
    /// <summary>
    /// Rooms in the order they were added; index n lines up with roomTypes[n].
    /// </summary>
    public List<GameObject> rooms;
    public List<RoomManager.RoomType> roomTypes;
    public int numRooms;
    public List<GameObject> corridors;

    // tile types
    [field: SerializeField]
    public Tile wallTileL { get; private set; }
    [field: SerializeField]
    public Tile wallTileR { get; private set; }
    [field: SerializeField]
    public Tile wallTileU { get; private set; }
    [field: SerializeField]
    public Tile wallTileD { get; private set; }
    [field: SerializeField]
    public Tile wallTileUR { get; private set; }
    [field: SerializeField]
    public Tile wallTileUL { get; private set; }
    [field: SerializeField]
    public Tile wallTileDL { get; private set; }
    [field: SerializeField]
    public Tile wallTileDR { get; private set; }
    [field: SerializeField]
    public Tile floorTile { get; private set; }
    [field: SerializeField]
    public Tile minimapTile { get; private set; }

    private LevelInfo levelInfo;
    /// <summary>
    /// Shared value reused by Start and spawnExit for random picks.
    /// </summary>
    int rand;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        rooms = new List<GameObject>();
        roomTypes = new List<RoomManager.RoomType>();

        // room types
        numRooms = LevelInfo.Instance.getMaxRooms();
        // Slot 0 is always the entry room, and the remaining slots start as battle rooms.
        roomTypes.Add(RoomManager.RoomType.Entry);
        for (int i = 1; i < numRooms; ++i)
        {
            roomTypes.Add(RoomManager.RoomType.Battle);
        }

        // treasure rooms
        int numTreasureRooms = 0;
        // Each slot rolls once against treasureRoomPercentage and the total is then clamped; with
        // 10 rooms at 0.2, about 2 are expected before the min and max are applied.
        for (int i = 0; i < numRooms; ++i)
        {
            if (Random.value < LevelInfo.Instance.treasureRoomPercentage)
                ++numTreasureRooms;
        }
        numTreasureRooms = Mathf.Clamp(
            numTreasureRooms,
            LevelInfo.Instance.minTreasureRooms,
            LevelInfo.Instance.maxTreasureRooms
            );
        for (int i = 0; i < numTreasureRooms; ++i)
        {
            bool found = false;
            int roomNum = 0;
            // Up to 100 random tries to find a battle slot; slot 0 is never chosen because it is
            // the entry. If every try misses, that treasure room is dropped, so fewer may appear
            // than were counted.
            for (int j = 0; !found && j < 100; ++j)
            {
                roomNum = Random.Range(0, numRooms);
                if (roomTypes[roomNum] == RoomManager.RoomType.Battle)
                    found = true;
            }

            if (found)
            {
                roomTypes[roomNum] = RoomManager.RoomType.Treasure;
            }
        }

        Debug.Log("room types:");
        foreach (RoomManager.RoomType rt in roomTypes)
        {
            Debug.Log(rt);
        }

        // spawn rooms
        levelInfo = LevelInfo.Instance;
        rand = Random.Range(0, starting.Length);
        GameObject room = Instantiate(
            starting[rand],
            transform.position,
            Quaternion.identity);
        room.transform.SetParent(grid.transform);
        room.GetComponent<RoomManager>().setEntry();

        // wait for all rooms to spawn
        StartCoroutine(spawnDungeon(0.1f));
    }

    public void addRoom(GameObject room)
    {
        rooms.Add(room);
        // Keeps LevelInfo's max-rooms flag in step with the count, setting it true at numRooms or
        // more.
        if (rooms.Count >= numRooms)
            levelInfo.setMaxRoomsReached(true);
        else
            levelInfo.setMaxRoomsReached(false);
    }

    public RoomManager.RoomType getNextRoomType()
    {
        // The next room gets the type of the slot matching the current count: with 3 rooms added
        // it gets roomTypes[3], and past numRooms every extra room is a battle room.
        if (rooms.Count >= numRooms)
            return RoomManager.RoomType.Battle;
        else
            return roomTypes[rooms.Count];
    }

    public void addCorridor(GameObject corridor)
    {
        corridors.Add(corridor);
    }

    private void spawnExit()
    {
        // Aims for about a quarter of the rooms: 8 rooms give (8 + 2) / 4 = 2 exits, and fewer
        // than 2 rooms still ask for 1.
        int num = Mathf.Max(1, (rooms.Count + 2) / 4);

        // find first battle room as fallback exit
        bool found = false;
        int bestIndex = 0;
        // The first battle room is kept as a fallback in case no random pick accepts an exit.
        for (int i = 0; i < rooms.Count; ++i)
        {
            if (roomTypes[i] == RoomManager.RoomType.Battle)
            {
                found = true;
                bestIndex = i;
                break;
            }
        }

        if (!found)
        {
            Debug.Log("Can't spawn exit, no battle rooms");
            return;
        }

        // pick a random room and spawn exit
        int k = 0;
        for (int j = 0; k < num && j < 100; ++j)
        {
            // Range(1, rooms.Count) leaves out index 0; only picks whose spawnExit returns true
            // count, and the loop gives up after 100 tries.
            rand = Random.Range(1, rooms.Count);
            if (rooms[rand].GetComponent<RoomManager>().spawnExit())
            {
                ++k;
            }
        }

        // ensure at least one exit
        if (k == 0)
        {
            rooms[bestIndex].GetComponent<RoomManager>().spawnExit();
        }
    }

    IEnumerator spawnDungeon(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // The count is re-read on each pass, so corridors added while others spawn are processed
        // too, oldest first, one per delay.
        while (corridors.Count != 0)
        {
            GameObject corridor = corridors[0];
            corridors.RemoveAt(0);
            corridor.GetComponent<Corridor>().spawnCorridor();
            yield return new WaitForSecondsRealtime(delay);
        }

        // Exits are placed only after the corridor list is empty.
        spawnExit();
    }
}
