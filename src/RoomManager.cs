using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Holds a room's visibility and battle state. States are NEVER, ACTIVE, IDLE and INACTIVE as
/// strings; only the transitions coded in changeState have any effect, and the rest are ignored.
/// </summary>
public class RoomManager : MonoBehaviour
{
    private Transform filter;
    [SerializeField] private Tile exitTile;
    private Tile exitMinimapTile;

    private List<GameObject> doors;
    private List<GameObject> lights;

    private string state;

    private Activator activator;
    private Room room;
    private Transform player;
    private Vector2 playerPos;
    private Vector2 exitPos;
    private bool hasExit;
    private bool exiting;

    private RoomTemplates template;

    private GameObject shadows;

    [SerializeField] public RoomType roomType;

    public enum RoomType
    {
        Battle,
        Entry,
        Heal,
        Treasure
    }

    void Awake()
    {
        // get exiting as false
        exiting = false;

        // set initial state
        state = "NEVER";

        // get components
        filter = transform.Find("Filter");
        activator = filter.GetComponent<Activator>();

        // gets type of room
        Transform roomTransform;
        // The child name must match roomType; a wrong name gives null and throws on GetComponent.
        if (roomType == RoomType.Battle)
        {
            roomTransform = transform.Find("BattleGround");
        }
        else if (roomType == RoomType.Treasure)
        {
            roomTransform = transform.Find("Treasure Room");
        }
        else if (roomType == RoomType.Entry)
        {
            roomTransform = transform.Find("Entry Room");
        }
        else
        {
            roomTransform = transform.Find("Room");
        }
        room = roomTransform.GetComponent<Room>();

        // gets all the doors in room
        doors = new List<GameObject>();
        lights = new List<GameObject>();
        // Only direct children are searched for doors and lights.
        foreach (Transform child in transform)
        {
            if (child.tag == "Door")
            {
                // door
                doors.Add(child.gameObject);
            }
            else if (child.tag == "Light")
            {
                // light
                lights.Add(child.gameObject);
            }
        }

        // disable all lights initially
        foreach (GameObject light in lights)
        {
            light.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Runs changeState with NEVER while state is already NEVER, which applies NEVER to the
        // activator and every door.
        changeState(state);

        // set player
        player = GameObject.FindGameObjectWithTag("Player").transform;

        // add self to the spawner list in roomtemplates and get exitTile from it
        GameObject spawnerObj = GameObject.FindGameObjectWithTag("Rooms");
        template = spawnerObj.GetComponent<RoomTemplates>();
        template.addRoom(this.gameObject);

        // set minimap position
        Transform minimapLayer = transform.Find("Minimap");
        minimapLayer.localPosition = new Vector3(0, 0, 100);

        // set exittile to false
        hasExit = false;

        // send all corridor info to spawner
        addCorridors();
    }

    // Update is called once per frame
    void Update()
    {
        // player locator
        playerPos = player.position;

        // exit check
        if (hasExit == true)
        {
            // The check has no effect yet because its inner branch is empty.
            if ((playerPos - exitPos + new Vector2(-0.5f, -0.5f)).magnitude < 1)
            {
                if (exiting == true)
                {
                }
            }
        }
    }

    // state change
    public void changeState(string newState)
    {
        if (newState == "ACTIVE" || newState == "IDLE")
        {
            // currRoom is set before the transition check, even when the transition is later
            // ignored.
            LevelInfo.Instance.currRoom = this;
        }

        // When the state is unchanged, the activator is reapplied but the doors only change in
        // NEVER; state itself is left as it is.
        if (state == newState)
        {
            // just go through with no checks since its already the same state
            // if state change is wanted and doors get changed, call the door function in parent instead of in room
            activator.changeState(newState);

            if (state == "NEVER")
            {
                // only change doors if room is first seen
                foreach (GameObject door in doors)
                {
                    if (door != null)
                    {
                        door.GetComponent<Door>().changeState(newState);
                    }
                }
            }
        }
        else if (state == "ACTIVE")
        {
            if (newState == "IDLE")
            {
                // player leaves room uncleared
                if (roomType == RoomType.Battle)
                {
                    player.GetComponent<PlayerController>().setIsFighting(false);
                    foreach (GameObject door in doors)
                    {
                        if (door != null)
                        {
                            door.GetComponent<Door>().changeState(newState);                            
                        }
                    }

                    // check if alarm was active; if it was, deactivate
                    if (LightManager.LightInstance.AlarmStateActive == true)
                    {
                        LightManager.LightInstance.deactivateAlarm();
                        foreach (GameObject light in lights)
                        {
                            light.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>().color = 
                                LightManager.LightInstance.DefaultColor;
                        }
                    }
                }

                activator.changeState(newState);

                // spawn unknown paths
                foreach (Transform child in transform)
                {
                    if (child.tag == "Corridor")
                    {
                        child.GetComponent<Corridor>().spawnUnknown();
                    }
                }

                // update state
                state = newState;
            }
        }
        else if (state == "IDLE")
        {
            activator.changeState(newState);
            state = newState;

            // Going INACTIVE turns off the lights and tells the room; other targets from IDLE only
            // update the activator.
            if (newState == "INACTIVE")
            {
                // disable lights
                foreach (GameObject obj in lights)
                {
                    obj.SetActive(false);
                }

                room.changeState(newState);
            }
        }
        else if (state == "NEVER")
        {
            if (newState == "ACTIVE")
            {
                // player first sees the room
                activator.changeState(newState);
                state = newState;
                room.changeState(newState);
                
                // Entering a battle room locks the doors, rolls for the alarm and rebuilds the
                // pathfinding grid from this room's minimap tilemap.
                if (roomType == RoomType.Battle)
                {
                    player.GetComponent<PlayerController>().setIsFighting(true);
                    foreach (GameObject door in doors)
                    {
                        if (door != null)
                        {
                            door.GetComponent<Door>().changeState(newState);
                        }
                    }

                    // turn on lights
                    LightManager.LightInstance.rollForAlarm();

                    foreach (GameObject light in lights)
                    {
                        light.SetActive(true);
                        if (LightManager.LightInstance.AlarmStateActive == true)
                        {
                            light.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>().color =
                                LightManager.LightInstance.AlarmColor;
                        }
                    }

                    // generate pathfinding table
                    Transform minimap = transform.Find("Minimap");
                    Pathfinding.Instance.generateArray(minimap.GetComponent<Tilemap>());
                }

                // update location on minimap
                GameObject minimapCam = GameObject.Find("MinimapCamera");
                minimapCam.GetComponent<Minimap>().changeLocation();
            }
        }
        else if (state == "INACTIVE")
        {
            // INACTIVE can only go back to IDLE, and the lights are set from the current alarm
            // state.
            if (newState == "IDLE")
            {
                activator.changeState(newState);
                state = newState;


                // turn on lights
                foreach (GameObject obj in lights)
                {
                    obj.SetActive(true);
                    if (LightManager.LightInstance.AlarmStateActive == true)
                    {
                        obj.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>().color =
                                LightManager.LightInstance.AlarmColor;
                    }
                    else
                    {
                        obj.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>().color =
                                LightManager.LightInstance.DefaultColor;
                    }
                }

                room.changeState(newState);

                // update location on minimap
                GameObject minimapCam = GameObject.Find("MinimapCamera");
                minimapCam.GetComponent<Minimap>().changeLocation();
            }
        }
    }

    void addCorridors()
    {
        // finds corridors and adds it to the roomtemplates spawner
        foreach (Transform child in transform)
        {
            if (child.tag == "Corridor")
            {
                template.addCorridor(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns the local offset of the corridor opposite the given direction, so its opening lines
    /// up with the incoming corridor. With no match it returns zero.
    /// </summary>
    public Vector3 getCorridorOffset(int direction)
    {
        // finds the corridor corresponding to opening given and returns its distance from the origin corridor on y-axis
        foreach (Transform child in transform)
        {
            if (child.tag == "Corridor")
            {
                if (Mathf.Abs(child.GetComponent<Corridor>().getDirection() - direction) == 2)
                {
                    // return negative distance (to backtrack to center)
                    return -child.localPosition;
                }
            }
        }

        // else, return (0,0)
        return new Vector3(0, 0, 0);
    }

    public Vector2[] getArea()
    {
        return activator.getArea();
    }

    /// <summary>
    /// Only battle rooms get an exit, at most one each; returns false when none is placed.
    /// </summary>
    public bool spawnExit()
    {
        // goes to room and triggers end of level at a random outermost spot
        // for now, only allowed in battle rooms

        // check if not battle room or if room already spawned
        if (hasExit == true || roomType != RoomType.Battle)
        {
            return false;
        }

        exitMinimapTile = LevelInfo.Instance.getExitMinimapTile();

        exitPos = room.spawnExit(exitTile, exitMinimapTile); 
        
        Debug.Log(exitPos);
        hasExit = true;
        return true;
    }

    /// <summary>
    /// Sets the state field directly and skips changeState, so the activator, doors and minimap are
    /// left untouched.
    /// </summary>
    public void setEntry()
    {
        // used to setup any last minute cosmetic settings on the first room

        // set current room to idle
        state = "IDLE";

        // turn on lights
        foreach (GameObject obj in lights)
        {
            obj.SetActive(true);
            if (LightManager.LightInstance.AlarmStateActive == true)
            {
                Debug.Log("alarm active");
                obj.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>().color =
                        LightManager.LightInstance.AlarmColor;
            }
        }
    }

    public bool getIsEntry()
    {
        return roomType == RoomType.Entry;
    }

    public string getState()
    {
        return state;
    }
}
