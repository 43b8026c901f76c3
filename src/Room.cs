/*
 * Base for a room's interior: it finds the RoomManager on its parent, and its virtual changeState
 * and spawnExit do nothing here, spawnExit returning the origin.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class Room : MonoBehaviour
{
    protected RoomManager roomManager;
    protected Rigidbody2D player;

    private void Awake()
    {
        roomManager = transform.parent.GetComponent<RoomManager>();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public virtual void changeState(string newState)
    {

    }

    public virtual Vector2 spawnExit(Tile exitTile, Tile exitMinimapTile)
    {
        return new Vector2(0, 0);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            // Only the first player entry starts the room; a room already past NEVER ignores the
            // trigger.
            if (roomManager.getState() == "NEVER")
            {
                roomManager.changeState("ACTIVE");
            }
        }
    }
}
