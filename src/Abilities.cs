using System.Collections;
using System.Collections.Generic;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using UnityEngine;

/* This class will allow the player to use abilities */
public class Abilities : MonoBehaviour
{
    /* The camera that is used for the game */
    public Camera cam;

    /* The abilities need a record of the mouse's position */
    protected Vector2 mousePos;
    /* Information about the current level */
    protected LevelInfo levelInfo;
    /* The controller that controls the player */
    private PlayerController playerController;

    /* The visual effects spawned by the blink and echo abilities */
    [SerializeField] protected GameObject blinkEffectPrefab;
    [SerializeField] protected GameObject echoEffectPrefab;
    [SerializeField] protected GameObject reEchoEffectPrefab;
    [SerializeField] protected GameObject reverseBlinkEffectPrefab;

    /* The ground slam effect prefab */
    [SerializeField] protected GameObject shockwavePrefab;

    /* Fields used for the force ability, which allows the player to
     * push and pull objects and enemies */
    [SerializeField] public float forceStrength;
    protected List<Rigidbody2D> dragging;

    /* Ability icon related objects */
    protected GameObject abilityIcons;
    protected Animator recallAbility;
    protected Animator blinkAbility;
    protected Animator holdAbility;
    protected Animator weaponAbility;
    protected Animator ultAbility;

    /* The maximum distance the player can teleport */
    protected int maxBlinkDist = 4;

    /* Timers */
    protected float abilityAnimationTimer = 0.5f;
    protected float nextAbilityAnimation;
    protected float nextWeaponAbilityUse;
    protected bool canUseWeaponAbility = true;
    protected float weaponAbilityCD;
    protected GameObject weaponCooldown;
    protected GameObject weaponCooldownFill;
    protected float nextBlinkUse;
    protected bool canUseBlink = true;
    protected float blinkCD = 5.0f;
    protected GameObject blinkCooldown;
    protected GameObject blinkCooldownFill;

    /* Used to check if recall and hold can be used. Overriden in class
     * if needed. */
    public bool canUseRecall = true;
    public bool canUseHold = true;

    /* The period of time between ticks of damage when holding an enemy. */
    private float tickDamagePeriod = 0.4f;
    private float timeUntilNextTick;
    private bool doTickDamage = false;

    protected virtual void Start()
    {
        // Get references to important objects or components
        cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        playerController = GetComponent<PlayerController>();

        // Initialize lists
        dragging = new List<Rigidbody2D>();

        // Load the LevelInfo object
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();

        // Load UI related objects
        abilityIcons = GameObject.Find("Ability Icons");
        recallAbility = abilityIcons.transform.Find("Recall Ability").GetComponent<Animator>();
        blinkAbility = abilityIcons.transform.Find("Blink Ability").GetComponent<Animator>();
        holdAbility = abilityIcons.transform.Find("Hold Ability").GetComponent<Animator>();
        weaponAbility = abilityIcons.transform.Find("Weapon Ability").GetComponent<Animator>();
        ultAbility = abilityIcons.transform.Find("Ult Ability").GetComponent<Animator>();
        weaponCooldown = weaponAbility.transform.Find("Cooldown").gameObject;
        weaponCooldownFill = weaponAbility.transform.Find("CooldownFill").gameObject;
        blinkCooldown = blinkAbility.transform.Find("Cooldown").gameObject;
        blinkCooldownFill = blinkAbility.transform.Find("CooldownFill").gameObject;

        // Enable ult ability if user has upgrade
        if (PlayerStats.Instance.UltEnabled)
        {
            enableUlt();
        }

        // Enable interface notification for Second Chance if user has upgrade
        if (PlayerStats.Instance.SecondChanceEnabled)
        {
            LevelInfo.Instance.activateHalo();
        }
    }

    protected virtual void Update()
    {
        // Do not accept input if game is paused
        if (levelInfo.getPaused()) return;

        // Store position of mouse
        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);

        // Update the various cooldown gameobjects if they are on cooldown
        if (Time.time < nextWeaponAbilityUse)
        {
            // The number shown rounds to the nearest second, so the last half second reads 0.
            weaponCooldown.GetComponent<Text>().text = (Mathf.RoundToInt((nextWeaponAbilityUse - Time.time))).ToString();
            // weaponAbilityCD is set at use time to the already reduced cooldown, so the fill runs
            // from 1 down to 0.
            weaponCooldownFill.GetComponent<Image>().fillAmount = (nextWeaponAbilityUse - Time.time) / weaponAbilityCD;
        }
        else if(!canUseWeaponAbility)
        {
            activateWeaponAbility();
        }
        if (Time.time < nextBlinkUse)
        {
            blinkCooldown.GetComponent<Text>().text = (Mathf.RoundToInt((nextBlinkUse - Time.time))).ToString();
            blinkCooldownFill.GetComponent<Image>().fillAmount = (nextBlinkUse - Time.time) / (PlayerStats.Instance.CooldownReduction * blinkCD);
        }
        else if(!canUseBlink)
        {
            activateBlink();
        }

        // If the player is in mobile mode
        if (playerController.isMobile())
        {
            /* This is used by the force ability to push objects and enemies
             * that the player is currently holding */
            if (Input.GetButtonUp("Fire2"))
            {
                // If the player has force push enabled, they are able to do the force push ability
                if (PlayerStats.Instance.ForcePushEnabled)
                {
                    // Calculate and set the velocity of all dragged objects and enemies appropriately
                    for (int i = 0; i < dragging.Count; ++i)
                    {
                        if (dragging[i] != null && dragging[i].tag == "Object")
                        {
                            Vector2 forceDirection = (Vector2)dragging[i].transform.position - playerController.getPlayerPos();
                            forceDirection.Normalize();
                            dragging[i].GetComponent<Object>().forcePush(forceDirection * forceStrength / 10);
                        }

                    }
                }
                // Clearing on release also drops enemies and nulls, so every new grab starts from
                // an empty list.
                dragging.Clear();
            }

            // If the user has the Crown, the player will deal damage to enemies by holding them (at a cost)
            if (Time.time > timeUntilNextTick && PlayerStats.Instance.hasItem(ItemManager.RelicType.Crown))
            {
                // The tick flag is raised at most once per 0.4 seconds and cleared after the hold
                // loop, so Crown damage lands once per period, not every frame.
                timeUntilNextTick = Time.time + tickDamagePeriod;
                doTickDamage = true;
                Debug.Log(Time.time + " " + tickDamagePeriod);
            }

            /* The "hold" ability, which allows the player to move nearby enemies 
             * and objects */
            if (Input.GetButton("Fire2"))
            {
                // Move all of the objects and enemies
                for (int i = 0; i < dragging.Count; ++i)
                {
                    // Calculate direction between mouse and object that is currently being dragged
                    Vector2 direction = new Vector2(0, 0);
                    try
                    {
                        // Reading position from a destroyed body throws MissingReferenceException;
                        // that entry is skipped for this frame and stays in the list until the
                        // button is released.
                        direction = mousePos - dragging[i].position;
                    }
                    catch (MissingReferenceException) { continue; }

                    // Enemies are immobilized for a small amount of time . . .
                    if (dragging[i].tag == "Enemy")
                    {
                        // The player deals small damage and drains Pyram (The force meter) when using the force ability on an enemy
                        // if the player has the Crown
                        dragging[i].GetComponent<Enemy>().immobilize(forceStrength / 1000);
                        if (doTickDamage)
                        {
                            // The Crown drain is half the force cost per tick; when it fails, only
                            // that enemy is released and the others keep being held.
                            if (!LevelInfo.Instance.useForce(PlayerStats.Instance.ForceCost * 0.5f))
                            {
                                // Stop the player from using the force ability if the player damaged enemies with it
                                // but does not have enough PΥRΔM to keep holding them
                                dragging.RemoveAt(i--);
                                continue;
                            }
                            dragging[i].GetComponent<Enemy>().getHit(1, true);
                        }
                    }
                    // ...while objects are immobilized forever
                    else if (dragging[i].tag == "Object")
                        dragging[i].GetComponent<Object>().immobilize(forceStrength / 1000);

                    // Calculate a force magnitude
                    float magnitude = direction.magnitude;
                    direction.Normalize();

                    // Use the magnitude to calculate the speed at which the object should travel at
                    float speedX = direction.x == 0 ? 0 : Mathf.Clamp(0.3f * direction.x * Mathf.Pow(1, 1 / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / dragging[i].mass * Mathf.Clamp(magnitude * magnitude, 0, 3), -40, 40);
                    float speedY = direction.y == 0 ? 0 : Mathf.Clamp(0.3f * direction.y * Mathf.Pow(1, 1 / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / dragging[i].mass * Mathf.Clamp(magnitude * magnitude, 0, 3), -40, 40);
                    dragging[i].velocity = new Vector2(speedX, speedY);
                }

                // Animate and play sound is something is actually being grabbed
                if (dragging.Count > 0)
                {
                    if (Time.time > nextAbilityAnimation)
                    {
                        nextAbilityAnimation = Time.time + abilityAnimationTimer;
                        holdAbility.Play("abilityUse");
                    }
                    SoundManager.Instance.playSound(SoundManager.Sound.hold, mousePos);
                }
            }
            // Cleared even when the button is not held, so a tick that falls while nothing is
            // dragged is dropped, not saved up.
            doTickDamage = false;

            // God mode activated
            if (Input.GetKeyDown(KeyCode.I) && PlayerStats.Instance.GodEnabled)
            {
                levelInfo.setGodMode();
            }

            // The recall ability is activated
            if (Input.GetKeyDown(KeyCode.Alpha1) && canUseRecall)
            {
                echo();
            }
            // The weapon ability is activated
            else if (Input.GetKeyDown(KeyCode.Q) && canUseWeaponAbility)
            {
                useWeaponAbility();
            }
            // The hold ability is activated
            else if (Input.GetButtonDown("Fire2") && canUseHold)
            {
                hold(mousePos);
            }
            // The blink ability is activated
            else if (Input.GetKeyDown(KeyCode.F) && canUseBlink)
            {
                blink();
            }
            // The ult ability is activated
            else if (Input.GetKeyDown(KeyCode.X) && PlayerStats.Instance.UltEnabled)
            {
                ult();
            }
        }
    }

    /* The ult ability allows the player to do a large burst of damage */
    protected void ult()
    {
        // If there is not enough force, the ult does nothing: no animation, no invincibility.
        if (!levelInfo.useForce(PlayerStats.Instance.UltCost)) return;
        ultAbility.Play("abilityUse");
        // 2.2 seconds covers the 32 volleys at 0.05 seconds apart (about 1.6 s), plus some margin.
        LevelInfo.Instance.updateInvincTime(Time.time + 2.2f);
        StartCoroutine(deathBlossom());
    }

    /* The deathBlossom ability fires off a bunch of bullets towards all of the enemies
     * in the battleground */
    protected IEnumerator deathBlossom(int bullets = 32)
    {
        // Fire a bunch of shots. The shots target ALL enemies, not just a single one
        for (int i = 0; i < bullets; ++i)
        {
            // The room is checked again each volley, so leaving a battle room stops targeting; the
            // loop still waits for its whole length.
            if (LevelInfo.Instance.currRoom && LevelInfo.Instance.currRoom.roomType == RoomManager.RoomType.Battle)
            {
                foreach (GameObject enemy in LevelInfo.Instance.currRoom.transform.Find("BattleGround").GetComponent<BattleGround>().getEnemies())
                {
                    playerController.shootAt(enemy.transform.position);
                }
            }
            yield return new WaitForSeconds(.05f);
        }
    }


    /******************** Abilities Logic ********************/

    // Enables the Ult ability
    public void enableUlt()
    {
        ultAbility.gameObject.SetActive(true);
    }

    /* Activates the blink ability */
    protected void activateBlink()
    {
        canUseBlink = true;
        blinkCooldown.SetActive(false);
        blinkCooldownFill.SetActive(false);
        blinkAbility.Play("abilityUse");
    }

    /* Activates the weapon ability */
    protected void activateWeaponAbility()
    {
        // Update animations
        canUseWeaponAbility = true;
        weaponCooldown.SetActive(false);
        weaponCooldownFill.SetActive(false);
        weaponAbility.Play("abilityUse");
    }

    // Virtual function - can be overriden in child classes
    protected virtual void useWeaponAbility()
    {
        Weapon activeWeapon = transform.Find("FireObject").GetChild(0).GetComponent<Weapon>();
        // The weapon is looked up before this check, so a missing FireObject child throws even
        // when the ability is on cooldown.
        if (!canUseWeaponAbility) return;

        // Do not accept input if player does not have enough force
        if (!levelInfo.useForce(PlayerStats.Instance.ForceCost * 2)) return;

        // The Stopwatch gives us a slow motion ability
        if (PlayerStats.Instance.hasItem(ItemManager.RelicType.Stopwatch))
        {
            LevelInfo.Instance.activateSense(4, 6);
            nextWeaponAbilityUse = Time.time + PlayerStats.Instance.CooldownReduction * ItemManager.Instance.getRelic(ItemManager.RelicType.Stopwatch).cooldown;
            weaponAbilityCD = nextWeaponAbilityUse - Time.time;
        }
        // The Spyglass causes the player to shoot a bunch of bullets in all directions
        else if (PlayerStats.Instance.hasItem(ItemManager.RelicType.Spyglass))
        {
            StartCoroutine(deathBlossom(7));
            nextWeaponAbilityUse = Time.time + PlayerStats.Instance.CooldownReduction * ItemManager.Instance.getRelic(ItemManager.RelicType.Spyglass).cooldown;
            weaponAbilityCD = nextWeaponAbilityUse - Time.time;
        }
        // The Dynamite causes the player's next few shots to explode upon contact
        // with an enemy
        else if (PlayerStats.Instance.hasItem(ItemManager.RelicType.Dynamite))
        {
            playerController.activateBombBullets();
            nextWeaponAbilityUse = Time.time + PlayerStats.Instance.CooldownReduction * ItemManager.Instance.getRelic(ItemManager.RelicType.Dynamite).cooldown;
            weaponAbilityCD = nextWeaponAbilityUse - Time.time;
        }
        // This ability is the weapon's special ability
        else
        {
            weaponAbility.Play("abilityUse");
            activeWeapon.uniqueAbility();
            activeWeapon.nextUniqueAbilityUse = Time.time + PlayerStats.Instance.CooldownReduction * activeWeapon.uniqueAbilityCD;
            nextWeaponAbilityUse = activeWeapon.nextUniqueAbilityUse;
            weaponAbilityCD = nextWeaponAbilityUse - Time.time;
        }
        

        // Cooldown
        weaponCooldown.SetActive(true);
        weaponCooldownFill.SetActive(true);
        canUseWeaponAbility = false;

        // We did use the weapon ability, so refresh the RoomsSinceAbilityUse
        // so that we don't see the interface tutorial prompt to use it
        PlayerStats.Instance.RoomsSinceAbilityUse = 0;
    }

    /* Update the unique weapon ability icon */
    public virtual void updateWeaponAbility(Sprite sp)
    {
        weaponAbility.transform.Find("Icon").GetComponent<Image>().sprite = sp;
        // A zero time lets the cooldown display end on the next Update, but canUseWeaponAbility is
        // not changed here.
        nextWeaponAbilityUse = 0;
    }

    /* Creates a visual shockwave and pushes back enemies and objects away from the player */
    private void push()
    {
        // Spawn effect
        Destroy(Instantiate(shockwavePrefab, transform.position, Quaternion.identity), 0.38f);

        // Get all surrounding colliders
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, forceStrength / 125);
        // The radius is forceStrength / 125; with forceStrength 100 that is 0.8 units.
        if (cols.Length == 0) return;

        // Iterate through every enemy or object and push them away from the player
        foreach (Collider2D col in cols)
        {
            if (col.gameObject.tag == "Object" || col.gameObject.tag == "Enemy")
            {
                Vector2 objPosition = col.transform.position;
                SoundManager.Instance.playSound(SoundManager.Sound.hold, objPosition);
                Vector2 forceDirection = objPosition - playerController.getPlayerPos();
                forceDirection.Normalize();
                // Push speed is forceStrength / 50, so 2 at a strength of 100.
                col.GetComponent<Rigidbody2D>().velocity = forceDirection * forceStrength / 50;

                if (col.tag == "Enemy")
                {
                    col.GetComponent<Enemy>().immobilize(forceStrength / 1000);
                    col.GetComponent<Enemy>().getHit(1, true);
                }
                else
                {
                    col.GetComponent<Object>().immobilize(forceStrength / 1000);
                    col.GetComponent<Object>().getHit(1, forceDirection * forceStrength / 50);
                }
            }
        }
    }

    /* Applies healing effect to the player */
    private void heal()
    {
        // Full health stops the heal before any force is spent.
        if (levelInfo.getPlayerHealth() == PlayerStats.Instance.PlayerHealth) return;

        // Do not accept input if player does not have enough force
        if (!levelInfo.useForce(PlayerStats.Instance.ForceCost * 5)) return;

        SoundManager.Instance.playSound(SoundManager.Sound.heal, playerController.getPlayerPos());
        playerController.getHealed(1);
    }

    /* Implements the hold / drag ability, which allows the player to grab nearby enemies and objects */
    protected virtual void hold(Vector2 mousePos)
    {
        // The grab radius is forceStrength / 1000, only 0.1 at a strength of 100, so the cursor
        // must be on the target.
        foreach (Collider2D col in Physics2D.OverlapCircleAll(mousePos, forceStrength / 1000))
        {
            if (col.gameObject.tag == "Object")
            {
                dragging.Add(col.gameObject.GetComponent<Rigidbody2D>());
            }
            else if (col.gameObject.tag == "Enemy" && PlayerStats.Instance.hasItem(ItemManager.RelicType.Crown) && LevelInfo.Instance.useForce(PlayerStats.Instance.ForceCost * 0.6f))
            {
                dragging.Add(col.gameObject.GetComponent<Rigidbody2D>());
            }
        }
    }

    /* The "echo" ability, which sends the player back to the origin
     * after a short delay */
    protected virtual void echo()
    {
        // Do not use ability if adventurer is fighting
        if(playerController.getIsFighting()) return;

        // Animations and particle effects
        recallAbility.Play("abilityUse");

        // The player is sent back to the origin
        Vector2 pos = new Vector2(0, 0);

        // Immobilize player to avoid exploit with dropAggro
        playerController.immobilize(3);
        playerController.vanish(2.6f);
        
        // Create effect and destroy it after a certain amount of time
        Destroy(Instantiate(echoEffectPrefab, playerController.getPlayerPos() + new Vector2(0.0f, 0.5f), Quaternion.identity), 1.2f);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, playerController.getPlayerPos());

        // The player moves after 1 second and the arrival effect comes 1.2 seconds later, about
        // 2.2 in all, inside the 2.6 second vanish.
        StartCoroutine(reEcho(pos, 1, 1.2f));

        // We did use the echo ability, so refresh the RoomsSinceUseEcho so that
        // we don't see the interface tutorial prompt to use it
        PlayerStats.Instance.RoomsSinceRecallUse = 0;
    }

    protected virtual IEnumerator reEcho(Vector2 pos, float delay, float time)
    {
        yield return new WaitForSeconds(delay);

        // Immobilize camera to avoid that the camera sees that the player teleported
        CameraTarget cam = GameObject.Find("CameraPos").GetComponent<CameraTarget>();
        float threshold = cam.threshold;
        // A zero threshold is set only around the move and put back afterwards, so the camera does
        // not follow the teleport.
        cam.setThreshold(0);

        playerController.changePos(pos);

        yield return new WaitForSeconds(time);

        // Reset threshold
        cam.setThreshold(threshold);

        // Create effect and destroy it after a certain amount of time
        GameObject go = Instantiate(reEchoEffectPrefab, new Vector2(0.0f, 0.3f), Quaternion.identity);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, new Vector2(0,0));
        Destroy(go, .6f);
    }


    /* The "blink" ability, which allows the player to teleport a small distance
     * in the direction of the mouse */
    protected virtual void blink()
    {
        if (!levelInfo.useForce(PlayerStats.Instance.ForceCost)) return;
        blinkAbility.Play("abilityUse");

        // Blink cooldown is different based on the player's cooldown reduction
        nextBlinkUse = Time.time + PlayerStats.Instance.CooldownReduction * blinkCD;
        blinkCooldown.SetActive(true);
        blinkCooldownFill.SetActive(true);

        // Update blink restrictions
        canUseBlink = false;

        Vector2 pos = playerController.getPlayerPos();

        float duration = (1) * PlayerStats.Instance.BlinkSpeed;
        playerController.vanish(duration);
        playerController.immobilize(duration);

        // Create effect and destroy it after a certain amount of time
        SoundManager.Instance.playSound(SoundManager.Sound.blink, pos);
        dropAggro();
        Destroy(Instantiate(blinkEffectPrefab, pos + new Vector2(0.0f, 0.25f), Quaternion.identity), 0.6f);

        // Reposition player after a small delay
        StartCoroutine(reBlink(duration));
    }


     protected virtual IEnumerator reBlink(float time)
    {
        // Wait until the player is invisible
        yield return new WaitForSeconds(time);

        // Get player direction
        Vector2 mousePosition = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition);
        Vector2 playerPos = playerController.getPlayerPos();

        Vector2 direction = mousePosition - playerPos;

        // If distance of direction is larger than maxBlinkDist, use D = maxBlinkDist
        Vector2 blinkTarget = mousePosition;
        // With maxBlinkDist 4, a target 10 units away is cut to 4 units along the same line.
        if(direction.magnitude > maxBlinkDist)
        {
            blinkTarget = (direction.normalized * maxBlinkDist + playerPos);
        }

        Vector2 pos = blinkTarget;

        // Confirm that the direction is a valid position (not out of bounds and is an area that is already explored (on floor))
        bool validPos = false;

        /* This flag is set true when the blink positon is a part of a corridor. 
        This is used to prevent the player from blinking in corridors */
        bool isCorridor = false;

        // Twelve steps of a third of a unit each walk back toward the player, covering up to 4
        // units, the full maximum blink distance.
        int maxIterations = maxBlinkDist * 3;
        while(!validPos && maxIterations > 0)
        {
            foreach(Transform layer in GameObject.Find("Grid").transform)
            {
                Tilemap tilemap = layer.GetComponent<Tilemap>();
                // Any layer without a floor tile falls through to its corridor children.
                Tile currTile = tilemap.GetTile<Tile>(tilemap.WorldToCell(pos));

                // Blink position has to be on a floor tile
                if(currTile != null && (currTile.name == levelInfo.getFloorTile().name || currTile.name.StartsWith("floor", System.StringComparison.Ordinal) || currTile.name == levelInfo.getExitTile().name))
                {
                    validPos = true;
                    // This break leaves only the layer loop; the corridor break leaves only the
                    // child loop, and the while condition ends the search.
                    break;
                }

                foreach(Transform corridor in layer)
                {
                    if(corridor.tag == "Corridor")
                    {
                        Tilemap corridorTilemap = corridor.GetComponent<Tilemap>();
                        Tile corridorTile = corridorTilemap.GetTile<Tile>(corridorTilemap.WorldToCell(pos));

                        if(corridorTile == null)
                            continue;

                        if(corridorTile.name == levelInfo.getFloorTile().name || corridorTile.name.StartsWith("floor", System.StringComparison.Ordinal))
                        {
                            validPos = true;
                            isCorridor = true;
                            break;
                        }
                    }
                }
            }
            maxIterations--;
            if(!validPos) pos -= direction.normalized / 3;
        }

        // Corridor destinations are refused during a fight so the player can't blink out of a
        // battle.
        if(isCorridor && playerController.getIsFighting()) validPos = false;

        if(validPos)
        {
            playerController.changePos(pos);
        }

        // Create effect and destroy it after a certain amount of time
        Destroy(Instantiate(reverseBlinkEffectPrefab, pos + new Vector2(0.0f, 0.25f), Quaternion.identity), 0.3f);

        SoundManager.Instance.playSound(SoundManager.Sound.blink, pos);

        // Ground slam and invincibility frames
        if (PlayerStats.Instance.GroundSlamEnabled)
        {
            Invoke("push", 0);
            LevelInfo.Instance.updateInvincTime(Time.time + 1);
        }
    }

    /// <summary>
    /// Only the first BattleGround within 1 unit drops aggro.
    /// </summary>
    protected void dropAggro()
    {
        foreach (Collider2D battleGround in Physics2D.OverlapCircleAll(transform.position, 1.0f))
        {
            if (battleGround.name == "BattleGround")
            {
                battleGround.GetComponent<BattleGround>().dropAggro();
                break;
            }
        }
    }

    /* Used by the set of PΥRΔMIDS pickup, which gives the player infinite cooldown
     * on all abilities */
    public void refreshCooldowns()
    {
        activateBlink();
        activateWeaponAbility();
    }

    // Used when the player finds a new weapon and receives a new ability
    public void changeAbility()
    {
        Image anAbility = weaponAbility.transform.Find("Icon").GetComponent<Image>();

        foreach(ItemManager.RelicType relicType in PlayerStats.Instance.inventory)
        {
            ItemManager.Relic item = ItemManager.Instance.getRelic(relicType);
            // When more than one relic is active, the last one in inventory order sets the icon.
            if(item.isActive)
            {
                anAbility.sprite = item.highlightSprite;
            }
        }
    }
}
