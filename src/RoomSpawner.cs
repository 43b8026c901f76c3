/*
 * Spawns a corridor at its own position shortly after appearing, then removes itself. Start
 * schedules spawnCorridor 0.1 seconds later and destroys the object after one second, or sooner if
 * it touches a Spawn Point. The new corridor is placed under the scene's Grid.
 */
using UnityEngine;

public class RoomSpawner : MonoBehaviour
{
    public int direction;

    private int rand;
    private float delay;

    private RoomTemplates templates;
    [SerializeField] public GameObject corridorPrefab;
    private GameObject grid;

    // Start is called before the first frame update
    void Start()
    {
        delay = 1.0f;
        // The one-second destroy comes after the 0.1-second Invoke, so the corridor is normally
        // spawned first; destroying the object earlier also drops the pending Invoke.
        Destroy(gameObject, delay);
        templates = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();

        grid = GameObject.Find("Grid");

        Invoke("spawnCorridor", 0.1f);
    }

    void spawnCorridor()
    {
        // spawns a corridor

        GameObject corridor = Instantiate(corridorPrefab, transform.position, Quaternion.identity);

        // Parenting first keeps the world position; z is then forced to 0 so the corridor sits on
        // the tilemaps' plane.
        corridor.transform.SetParent(grid.transform);
        corridor.transform.position = new Vector3(corridor.transform.position.x, corridor.transform.position.y, 0.0f);
    }

    void Spawn()
    {
        // select random room
        GameObject newRoom;
        // Directions here map as 2 = left, 1 = right, 4 = up and any other value = down; the int
        // Random.Range excludes its upper bound, so rand stays below the array length.
        if (direction == 2)
        {
            // left
            rand = UnityEngine.Random.Range(0, templates.left.Length);
            newRoom = Instantiate(templates.left[rand], transform.position, templates.left[rand].transform.rotation);
        }
        else if (direction == 1)
        {
            // right
            rand = UnityEngine.Random.Range(0, templates.right.Length);
            newRoom = Instantiate(templates.right[rand], transform.position, templates.right[rand].transform.rotation);
        }
        else if (direction == 4)
        {
            // up
            rand = UnityEngine.Random.Range(0, templates.up.Length);
            newRoom = Instantiate(templates.up[rand], transform.position, templates.up[rand].transform.rotation);
        }
        else
        {
            // down
            rand = UnityEngine.Random.Range(0, templates.down.Length);
            newRoom = Instantiate(templates.down[rand], transform.position, templates.down[rand].transform.rotation);
        }

        newRoom.transform.SetParent(grid.transform);
        newRoom.transform.position = new Vector3(newRoom.transform.position.x, newRoom.transform.position.y, 0.0f);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Spawn Point")
        {
            // Within the first 0.1 seconds this also stops the corridor from spawning.
            Destroy(gameObject);
        }
    }
}
