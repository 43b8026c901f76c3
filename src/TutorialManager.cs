/*
 * Runs the tutorial level as a LevelInfo subclass built around a numbered phase state machine.
 * Update polls the current phase's exit condition: dialogue finished, player past an x or y
 * position, enemies destroyed, or objects placed. It then calls changePhase, which applies the new
 * phase's entry actions: permissions, camera movement, door states, enemy spawns, object freezing
 * and dialogue. Dialogue phases go through setToTextScene, which revokes the player's permissions
 * and starts a TutorialText entry, and the following action phase grants permissions again. Player
 * scripts such as TutorialShooting read those permissions through TutInstance's getters. At the
 * end, nextFloor fades out, actuallyNextFloor destroys the managers, and OnDestroy loads the next
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cinemachine;
using UnityEngine.UI;

public class TutorialManager : LevelInfo
{
    /// <summary>
    /// Typed reference to this same manager, set in Awake. Player scripts reach the tutorial
    /// permission getters through it.
    /// </summary>
    public static TutorialManager TutInstance;
    public GameObject cameraPos;
    private CameraTarget cameraTarget;
    public GameObject player;
    public GameObject forceBarUI;
    /// <summary>
    /// The phases index these lists directly: doors 0 to 4, enemies 0 to 6, rooms 0 to 4, barrels 0
    /// to 2 and unknowns 1 to 3. The inspector lists must hold at least that many entries, in that
    /// order.
    /// </summary>
    public List<GameObject> doors;
    public List<GameObject> enemies;
    public List<GameObject> barrels;
    public List<GameObject> rooms;
    public GameObject explosiveBarrel;
    public List<GameObject> unknowns;
    public Vector3 exitPos;

    /// <summary>
    /// Permission flags read through the public getters. Action phases in changePhase set them.
    /// setToTextScene clears the movement, shooting, dragging, teleport, recall, weapon-ability and
    /// upgrade flags together, while canLookWhileImmobile is cleared only when phase 17 begins.
    /// </summary>
    private bool playerMobile;
    private bool canShoot;
    private bool canDrag;
    private bool canTeleport;
    private bool canRecall;
    private bool canWeaponAbility;
    private bool canUseAll;
    private bool canViewUpgrades;
    private bool canLookWhileImmobile;
    /// <summary>
    /// One-shot guards for the spatial triggers (room reveals, door locks and enemy spawns).
    /// changePhase resets both, so each trigger fires at most once per phase.
    /// </summary>
    private bool enteredCorridor;
    /// <summary>
    /// Stays -1 until startTutorial runs, so Update matches no branch before then. Phase 251 is a
    /// detour between 25 and 26.
    /// </summary>
    private int phase = -1;
    private bool firstTime = true;
    /// <summary>
    /// Time.time deadline that ends phase 16.
    /// </summary>
    private float waitTime;
    /// <summary>
    /// Latched during phase 25 once at least one skill is unlocked, and never cleared afterwards.
    /// </summary>
    private bool upgraded;

    void Awake()
    {
        // - singleton
        if (LevelInfo.Instance == null)
        {
            LevelInfo.Instance = this;
            DontDestroyOnLoad(this);
        }
        else if (LevelInfo.Instance != this)
        {
            // Destroy is deferred to the end of the frame, so a duplicate still runs the second
            // singleton block. Its OnDestroy then skips loading a scene because LevelInfo.Instance
            // is not the duplicate.
            Destroy(gameObject);
        }

        // - singleton
        if (TutInstance == null)
        {
            TutInstance = this;
            DontDestroyOnLoad(this);
        }
        else if (TutInstance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("hero1");
        // The floor and the health and force values are set from PlayerStats before the first
        // loadFloor call.
        LevelInfo.Instance.floor = 0;
        playerHealth = PlayerStats.Instance.PlayerHealth;
        forceBar = PlayerStats.Instance.PlayerForce;
        SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);

        cameraTarget = cameraPos.GetComponent<CameraTarget>();
        cameraTarget.setMovement(false);

        // Every door starts "NEVER" except doors[4], which is "ACTIVE" until phase 27 sets it to
        // "IDLE".
        foreach (GameObject door in doors)
        {
            door.GetComponent<Door>().changeState("NEVER");
        }
        doors[4].GetComponent<Door>().changeState("ACTIVE");

        foreach (GameObject enemy in enemies)
        {
            enemy.SetActive(false);
        }

        // Only the first room is active at start. Its Filter child stays hidden until
        // startTutorial re-enables it.
        foreach (GameObject room in rooms)
        {
            room.SetActive(false);
        }
        rooms[0].SetActive(true);
        rooms[0].transform.Find("Filter").gameObject.SetActive(false);

        loadFloor();
        // Invoking by name delays phase 0 by 0.4 s.
        Invoke("startTutorial", 0.4f);
    }

    private void startTutorial()
    {
        changePhase(0);
        rooms[0].transform.Find("Filter").gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        //walk around first room
        if (phase == 0)
        {
            // Dialogue phases all follow this pattern: once TextManager stops texting, the
            // following phase begins.
            if (!TextManager.Instance.texting)
            {
                changePhase(1);
            }
        } else if (phase == 1)
        {
            // Phase 1 tests the furthest x first, so only one trigger runs per frame. Past 5.67,
            // rooms[1] is revealed. Past 10, doors 0 and 1 become active and enemies[0] is
            // enabled. Past 11.5, the dialogue phase 2 begins. For example, at x = 10.5 only the
            // door branch runs that frame.
            if (player.transform.position.x > 11.5f)
            {
                changePhase(2);
            } else if (player.transform.position.x > 10f)
            {
                if (firstTime)
                {
                    doors[0].GetComponent<Door>().changeState("ACTIVE");
                    doors[1].GetComponent<Door>().changeState("ACTIVE");
                    enemies[0].SetActive(true);
                    firstTime = false;
                }
            } else if (player.transform.position.x > 5.67f)
            {
                if (!enteredCorridor)
                {
                    rooms[1].SetActive(true);
                    enteredCorridor = true;
                }
            }
        } else if (phase == 2)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(3);
            }
        } else if (phase == 3)
        {
            // Passing x 25.85 reveals rooms[2] and moves to phase 5; the guard is fresh because
            // changePhase reset it. Dropping below y -2.5 starts warning phase 4, which lifts the
            // player to y -2.25 and then returns to phase 3.
            if (player.transform.position.x > 25.85f)
            {
                if (!enteredCorridor)
                {
                    rooms[2].SetActive(true);
                    enteredCorridor = true;
                }
                changePhase(5);
            } else if (player.transform.position.y < -2.5f)
            {
                changePhase(4);
            }
        } else if (phase == 4)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(3);
            }
        } else if (phase == 5)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(6);
            }
        } else if (phase == 6)
        {
            // The == null test is true once Unity has destroyed the enemy. The phase then advances
            // and 5 essence is awarded.
            if (enemies[0] == null)
            {
                changePhase(7);
                PlayerStats.Instance.PlayerEssence += 5;
            }
        } else if (phase == 7)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(8);
            }
        } else if (phase == 8)
        {
            // Same layout as phase 1. Past x 30.5, doors[2] becomes active and enemies 1 to 3 are
            // enabled once. Past 32, the dialogue begins.
            if (player.transform.position.x > 32f)
            {
                changePhase(9);
            } else if (player.transform.position.x > 30.5f)
            {
                if (firstTime)
                {
                    doors[2].GetComponent<Door>().changeState("ACTIVE");
                    enemies[1].SetActive(true);
                    enemies[2].SetActive(true);
                    enemies[3].SetActive(true);
                    firstTime = false;
                }
            }
        } else if (phase == 9)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(10);
            }
        } else if (phase == 10)
        {
            // Passing x 33.5 starts warning phase 11, which moves the player back to x 33.25 and
            // then returns to phase 10.
            if (player.transform.position.x > 33.5f)
            {
                changePhase(11);
            }

            // Every barrel must lie within 0.75 of x 35 and within 1.5 of y -0.5. For example,
            // (35.5, 0.7) qualifies. If the barrels qualify in the same frame as the player passes
            // 33.5, changePhase(12) runs last and wins.
            bool yes = true;
            foreach (GameObject barrel in barrels)
            {
                if (Mathf.Abs(barrel.transform.position.x - 35f) > 0.75f || Mathf.Abs(barrel.transform.position.y - (-0.5f)) > 1.5f)
                {
                    yes = false;
                }
            }

            if (yes)
            {
                changePhase(12);
            }
        } else if (phase == 11)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(10);
            }
        } else if (phase == 12)
        {
            // Barrels knocked down text
            if (!TextManager.Instance.texting)
            {
                changePhase(13);
            }
        } else if (phase == 13)
        {
            // Shoot barrels while laser faces barrel
            bool yes = true;
            // The phase waits until TutorialEnemy reports finishedMoving for each of enemies 1 to
            // 3.
            for (int i = 1; i < 4; i++)
            {
                if (!enemies[i].GetComponent<TutorialEnemy>().finishedMoving)
                {
                    yes = false;
                }
            }
            if (yes)
            {
                changePhase(14);
            }
        } else if (phase == 14)
        {
            // Barrels drag explosion text
            if (!TextManager.Instance.texting)
            {
                changePhase(15);
            }
        } else if (phase == 15)
        {
            // Drag explosive barrel into laser for chain reaction
            if (Mathf.Abs(explosiveBarrel.transform.position.x - 38) < 0.5f && Mathf.Abs(explosiveBarrel.transform.position.y - (-0.5f)) < 1.5f)
            {
                ExplBarrel barrel = explosiveBarrel.GetComponent<ExplBarrel>();
                barrel.setInvincibility(false);
                barrel.getHit(1);

                for (int i = 1; i < 4; i++)
                {
                    if (enemies[i] != null)
                    {
                        enemies[i].GetComponent<Enemy>().getHit(10, true);
                    }
                }

                SoundManager.Instance.playSound(SoundManager.Sound.glassBreak, (Vector2)barrels[1].transform.position);
                barrels[1].SetActive(false);
                changePhase(16);
                PlayerStats.Instance.PlayerEssence += 25;
                BulletPool.Instance.despawnAll("EnemyBullet");
            }
        } else if (phase == 16)
        {
            // Pause for a second to watch reaction
            if (Time.time > waitTime)
            {
                changePhase(17);
            }
        } else if (phase == 17)
        {
            // Shooting / Dragging text box
            if (!TextManager.Instance.texting)
            {
                changePhase(18);
            }
        } else if (phase == 18)
        {
            // The player is freed in phase 18, and passing x 37 starts the corridor dialogue.
            if (player.transform.position.x > 37)
            {
                changePhase(19);
            }
        } else if (phase == 19)
        {
            // Go into corridor text
            if (!TextManager.Instance.texting)
            {
                changePhase(20);
            }
        } else if (phase == 20)
        {
            // Walk into corridor to spawn in enemies
            if (player.transform.position.x > 75)
            {
                changePhase(21);
            } else if (player.transform.position.x > 74)
            {
                if (firstTime)
                {
                    doors[3].GetComponent<Door>().changeState("ACTIVE");
                    enemies[4].SetActive(true);
                    enemies[5].SetActive(true);
                    enemies[6].SetActive(true);
                    firstTime = false;
                }
            } else if (player.transform.position.x > 68.75f)
            {
                if (!enteredCorridor)
                {
                    rooms[3].SetActive(true);
                    enteredCorridor = true;
                }
            } else if (player.transform.position.x > 64)
            {
                canTeleport = false;
            }
        } else if (phase == 21)
        {
            // just beat the first real enemies text box
            if (!TextManager.Instance.texting)
            {
                changePhase(22);
            }
        } else if (phase == 22)
        {
            // Use weapon ability to kill the enemy waves
            bool yes = true;
            // The phase advances once enemies 4 to 6 are all destroyed, which awards 25 essence.
            // If they are not, passing x 76 starts warning phase 23, which puts the player back at
            // (75.75, 0) and then returns to phase 22.
            for (int i = 4; i < 7; i++)
            {
                if (enemies[i] != null)
                {
                    yes = false;
                }
            }

            if (yes)
            {
                changePhase(24);
                PlayerStats.Instance.PlayerEssence += 25;
            } else if (player.transform.position.x > 76f)
            {
                // Just to make sure the player doesn't cheese it
                changePhase(23);
            }
        } else if (phase == 23)
        {
            // In case the player didn't use enough essence
            if (!TextManager.Instance.texting)
            {
                changePhase(22);
            }
        } else if (phase == 24)
        {
            // Tells the player to reach the end of the room
            if (!TextManager.Instance.texting)
            {
                changePhase(25);
            }
        } else if (phase == 25)
        {
            // Inside the last room. Pick up new ability
            // Make sure player doesn't skip experimenting with upgrades
            if (player.transform.position.x > 80f)
            {
                if (!upgraded)
                {
                    changePhase(251);
                } else
                {
                    changePhase(26);
                }
            } else if (PlayerStats.Instance.NumSkillsUnlocked >= 1)
            {
                upgraded = true;
            }
        } else if (phase == 251)
        {
            // Following text for people who skip the upgrading
            if (!TextManager.Instance.texting)
            {
                changePhase(25);
            }
        } else if (phase == 26)
        {
            // Tells the player to use gadgets
            if (!TextManager.Instance.texting)
            {
                changePhase(27);
            }
        } else if (phase == 27)
        {
            // Checks if the player is at the lower ledge
            if (Mathf.Abs(player.transform.position.x) > 0.5f && Mathf.Abs(player.transform.position.x) < 5f)
            {
                changePhase(28);
            }
        } else if (phase == 28)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(29);
            }
        } else if (phase == 29)
        {
            // Checks if the player is done using abilities
            if (player.transform.position.x < -12)
            {
                changePhase(30);
            } else if (player.transform.position.x < -5.67f)
            {
                if (!enteredCorridor)
                {
                    rooms[4].SetActive(true);
                    enteredCorridor = true;
                }
            }
        } else if (phase == 30)
        {
            // After using gadgets text
            if (!TextManager.Instance.texting)
            {
                // Phase 31 has no Update branch, so the state machine stops there with every
                // permission granted.
                changePhase(31);
            }
        }
    }

    /// <summary>
    /// Update decides when this runs, and each call applies the entry actions of the new phase
    /// once. An unlisted phase number only resets the one-shot guards.
    /// </summary>
    private void changePhase(int newPhase)
    {
        phase = newPhase;
        firstTime = true;
        enteredCorridor = false;
        if (phase == 0)
        {
            setToTextScene(0);
        } else if (phase == 1)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
        } else if (phase == 2)
        {
            setToTextScene(1);
            unknowns[1].SetActive(true);
        } else if (phase == 3)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
        } else if (phase == 4)
        {
            setToTextScene(2);
            player.transform.position = new Vector3(player.transform.position.x, -2.25f, 0);
        } else if (phase == 5)
        {
            setToTextScene(3);
        } else if (phase == 6)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            // The shooting permission arrives 0.2 s later through Invoke.
            // TutorialShooting.allowShooting shows the weapon and its UI right away.
            Invoke("allowShooting", 0.2f);
            player.GetComponent<TutorialShooting>().allowShooting();
        } else if (phase == 7)
        {
            setToTextScene(4);
        } else if (phase == 8)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            // Phase 8 sets the two doors made active in phase 1 back to "IDLE".
            doors[0].GetComponent<Door>().changeState("IDLE");
            doors[1].GetComponent<Door>().changeState("IDLE");
        } else if (phase == 9)
        {
            setToTextScene(5);
        } else if (phase == 10)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            canDrag = true;
            // Shows the force bar and refreshes forceBar from PlayerStats.
            enableAbilities();
            player.GetComponent<TutorialAbilities>().allowDragging();
        }
        else if (phase == 11)
        {
            setToTextScene(6);
            player.transform.position = new Vector3(33.25f, player.transform.position.y, 0f);
        }
        else if (phase == 12)
        {
            // Barrels knocked down text
            setToTextScene(7);
            // Phase 12 snaps the barrels to fixed spots, zeroes their velocity and freezes them in
            // place. Phases 15 and 18 later release their position constraints.
            barrels[0].transform.position = new Vector3(34.5f, 0.25f, 0f);
            barrels[1].transform.position = new Vector3(35.25f, -0.5f, 0f);
            barrels[2].transform.position = new Vector3(34.5f, -1.25f, 0f);

            foreach (GameObject barrel in barrels)
            {
                barrel.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                barrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezePositionX;
            }
        }
        else if (phase == 13)
        {
            // Shoot barrels while laser faces barrel
            cameraTarget.setMovement(true);
            for (int i = 1; i < 4; i++) {
                // Enemies 1 to 3 are switched on, and their position is released while rotation
                // stays frozen. canLookWhileImmobile is granted without making the player mobile.
                enemies[i].GetComponent<TutorialEnemy>().turnedOn = true;
                enemies[i].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            }
            canLookWhileImmobile = true;
        }
        else if (phase == 14)
        {
            // Barrels drag explosion text
            setToTextScene(8);
        }
        else if (phase == 15)
        {
            // Drag explosive barrel into laser for chain reaction
            cameraTarget.setMovement(true);
            canDrag = true;
            // Only the explosive barrel's position is unfrozen, so it is the one object that can
            // be dragged in phase 15.
            explosiveBarrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        }
        else if (phase == 16)
        {
            // Wait for a second to watch chain reaction
            waitTime = Time.time + 1.5f;
        }
        else if (phase == 17)
        {
            // Shooting / Dragging text box
            setToTextScene(9);
            // canLookWhileImmobile has to be cleared here, because setToTextScene leaves it
            // untouched.
            canLookWhileImmobile = false;
        }
        else if (phase == 18)
        {
            // Free the player and barrels again and open the way onward
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            doors[2].GetComponent<Door>().changeState("IDLE");
            foreach (GameObject barrel in barrels)
            {
                barrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            }
            unknowns[2].SetActive(true);
        } else if (phase == 19)
        {
            // Go into corridor text
            setToTextScene(10);
        } else if (phase == 20)
        {
            // Walk into corridor to spawn in enemies
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            // TutorialAbilities.allowTeleporting is called here as phase 20 begins.
            player.GetComponent<TutorialAbilities>().allowTeleporting();
        } else if (phase == 21)
        {
            // just beat the first real enemies text box
            setToTextScene(11);
        } else if (phase == 22)
        {
            // Use weapon ability to kill the enemy waves
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canWeaponAbility = true;
            player.GetComponent<TutorialAbilities>().allowWeaponAbility();
        } else if (phase == 23)
        {
            // In case the player didn't use enough essence
            setToTextScene(12);
            // Moves the player to (75.75, 0).
            player.transform.position = new Vector3(75.75f, 0f);
        } else if (phase == 24)
        {
            // Tells the player to reach the end of the room
            setToTextScene(13);
        } else if (phase == 25)
        {
            // Inside the last room. Pick up new ability
            // Make sure player doesn't skip experimenting with upgrades
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            canWeaponAbility = true;
            canViewUpgrades = true;
        } else if (phase == 251)
        {
            // Following text for people who skip the upgrading
            player.transform.position = new Vector3(79.75f, 0f);
            setToTextScene(14);
        } else if (phase == 26)
        {
            // Tells the player to use gadgets
            doors[3].GetComponent<Door>().changeState("IDLE");
            setToTextScene(15);
        } else if (phase == 27)
        {
            // Checks if the player is at the lower ledge
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            canWeaponAbility = true;
            canRecall = true;
            canViewUpgrades = true;
            player.GetComponent<TutorialAbilities>().allowRecalling();
            // Phase 27 sets doors[4], the one door left "ACTIVE" since Start, to "IDLE".
            doors[4].GetComponent<Door>().changeState("IDLE");
            unknowns[3].SetActive(true);
        } else if (phase == 28)
        {
            // Player reached the lower ledge text
            setToTextScene(16);
        } else if (phase == 29)
        {
            // Checks if the player is done using abilities
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            canWeaponAbility = true;
            canRecall = true;
            canViewUpgrades = true;
        } else if (phase == 30)
        {
            // After using gadgets text
            setToTextScene(17);
        } else if (phase == 31)
        {
            // Allows player to roam around the level
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            canWeaponAbility = true;
            canRecall = true;
            canViewUpgrades = true;
        }
    }

    private void allowShooting()
    {
        canShoot = true;
    }

    /// <summary>
    /// ind indexes TextRepository.TutorialText; for example, phase 2 uses entry 1. The camera is
    /// locked, the permissions listed here are cleared and the player is turned to face -180 before
    /// the sentences start. Update then polls TextManager.texting to leave the phase.
    /// </summary>
    private void setToTextScene(int ind)
    {
        cameraTarget.setMovement(false);
        playerMobile = false;
        canShoot = false;
        canDrag = false;
        canTeleport = false;
        canWeaponAbility = false;
        canRecall = false;
        canViewUpgrades = false;
        player.GetComponent<TutorialController>().changeFaceDir(-180);
        TextManager.Instance.setSentences(TextRepository.TutorialText[ind]);
        TextManager.Instance.startText();
    }

    private void enableAbilities()
    {
        forceBarUI.SetActive(true);
        forceBar = PlayerStats.Instance.PlayerForce;
    }

    /// <summary>
    /// Read-only views of the permission flags for player scripts, reached through TutInstance.
    /// </summary>
    public bool isPlayerMobile()
    {
        return playerMobile;
    }

    public bool canPlayerShoot()
    {
        return canShoot;
    }

    public bool canPlayerDrag()
    {
        return canDrag;
    }

    public bool canPlayerTeleport()
    {
        return canTeleport;
    }

    public bool canPlayerRecall()
    {
        return canRecall;
    }

    public bool canPlayerUseAll()
    {
        return canUseAll;
    }

    public bool canPlayerWeaponAbility()
    {
        return canWeaponAbility;
    }

    public bool canPlayerLookWhileImmobile()
    {
        return canLookWhileImmobile;
    }

    public bool canPlayerViewUpgrades()
    {
        return canViewUpgrades;
    }

    /// <summary>
    /// Pauses, then fades the screen to opaque over 0.5 s with type "NEXT", so FadeScreen calls
    /// actuallyNextFloor after the fade. PlayerStats is cleared straight away.
    /// </summary>
    public override void nextFloor()
    {
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1, 0.5f, "NEXT");
        PlayerStats.Instance.clearStats();
    }

    public override void actuallyNextFloor()
    {
        // TutInstance and LevelInfo.Instance refer to this same component. Destroying it makes
        // OnDestroy run while LevelInfo.Instance is still this, which loads the next scene.
        Destroy(TutInstance);
        Destroy(LevelInfo.Instance);
        Destroy(TextManager.Instance.gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs on any destruction of this object; only the manager in use loads the next scene, not a
    /// duplicate removed in Awake.
    /// </summary>
    public void OnDestroy()
    {
        if (LevelInfo.Instance == this)
        {
            // Loads the scene that follows the active one in the build order.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }
}
