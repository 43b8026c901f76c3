using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Grows one random corridor from a room opening and places a new room at its far end. startDir
/// 0..3 is the opening's direction; finalDir is the direction the corridor was heading at its last
/// tile.
/// </summary>
public class Corridor : MonoBehaviour
{
    public int startDir;
    private Vector2 currPos;
    private Tile wall;
    private Tile minimapTile;
    private Tile floor;
    private GameObject grid;
    private RoomTemplates templates;
    private Tilemap tiles;
    private Tilemap minimap;
    private LevelInfo levelInfo;
    private int finalDir;
    private Vector2 finalPos;
    private Transform filter;
    private Activator activator;
    private bool spawned;
    private GameObject endRoom;
    private MaterialPropertyBlock block;
    private GameObject unknownMinimap;
    private bool crowded;

    // Start is called before the first frame update
    void Start()
    {
        GameObject roomsObj = GameObject.FindGameObjectWithTag("Rooms");
        templates = roomsObj.GetComponent<RoomTemplates>();

        GameObject levelInfoObj = GameObject.FindGameObjectWithTag("LevelInfo");
        levelInfo = levelInfoObj.GetComponent<LevelInfo>();

        wall = levelInfo.getWallTile();
        floor = RoomTemplates.Instance.floorTile;
        minimapTile = levelInfo.getMinimapTile();

        filter = transform.Find("Filter");
        activator = filter.GetComponent<Activator>();
        Renderer filterRenderer = filter.GetComponent<Renderer>();

        // get block
        block = new MaterialPropertyBlock();
        block.SetInt("_LeftFade", 0);
        block.SetInt("_RightFade", 0);
        block.SetInt("_UpFade", 0);
        block.SetInt("_DownFade", 0);
        block.SetFloat("_MaxFadeDist", 3);

        // check direction (adjust fade settings)
        if (startDir == 0)
        {
            block.SetInt("_RightFade", 1);
        }
        else if (startDir == 1)
        {
            block.SetInt("_UpFade", 1);
        }
        else if (startDir == 2)
        {
            block.SetInt("_LeftFade", 1);
        }
        else
        {
            block.SetInt("_DownFade", 1);
        }

        // apply block
        filterRenderer.SetPropertyBlock(block);

        // Starts in NEVER like rooms do, so the corridor stays hidden until its room changes
        // state.
        changeState("NEVER");

        // get unknown minimap
        unknownMinimap = transform.Find("Unknown").gameObject;

        // set minimap position
        Transform minimapLayer = transform.Find("Minimap");
        // z of 100 keeps the minimap layer apart from the gameplay layer on the depth axis.
        minimapLayer.localPosition = new Vector3(0, 0, 100);
    }

    /// <summary>
    /// IDLE also requires endRoom to be set, meaning spawnRoom must have succeeded; otherwise the
    /// Find on endRoom throws.
    /// </summary>
    public void changeState(string state)
    {
        if (state == "IDLE")
        {
            despawnUnknown();

            // get block
            Transform newFilter = endRoom.transform.Find("Filter");
            Renderer filterRenderer = newFilter.GetComponent<Renderer>();

            // apply block
            filterRenderer.SetPropertyBlock(null);
        }

        activator.changeState(state);
    }

    /// <summary>
    /// With currDir -1 all four neighbours get walls; for a vertical direction (1 or 3) only left
    /// and right, otherwise only up and down, so the corridor's open end stays unwalled.
    /// </summary>
    void setWalls(Vector3Int tilePos, int currDir = -1)
    {
        int[,] directions;
        if (currDir == -1)
        {
            directions = new int[,] {{1, 0}, {-1, 0}, {0, 1}, {0, -1}};
        }
        else if (currDir == 1 || currDir == 3)
        {
            directions = new int[,] {{1, 0}, {-1, 0}};
        }
        else
        {
            directions = new int[,] {{0, 1}, {0, -1}};
        }

        for (int i = 0; i < directions.GetLength(0); i ++)
        {
            bool spawn = true;

            Vector3Int newPos = tilePos;
            newPos.x += directions[i, 0];
            newPos.y += directions[i, 1];

            // The parent's tilemap is the room this corridor leaves from; cells are compared in
            // world space because the two tilemaps have different origins.
            Tilemap parentTiles = transform.parent.GetComponent<Tilemap>();
            Tile parentTile = tiles.GetTile<Tile>(newPos);
            
            // check current direction
            if (parentTile != null && parentTile.name == RoomTemplates.Instance.floorTile.name)
            {
                // destroy walls next to floor
                spawn = false;
            }
            else if (parentTiles.GetTile<Tile>(parentTiles.WorldToCell(tiles.CellToWorld(newPos))) != null)
            {
                // destroy walls next to corridor from main room
                spawn = false;
            }

            if (spawn == true)
            {
                minimap.SetTile(newPos, minimapTile);

                // An existing side wall is upgraded to a corner: a left wall placed over an up
                // wall becomes UL, and so on for each pair.
                if (directions[i, 0] == 1)
                {
                    if (parentTile == null)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileL);
                    }
                    else if (parentTile.name == RoomTemplates.Instance.wallTileU.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileUL);
                    }
                    else if (parentTile.name == RoomTemplates.Instance.wallTileD.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileDL);
                    }
                    else
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileL);
                    }
                }
                else if (directions[i, 0] == -1)
                {
                    if (parentTile == null)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileR);
                    }
                    else if (parentTile.name == RoomTemplates.Instance.wallTileU.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileUR);
                    }
                    else if (parentTile.name == RoomTemplates.Instance.wallTileD.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileDR);
                    }
                    else
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileR);
                    }
                }
                else if (directions[i, 1] == 1)
                {
                    if (parentTile == null)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileD);
                    }
                    else if (parentTile.name == RoomTemplates.Instance.wallTileR.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileDR);
                    }
                    else if (parentTile.name == RoomTemplates.Instance.wallTileL.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileDL);
                    }
                    else
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileD);
                    }
                }
                else
                {
                    if (parentTile == null)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileU);
                    }
                    else if (parentTile.name == RoomTemplates.Instance.wallTileR.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileUR);
                    }
                    else if (parentTile.name == RoomTemplates.Instance.wallTileL.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileUL);
                    }
                    else
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileU);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false and destroys the room if its area overlaps more than one Filter collider; one
    /// overlap is allowed because it is the room just left.
    /// </summary>
    bool spawnRoom()
    {
        int rand;
        GameObject newRoom;

        // check if treasure type
        if (templates.getNextRoomType() == RoomManager.RoomType.Treasure)
        {
            // use treasure instead
            if (finalDir == 2)
            {
                rand = UnityEngine.Random.Range(0, templates.leftTreasure.Length);
                newRoom = Instantiate(templates.leftTreasure[rand], finalPos, templates.leftTreasure[rand].transform.rotation);
            }
            else if (finalDir == 0)
            {
                rand = UnityEngine.Random.Range(0, templates.rightTreasure.Length);
                newRoom = Instantiate(templates.rightTreasure[rand], finalPos, templates.rightTreasure[rand].transform.rotation);
            }
            else if (finalDir == 3)
            {
                rand = UnityEngine.Random.Range(0, templates.upTreasure.Length);
                newRoom = Instantiate(templates.upTreasure[rand], finalPos, templates.upTreasure[rand].transform.rotation);
            }
            else
            {
                rand = UnityEngine.Random.Range(0, templates.downTreasure.Length);
                newRoom = Instantiate(templates.downTreasure[rand], finalPos, templates.downTreasure[rand].transform.rotation);
            }
        }
        else
        {
            if (finalDir == 2)
            {
                rand = UnityEngine.Random.Range(0, templates.left.Length);
                newRoom = Instantiate(templates.left[rand], finalPos, templates.left[rand].transform.rotation);
            }
            else if (finalDir == 0)
            {
                rand = UnityEngine.Random.Range(0, templates.right.Length);
                newRoom = Instantiate(templates.right[rand], finalPos, templates.right[rand].transform.rotation);
            }
            else if (finalDir == 3)
            {
                rand = UnityEngine.Random.Range(0, templates.up.Length);
                newRoom = Instantiate(templates.up[rand], finalPos, templates.up[rand].transform.rotation);
            }
            else
            {
                rand = UnityEngine.Random.Range(0, templates.down.Length);
                newRoom = Instantiate(templates.down[rand], finalPos, templates.down[rand].transform.rotation);
            }
        }
        
        newRoom.transform.SetParent(grid.transform);
        newRoom.transform.position = new Vector3(newRoom.transform.position.x, newRoom.transform.position.y, 0.0f);
        
        // offset corridor opening (so the rooms can be anywhere but always aligned with opening)
        newRoom.transform.position += newRoom.GetComponent<RoomManager>().getCorridorOffset(finalDir);

        // use areacast approach to ensure room doesnt intersect with other alwaysexisted objs
        bool foundLastRoom = false;
        Vector2[] areas = newRoom.GetComponent<RoomManager>().getArea();
        // The overlap test runs in the same frame as Instantiate, so the new room's own colliders
        // may not be counted yet.
        Collider2D[] colliders = Physics2D.OverlapAreaAll(areas[0], areas[1]);
        foreach (Collider2D collider in colliders)
        {
            if (collider.name == "Filter")
            {
                if (foundLastRoom == true)
                {
                    // destroy and nevermind spawning if it intersects with something big
                    Destroy(newRoom);
                    return false;
                }
                else
                {
                    // else, its just the last room
                    foundLastRoom = true;
                }
            }
        }

        // The check against Unity's overloaded null also catches an object already destroyed.
        if (newRoom == null)
        {
            return false;
        }

        // erase filter fade
        MaterialPropertyBlock newBlock = new MaterialPropertyBlock();
        newBlock.SetFloat("_MaxFadeDist", 0);
        // Zero fade distance and a visibility of 10 show the new room without the directional fade
        // used on corridors.
        newBlock.SetFloat("_Visibility", 10);

        endRoom = newRoom;
        endRoom.transform.Find("Filter").GetComponent<Renderer>().SetPropertyBlock(newBlock);
        return true;
    }

    /// <summary>
    /// Returns early without any room when another corridor already reaches this opening, because
    /// checkArea has then destroyed this object, or when a corridor was already spawned.
    /// </summary>
    public void spawnCorridor()
    {
        if (checkArea() == false)
        {
            // destroy immediately if another corridor already leads here
            return;
        }

        if (spawned == true)
        {
            // dont spawn if already spawned
            return;
        }

        // get grid from scene
        grid = GameObject.Find("Grid");

        // get tilemaps
        currPos = transform.position;
        tiles = GetComponent<Tilemap>();
        minimap = transform.Find("Minimap").GetComponent<Tilemap>();

        // place first tile of corridor
        Vector3Int tilePos = tiles.WorldToCell(new Vector3(currPos.x, currPos.y, 0.0f));

        // begin by setting being tile pos
        int prevDir = startDir; // for fixing turn

        int tries;
        bool success;

        // With the room limit reached, or another corridor too close, tries is 0, so the loop is
        // skipped and the opening gets a barrier instead.
        if (levelInfo.getMaxRoomsReached() == true || crowded == true)
        {
            // max rooms reached or no space: dont try to place
            success = false;
            tries = 0;
        }
        else
        {
            // generate corridors (10 tries)
            tries = 10;
            success = true;
        }

        for (int attempt = 0; attempt < tries; attempt ++)
        {
            // success starts true only to pass attempt 0; after that, a true value from spawnRoom
            // ends the loop before a rebuild.
            if (success == true && attempt != 0)
            {
                // if succeeds, break
                break;
            }

            // bounds for filter to fade/shade
            int[] bounds = {-1, 1, -1, 1};

            // reset success each run
            success = true;

            // reset tilePos
            tilePos = tiles.WorldToCell(new Vector3(currPos.x, currPos.y, 0.0f));

            // get length
            int length = UnityEngine.Random.Range(4, 10);

            // place first tile (and walls)
            tiles.SetTile(tilePos, floor);
            setWalls(tilePos);
            
            for (int i = 0; i < length; i ++)
            {
                // build corridors

                int currDir = UnityEngine.Random.Range(0, 6); // 0 = right, 1 = up, 2 = left, 3 = down, other numbers are wildcards
                // Values 4 and 5 reuse startDir, so straight movement is favoured with 3 in 6 odds
                // before the overrides below.
                if (currDir > 3)
                {
                    // wildcard: same direction
                    currDir = startDir;
                }

                // check if currDir would be back on itself
                if (Mathf.Abs(currDir - startDir) == 2)
                {
                    currDir = startDir; // same dir
                }
                else if (Mathf.Abs(currDir - prevDir) == 2)
                {
                    currDir = prevDir; // same dir
                }

                // check if beginning or end of corridor
                if (i <= 1)
                {
                    // beginning
                    currDir = startDir;
                }
                if (i >= length - 3)
                {
                    // end
                    currDir = prevDir;
                }

                // move tilePos
                switch (currDir)
                {
                    // Direction 0 moves toward negative x and 2 toward positive x in this
                    // corridor's cells.
                    case 0:
                        // right
                        tilePos.x -= 1;
                        break;
                    case 1:
                        // up
                        tilePos.y += 1;
                        break;
                    case 2:
                        // left
                        tilePos.x += 1;
                        break;
                    case 3:
                        // down
                        tilePos.y -= 1;
                        break;
                }

                prevDir = currDir;

                if (success == false)
                {
                    break;
                }

                // place tile and minimapTile
                tiles.SetTile(tilePos, floor);
                // Clearing the minimap cell leaves floor unmarked, so walls are the only thing
                // drawn on the minimap.
                minimap.SetTile(tilePos, null);

                if (i == length - 1)
                {
                    // if last iteration, place wall with available spots
                    setWalls(tilePos, prevDir);
                }
                else
                {
                    // else, dont place any walls
                    setWalls(tilePos);
                }

                // The else-if grows only one side per axis for each tile; a tile reaching past
                // both sides of an axis grows just the max side.
                if (tilePos.x + 1 > bounds[1])
                {
                    bounds[1] = tilePos.x + 1;
                } 
                else if (tilePos.x - 1 < bounds[0])
                {
                    bounds[0] = tilePos.x - 1;
                }

                if (tilePos.y + 1 > bounds[3])
                {
                    bounds[3] = tilePos.y + 1;
                } 
                else if (tilePos.y - 1 < bounds[2])
                {
                    bounds[2] = tilePos.y - 1;
                }
            }

            if (success == true)
            {
                // get final position
                finalDir = prevDir;
                // Tile offsets are added to the world position directly, which assumes one world
                // unit per cell.
                finalPos = new Vector2(transform.position.x + tilePos.x, transform.position.y + tilePos.y);
            }


            // spawn room after corridor
            // returns true if success, and false if failed (meaning it just destroys evrything and goes again)
            success = spawnRoom();

            if (success == true)
            {
                // change bounds to be one bigger than needed to account for left out numbers
                bounds[1] ++;
                bounds[3] ++;

                // get final scale (with diagonal)
                Vector2 scale = new Vector2(bounds[1] - bounds[0], bounds[3] - bounds[2]);

                // also account for the direction and turns
                Vector2 dirOffset = new Vector2(0, 0);

                // account for only last room
                if (startDir == 0)
                {
                    scale.x -= 1;
                    dirOffset.x -= 0.5f;
                }
                else if (startDir == 1)
                {
                    scale.y -= 1;
                    dirOffset.y += 0.5f;
                }
                else if (startDir == 2)
                {
                    scale.x -= 1;
                    dirOffset.x += 0.5f;
                }
                else
                {
                    scale.y -= 1;
                    dirOffset.y -= 0.5f;
                }

                if (finalDir == 0)
                {
                    scale.x -= 1;
                    dirOffset.x += 0.5f;
                }
                else if (finalDir == 1)
                {
                    scale.y -= 1;
                    dirOffset.y -= 0.5f;
                }
                else if (finalDir == 2)
                {
                    scale.x -= 1;
                    dirOffset.x -= 0.5f;
                }
                else
                {
                    scale.y -= 1;
                    dirOffset.y += 0.5f;
                }

                // apply scale
                filter.localScale = scale;

                // get middle of bounding box
                filter.position = ((new Vector2(bounds[1], bounds[3]) + new Vector2(bounds[0], bounds[2])) / 2) + currPos + dirOffset;
                break;
            }
            else
            {
                // reset tiles and try again
                tiles.ClearAllTiles();
                minimap.ClearAllTiles();
            }
        }

        // Reached when the room limit is hit, another corridor is too close or all 10 attempts
        // fail: the opening is sealed and the corridor stays inactive.
        if (success == false)
        {
            // destroy if errored or fails
            setBarrier();
            activator.changeState("INACTIVE");
            
            despawnUnknown();
            return;
        }

        spawned = true;
    }

    /// <summary>
    /// Puts a wall one cell back toward the parent room, marks that cell on the parent's minimap
    /// and removes the nearest door within 3 units.
    /// </summary>
    void setBarrier()
    {
        Vector3Int barrierDir = new Vector3Int(0, 0, 0);
        if (startDir == 0)
        {
            barrierDir.x += 1;
        }
        else if (startDir == 1)
        {
            barrierDir.y -= 1;
        }
        else if (startDir == 2)
        {
            barrierDir.x -= 1;
        }
        else
        {
            barrierDir.y += 1;
        }

        tiles.SetTile(barrierDir, wall);
        
        Tilemap parentMinimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        parentMinimap.SetTile(parentMinimap.WorldToCell(tiles.CellToWorld(barrierDir)), minimapTile);

        foreach (Transform child in transform.parent)
        {
            if (child.gameObject.tag == "Door")
            {
                // get door corresponding to this corridor
                if ((child.transform.position - transform.position).magnitude < 3)
                {
                    // delete door
                    Destroy(child.gameObject);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Destroys this corridor and returns false when another corridor already reaches its opening
    /// (has floor on this cell); any other Corridor-tagged collider within a 5-unit radius marks it
    /// crowded, to be walled off.
    /// </summary>
    bool checkArea()
    {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 5);
        foreach (Collider2D collider in colliders)
        {
            // would be null if just the same corridor, because the current corridor doesnt have a collider yet
            if (collider != null && collider.gameObject.tag == "Corridor") 
            {
                Tilemap other = collider.GetComponent<Tilemap>();
                Tile reached = other.GetTile<Tile>(other.WorldToCell(transform.position));
                if (reached != null && reached.name == floor.name)
                {
                    Destroy(gameObject);
                    return false;
                }
                crowded = true;
            }
        }

        return true;
    }

    public void spawnUnknown()
    {
        // spawns unknown if there are null spots after a corridor

        if (unknownMinimap == null)
        {
            return;
        }

        unknownMinimap.SetActive(true);

        if (startDir == 0) // right
        {
            // The offsets place the unknown marker just past the corridor opening in each
            // direction, at z 100 to match the minimap layer.
            unknownMinimap.transform.localPosition = new Vector3(-1.5f, 0.5f, 100f);
        }
        else if (startDir == 1) // up
        {
            unknownMinimap.transform.localPosition = new Vector3(0.5f, 2.5f, 100f);
        }
        else if (startDir == 2) // left
        {
            unknownMinimap.transform.localPosition = new Vector3(2, 0.5f, 100f);
        }
        else // down
        {
            unknownMinimap.transform.localPosition = new Vector3(0.5f, -2.5f, 100f);
        }
    }

    public void despawnUnknown()
    {
        Destroy(unknownMinimap);
    }

    public int getDirection()
    {
        return startDir;
    }
}
