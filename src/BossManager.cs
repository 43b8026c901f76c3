/*
 * Runs a boss fight from room setup to the exit. Start builds the pathfinding grid from the boss
 * room's minimap, fills the boss's health from the slider and calls the overridable
 * openingSequence hook. Damage arrives through setEnemyHealth, which calls setDefeated once health
 * reaches zero. setDefeated pauses the level and starts the endingPan coroutine, after which
 * Update watches the player walk into the corridor and onto the exit to advance the floor.
 * Subclasses override the virtual hooks and share the protected state flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;
using UnityEngine.Experimental.Rendering.Universal;


public class BossManager : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake, so whichever manager woke last is the one other code reaches.
    /// </summary>
    public static BossManager Instance;

    // object references
    public GameObject bossRoom;
    public GameObject door;
    public GameObject unknown;
    public GameObject player;
    public GameObject exitRoom;
    public Vector3 exitPos;
    public GameObject boss;
    public Slider bossHealth;
    public GameObject cameraTarget;
    /// <summary>
    /// Direct children tagged "Light", gathered in Start and turned white in endingPan.
    /// </summary>
    protected List<GameObject> lights;

    // states
    public bool started;
    protected bool defeated;
    protected bool inCorridor;
    /// <summary>
    /// Guards the exit so nextFloor is requested only once, even though the player stays on the
    /// exit tile for many frames.
    /// </summary>
    protected bool goingNext;



    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Tilemap tilemap = bossRoom.transform.Find("Minimap").GetComponent<Tilemap>();
        Pathfinding.Instance.generateArray(tilemap);

        // set health
        boss.GetComponent<Boss>().setHealth((int)bossHealth.maxValue);

        // Runs before player is looked up below, so an override that reads player sees only what
        // was set in the inspector.
        openingSequence();

        bossRoom.transform.Find("Filter").gameObject.SetActive(false);

        // music
        SoundManager.Instance.playMusic(SoundManager.Music.boss);

        player = GameObject.Find("hero1");
        player.GetComponent<Abilities>().canUseRecall = false;

        if (PlayerStats.Instance.UltEnabled)
            player.GetComponent<Abilities>().enableUlt();

        // find all lights
        lights = new List<GameObject>();
        foreach (Transform child in transform)
        {
            if (child.tag == "Light")
                lights.Add(child.gameObject);
        }
    }

    public virtual void openingSequence()
    {

    }

    void Update()
    {
        if (defeated)
        {
            // True when the player is within 1 unit of exitPos shifted by (0.5, 0.5); for exitPos
            // (4, 20) the target point is (4.5, 20.5).
            if ((player.transform.position - exitPos + new Vector3(-0.5f, -0.5f, 0)).magnitude < 1)
            {
                if (!goingNext)
                {
                    LevelInfo.Instance.nextFloor();
                    goingNext = true;
                    SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);
                }
            }
            else if (!inCorridor && player.transform.position.y > 13)
            {
                // Crossing y = 13 after the defeat counts as entering the corridor; this happens
                // once and reveals the exit room.
                inCorridor = true;
                exitRoom.SetActive(true);
                LightManager.LightInstance.CanAlarmBeRolled = true;
            }
        }
    }

    public virtual void setDefeated(bool b)
    {
        defeated = b;

        // Passing false only clears the flag; pause, camera and music are left as they are.
        if (defeated)
        {
            LevelInfo.Instance.setPaused(true);
            player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            SoundManager.Instance.stopMusic();
            cameraTarget.GetComponent<CameraTarget>().enabled = false;
            cameraTarget.transform.position = boss.transform.position;
            StartCoroutine(endingPan());
        }
    }

    protected virtual IEnumerator endingPan()
    {
        door.GetComponent<Door>().changeState("IDLE");
        BulletPool.Instance.despawnAll("EnemyBullet");

        Vector3 orig = cameraTarget.transform.position;
        // Unscaled time keeps the 2-second pan moving regardless of Time.timeScale while the level
        // is paused.
        for (float t = 0; t < 2; t += Time.unscaledDeltaTime)
        {
            cameraTarget.transform.position = Vector3.Lerp(orig, player.transform.position, t / 2);
            yield return null;
        }

        // Heals by the full PlayerStats health value once the pan has finished.
        LevelInfo.Instance.getHealed(PlayerStats.Instance.PlayerHealth);

        yield return new WaitForSecondsRealtime(0.8f);

        LevelInfo.Instance.setPaused(false);

        unknown.SetActive(true);
        bossRoom.transform.Find("Filter").gameObject.SetActive(true);
        cameraTarget.GetComponent<CameraTarget>().enabled = true;

        foreach (GameObject l in lights)
        {
            l.GetComponent<Light2D>().color = new Color(1, 1, 1, 1);
        }

        LightManager.LightInstance.deactivateAlarm();
    }

    public virtual void setEnemyHealth(int health)
    {
        bossHealth.value = health;

        // Any value at or below zero, including overkill, hides the bar and ends the fight.
        if (health <= 0)
        {
            bossHealth.gameObject.SetActive(false);
            setDefeated(true);
        }
    }

    public virtual void setMaxEnemyHealth(int health)
    {
        // The max is set before the value so the new value is not clamped to the old maximum.
        bossHealth.maxValue = health;
        bossHealth.value = health;
    }
}
