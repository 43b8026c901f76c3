/*
 * Fades a room or corridor area in and out as the player enters and leaves its trigger collider.
 * The parent's tag decides whether entry and exit are forwarded to a Corridor or a RoomManager on
 * the parent, and both are looked up in Awake before any trigger fires. changeState runs a fade
 * coroutine that moves this sprite's alpha toward a target and keeps the parent's minimap tilemap
 * at the opposite alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Activator : MonoBehaviour
{
    GameObject[] doors;
    RoomManager roomManager;
    Corridor corridor;
    private Tilemap minimap;

    string type;

    private void Awake() {
        // Any parent tag other than "Corridor" is treated as a room, so that parent must carry a
        // RoomManager.
        type = transform.parent.tag;
        if(type == "Corridor")
        {
            corridor = transform.parent.GetComponent<Corridor>();
        } else {
            roomManager = transform.parent.GetComponent<RoomManager>();
        }
        // The parent must have a child named "Minimap" with a Tilemap, or this line throws.
        minimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision) {

        if(collision.gameObject.tag == "Player") {
            if(type == "Corridor")
            {
                corridor.changeState("IDLE");
            } else {
                // Only an INACTIVE room is moved to IDLE, so re-entering a room in another state
                // leaves that state alone.
                if(roomManager.getState() == "INACTIVE")
                    roomManager.changeState("IDLE");
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if(collision.gameObject.tag == "Player") {
            if(type == "Corridor")
            {
                corridor.changeState("INACTIVE");          
            } else {
                roomManager.changeState("INACTIVE");

            }
        } 
        
        // Projectiles leaving the area are deactivated, not destroyed.
        if(collision.gameObject.tag == "Projectile"){
            collision.gameObject.SetActive(false);
        } 
        
    }

    //States of Activators can be:
    //Active: On all the time (spawnpoint)
    //Idle: default state after entering the area
    //Inactive: when the player is not in the area
    public void changeState(string newState)
    {
        // Stopping the running fade first keeps two fades from pulling the alpha in opposite
        // directions; any other string stops the fade without starting a new one.
        StopAllCoroutines();
        if(newState == "ACTIVE" || newState == "IDLE")
        {
            StartCoroutine(fade(0, 2));
        } else if(newState == "NEVER"){
            StartCoroutine(fade(1, 5));
        } else if(newState == "INACTIVE")
        {
            StartCoroutine(fade(0.3f, 0.5f));
        }
    }

    public Vector2[] getArea()
    {
         // Corners are padded by one unit on each side: position (10,5) and scale (4,2) give
         // top-left (7,7) and bottom-right (13,3).
         Vector2 topLeft = new Vector2(transform.position.x - (transform.localScale.x / 2) - 1, transform.position.y + (transform.localScale.y / 2) + 1);
         Vector2 bottomRight = new Vector2(transform.position.x + (transform.localScale.x / 2) + 1, transform.position.y - (transform.localScale.y / 2) - 1);

        return new Vector2[]{topLeft, bottomRight};
    }

    IEnumerator fade(float alpha, float fadeSpeed)
    {
        SpriteRenderer filter = GetComponent<SpriteRenderer>();
        Color newColor = filter.color;
        Color minimapColor = minimap.color;

        // Stops within 0.1 of the target, then snaps: fade(0,2) from alpha 1 drops about 0.033 per
        // frame at 60 fps, leaves the loop near 0.1, then sets 0, with the minimap at 1.
        while(Mathf.Abs(newColor.a - alpha) > 0.1f){
            if(newColor.a >= alpha)
            {
                newColor.a -= fadeSpeed * Time.deltaTime;
                filter.color = newColor;

                minimapColor.a = 1 - newColor.a;
                minimap.color = minimapColor;
            }
            else {
                newColor.a += fadeSpeed * Time.deltaTime;
                filter.color = newColor;

                minimapColor.a = 1 - newColor.a;
                minimap.color = minimapColor;
            }

            yield return null;
        }
        
        newColor.a = alpha;

        minimapColor.a = 1 - alpha;

        filter.color = newColor;

        minimap.color = minimapColor;
    }
}
