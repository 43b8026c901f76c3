using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports IDLE to the room manager once the room has started and no enemies remain.
/// </summary>
public class Enemies : MonoBehaviour
{
    [SerializeField] public RoomManager roomManager;
    private List<GameObject> enemies;

    private int numEnemies;
    private bool cleared; // true when all enemies cleared
    private bool started; // true when player has seen the room once

    private void Awake()
    {
        cleared = false;
        started = false;

        enemies = new List<GameObject>();
        // numEnemies is set once from an empty list and is never changed, so an activated room
        // counts as cleared on the next frame.
        numEnemies = enemies.Count;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (cleared == false && started == true)
        {
            if (numEnemies == 0)
            {
                cleared = true;
                roomManager.changeState("IDLE");
            }
        }
    }

    public void changeState(string newState)
    {
        if (newState == "ACTIVE")
        {
            spawnEnemies();
            started = true;
        }
    }

    private void spawnEnemies()
    {

    }
}
