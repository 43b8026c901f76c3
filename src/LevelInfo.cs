/*
 * Keeps the state of one run as a singleton that survives scene loads. This includes tile and
 * prefab references, spawn chances, enemy and player speed modifiers, the player's current health
 * and force bar, and pause and upgrade-screen flags. Whenever a scene brings its own copy, Awake
 * keeps the first instance and has it load the floor. Floor changes, boss entries and death happen
 * in two steps: one method pauses and starts a tagged fade on the "FadeScreen" object, and the
 * matching actually-prefixed method unpauses and does the work. UI and player objects are looked
 * up by name ("Canvas", "hero1") on each use rather than cached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using URandom = UnityEngine.Random;
using Cinemachine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Tilemaps;


public class LevelInfo : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. Later copies destroy themselves, so this stays on the object kept
    /// across scenes.
    /// </summary>
    public static LevelInfo Instance;

    [SerializeField] public Font font;
    [SerializeField] public Tile floorTile;
    [SerializeField] public Tile wallTile;
    [SerializeField] public Tile minimapTile;
    [SerializeField] public Tile exitMinimapTile;
    [SerializeField] public Tile exitTile;
    [SerializeField] public GameObject exitTilePrefab;
    [SerializeField] public GameObject[] enemyPrefabs;
    [SerializeField] public GameObject[] barrelPrefabs;
    [SerializeField] public GameObject[] lightBarrelPrefabs;
    public GameObject currWeapon;

    public GameObject spawnEffectPrefab;
    public GameObject dodgeEffectPrefab;
    public GameObject critEffectPrefab;
    public GameObject blockEffectPrefab;
    public GameObject haloPrefab;

    // CHANCES
    [Range(0f,1f)] public float barrelSpawnFactor;
    [Range(0f,1f)] public float explBarrelSpawnFactor;
    [Range(0f,1f)] public float lightBarrelSpawnFactor;
    /// <summary>
    /// Multiplied by 1.2 and clamped to 1 on each regular floor load in actuallyLoadFloor.
    /// </summary>
    [Range(0f,1f)] public float enemySpawnFactor;

    // ENEMY MODIFIERS
    [Range(0f,1f)] public float enemySpread;
    /// <summary>
    /// activateSense divides these modifiers and deactivateSense ramps them back, so any read
    /// during a slow-down returns the reduced numbers.
    /// </summary>
    [SerializeField] public float enemyFireRate;
    [SerializeField] public float bulletSpeed;
    [SerializeField] public float enemyBulletSpeed;
    [SerializeField] public float enemySight;
    /// <summary>
    /// Only sets the starting force in Start; restoreForce caps the bar at PlayerStats.PlayerForce
    /// instead.
    /// </summary>
    [SerializeField] public int maxForceBar;
    [SerializeField] public float enemySpeed;
    
    // PLAYER MODIFIERS
    [SerializeField] public float playerSpeed;
    [SerializeField] public float playerFireRate;
    [SerializeField] public float playerReloadSpeed;

    // LEVEL STATS
    public int floor = 1;
    [Header("Room Generation")]
    [SerializeField] public int maxRooms;
    [Range(0f,1f)] public float treasureRoomPercentage;
    [SerializeField] public int minTreasureRooms;
    [SerializeField] public int maxTreasureRooms;
    protected bool maxRoomsReached;

    [SerializeField] public int bossFloor;
    /// <summary>
    /// nextFloor compares these against floor to choose the boss fades.
    /// </summary>
    [SerializeField] public int minibossFloor;
    [Header("Other")]
    public bool onMinibossFloor = false;
    public bool onFinalbossFloor = false;

    //list of items and their drop chances
    //specific to level
    public ItemDrop[] itemDrops;
    /// <summary>
    /// When true, every successful roll in the level table spawns; otherwise only one item drops
    /// per roll.
    /// </summary>
    [SerializeField] public bool multipleDropsEnabled;

    //Player Stats
    protected int playerHealth;
    protected float forceBar;
    public bool isInvinc;
    /// <summary>
    /// A Time.time deadline; Update clears isInvinc once it passes. Time.time stops while timeScale
    /// is 0, so pauses extend invincibility.
    /// </summary>
    public float nextInvincTime;
    
    [System.Serializable]
    public class ItemDrop
    {
        public GameObject dropObject;
        public float dropRate;
    }

    //game state tracking
    protected bool paused;
    protected bool inUpgradeScreen;
    /// <summary>
    /// Real seconds of play, counted with unscaled time and skipped while paused.
    /// </summary>
    public float time;

    #region References
    /// <summary>
    /// References
    /// </summary>
    private GameObject tipText;
    public RoomManager currRoom;
    /// <summary>
    /// Set by loadFloor and cleared by actuallyLoadFloor; rollForDrop spawns nothing while it is
    /// set.
    /// </summary>
    private bool loadingFloor;
    #endregion

    void Awake()
    {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else if (Instance != this) {
            Destroy(gameObject);
        }

        // Called on Instance rather than this. Destroy only takes effect at the end of the frame,
        // so a scene's duplicate copy still triggers the floor load for the kept instance.
        Instance.loadFloor();
    }

    /// <summary>
    /// Only applies the paused flag to Time.timeScale, so callers set paused first.
    /// </summary>
    protected void pause()
    {
        if (paused) {
            Time.timeScale = 0f;
        } else {
            Time.timeScale = 1f;
        }
    }

    void Start()
    {
        playerHealth = PlayerStats.Instance.PlayerHealth;
        forceBar = maxForceBar;
        SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);
    }

    void quitGame()
    {
        Application.Quit();
    }

    void Update()
    {
        if(!paused) {
            time += Time.unscaledDeltaTime;
        }
        if(isInvinc && Time.time > nextInvincTime)
            isInvinc = false;
    }

    /// <summary>
    /// Only pushes the deadline later. With nextInvincTime at 10, a call with 8 changes nothing.
    /// </summary>
    public void updateInvincTime(float time) {
        if(nextInvincTime < time)
        {
            nextInvincTime = time;
            isInvinc = true;
        }
    }

    /// <summary>
    /// If the upgrade screen is open, it is closed first, which clears paused. The toggle below
    /// then opens the pause menu, so one press swaps one menu for the other.
    /// </summary>
    public void pauseGame() {
        if (inUpgradeScreen)
        {
            upgradeScreen();
        }
        // While a fade or a boss intro holds the game, there is no pause menu to open or close.
        if (paused && !GameObject.Find("Canvas").transform.Find("PauseMenu").gameObject.activeSelf) {
            return;
        }
        paused = !paused;
        
        if (paused) {
            Time.timeScale = 0f;
            GameObject.Find("Canvas").transform.Find("PauseMenu").gameObject.SetActive(true);
            GameObject.Find("Canvas").transform.Find("PauseMenu").GetComponent<MenuNav>().switchBack();
            SoundManager.Instance.pauseMusic();
        }
        else {
            Time.timeScale = 1f;
            // GameObject.Find only sees active objects. This works because the guard above only
            // lets an unpause through while the menu is active.
            GameObject.Find("PauseMenu").SetActive(false);
            SoundManager.Instance.unpauseMusic();
        }
    }

    /// <summary>
    /// Toggles the upgrade screen. It does nothing on boss floors, and it refuses to open while
    /// already paused, e.g. in the pause menu or during a fade.
    /// </summary>
    public void upgradeScreen()
    {
        if (onMinibossFloor || onFinalbossFloor)
        {
            return;
        }
        if (!inUpgradeScreen)
        {
            if (paused) {
                return;
            }
            
            paused = true;
            Time.timeScale = 0f;
            GameObject.Find("Canvas").transform.Find("Assets").gameObject.SetActive(true);
            GameObject.Find("Canvas").transform.Find("Assets").GetComponent<AssetsScreen>().openUI();
            SoundManager.Instance.setMusicVolume(SoundManager.Instance.MenuVolume);
        }
        else
        {
            paused = false;
            Time.timeScale = 1f;

            GameObject.Find("Canvas").transform.Find("Assets").GetComponent<AssetsScreen>().closeUI();
            GameObject.Find("Assets").SetActive(false);

            SoundManager.Instance.setMusicVolume(SoundManager.Instance.DefaultVolume);
        }
        // Only reached when the screen actually opened or closed, so the flag tracks what is
        // shown.
        inUpgradeScreen = !inUpgradeScreen;
    }

    public bool getPaused()
    {
        return paused;
    }

    public void setPaused(bool p)
    {
        paused = p;
    }

    /// <summary>
    /// Slows enemies, bullets and music pitch by factor; player values and player bullets are
    /// divided by factor * 0.5. With factor 2, enemy speed halves and player values stay unchanged;
    /// with factor 4, enemies drop to a quarter and the player to half. Bullets already in flight
    /// are slowed directly, because their velocity does not follow the modifiers.
    /// </summary>
    public void activateSense(float factor, float time)
    {
        float playerFactor = 0.5f;
        // The index order here must match changeValues and the final restore in deactivateSense.
        float[] origSpeeds = {enemySpeed, enemyBulletSpeed, bulletSpeed, enemyFireRate, playerSpeed, playerFireRate, 1f};
        enemySpeed /= factor;
        enemyBulletSpeed /= factor;
        bulletSpeed /= factor * playerFactor;
        enemyFireRate /= factor;
        playerSpeed /= factor * playerFactor;
        playerFireRate /= factor * playerFactor;
        SoundManager.Instance.Pitch /= factor;
        GameObject[] enemyBullets = GameObject.FindGameObjectsWithTag("EnemyProjectile");
        GameObject[] bullets = GameObject.FindGameObjectsWithTag("Projectile");
        foreach(GameObject bullet in enemyBullets)
        {
            bullet.GetComponent<Rigidbody2D>().velocity /= factor;
        }
        foreach(GameObject bullet in bullets)
        {
            bullet.GetComponent<Rigidbody2D>().velocity /= factor * playerFactor;
        }
        // Each call starts its own restore coroutine; overlapping calls each capture
        // already-slowed values as their originals. It runs on the SoundManager, whose coroutines
        // no floor change stops, so a floor change during it still ends in the saved values.
        SoundManager.Instance.StartCoroutine(deactivateSense(factor, playerFactor, time, origSpeeds));
    }

    /// <summary>
    /// Holds the slow-down for two thirds of time in scaled seconds, so pauses lengthen it. It then
    /// ramps back over time * 20 frames, not seconds. Each step adds gap / (time * 20) to every
    /// value, since eFactor / factorFull and pFactor / playerFactorFull both reduce to 1 / (time *
    /// 20). With time 3, it waits 2 s and then steps 60 frames of 1/60 each.
    /// </summary>
    protected IEnumerator deactivateSense(float factorFull, float playerEffect, float time, float[] origValues)
    {
        yield return new WaitForSeconds(time * 2f/3f);
        // Gaps are measured after the wait, so values changed during it are still brought back to
        // the saved ones. The pitch gap is 1 - 1/factor, assuming the pitch started at 1.
        float[] changeValues = {origValues[0] - enemySpeed, origValues[1] - enemyBulletSpeed, origValues[2] - bulletSpeed,
                        origValues[3] - enemyFireRate, origValues[4] - playerSpeed, origValues[5] - playerFireRate, 1f - 1f/factorFull};
        float playerFactorFull = factorFull * playerEffect;
        float eFactor = 0f;
        float pFactor = 0f;
        for(int i = 0; i < time * 20f; i++)
        {
            eFactor = factorFull / (time * 20f);
            pFactor = eFactor * playerEffect;
            enemySpeed += changeValues[0] * eFactor/factorFull;
            enemyBulletSpeed += changeValues[1] * eFactor/factorFull;
            bulletSpeed += changeValues[2] * pFactor/playerFactorFull;
            enemyFireRate += changeValues[3] * eFactor/factorFull;
            playerSpeed += changeValues[4] * pFactor/playerFactorFull;
            playerFireRate += changeValues[5] * pFactor/playerFactorFull;
            SoundManager.Instance.Pitch += changeValues[6] * eFactor/factorFull;
            GameObject[] enemyBullets = GameObject.FindGameObjectsWithTag("EnemyProjectile");
            GameObject[] bullets = GameObject.FindGameObjectsWithTag("Projectile");
            foreach(GameObject bullet in enemyBullets)
            {
                Vector2 oldVelocity = bullet.GetComponent<Rigidbody2D>().velocity.normalized;
                // Adds the step along each bullet's current direction, so bullets fired during the
                // slow-down speed up as well.
                bullet.GetComponent<Rigidbody2D>().velocity += oldVelocity * changeValues[1] * eFactor/factorFull;
            }
            foreach(GameObject bullet in bullets)
            {
                Vector2 oldVelocity = bullet.GetComponent<Rigidbody2D>().velocity.normalized;
                bullet.GetComponent<Rigidbody2D>().velocity += oldVelocity * changeValues[2] * pFactor/playerFactorFull;
            }
            yield return null;
        }
        // Snapping to the saved values removes any overshoot. When time * 20 is not whole, e.g.
        // 10.4, the loop runs 11 steps.
        enemySpeed = origValues[0];
        enemyBulletSpeed = origValues[1];
        bulletSpeed = origValues[2];
        enemyFireRate = origValues[3];
        playerSpeed = origValues[4];
        playerFireRate = origValues[5];
        // Pitch is reset to 1 rather than to a saved value.
        SoundManager.Instance.Pitch = 1f;
    }

    public GameObject[] getEnemyPrefabs() {
        return enemyPrefabs;
    }

    public float getBarrelSpawnFactor()
    {
        return barrelSpawnFactor;
    }

    public float getEnemySpawnFactor()
    {
        return enemySpawnFactor;
    }

    public float getLightBarrelSpawnFactor()
    {
        return lightBarrelSpawnFactor;
    }

    public float getEnemySpread()
    {
        return enemySpread;
    }

    public float getEnemyFireRate()
    {
        return enemyFireRate;
    }

    public float getBulletSpeed()
    {
        return bulletSpeed;
    }

    public float getEnemyBulletSpeed()
    {
        return enemyBulletSpeed;
    }

    public float getEnemySight()
    {
        return enemySight;
    }

    public float getEnemySpeed()
    {
        return enemySpeed;
    }

    public float getPlayerSpeed()
    {
        return playerSpeed;
    }

    public float getPlayerFireRate()
    {
        return playerFireRate;
    }

    public int getPlayerHealth()
    {
        return playerHealth;
    }

    public float getForceBar()
    {
        return forceBar;
    }

    public float getFloor()
    {
        return floor;
    }

    public Tile getExitTile()
    {
        return exitTile;
    }

    public Tile getFloorTile()
    {
        return floorTile;
    }

    public Tile getWallTile()
    {
        return wallTile;
    }

    public Tile getMinimapTile()
    {
        return minimapTile;
    }

    public Tile getExitMinimapTile()
    {
        return exitMinimapTile;
    }

    public Font getFont()
    {
        return font;
    }

    public int getMaxRooms()
    {
        return maxRooms;
    }

    public void setMaxRoomsReached(bool newBool)
    {
        maxRoomsReached = newBool;
    }

    public bool getMaxRoomsReached()
    {
        return maxRoomsReached;
    }

    /// <summary>
    /// Spends force only if enough is left. With 3 in the bar and a cost of 5, the bar flashes red,
    /// stays at 3, and the call returns false.
    /// </summary>
    public bool useForce(float amount)
    {
        if(forceBar < amount)
        {
            blinkBar();
            return false;
        }

        forceBar -= amount;
        Debug.Log(forceBar);
        return true;
    }

    /// <summary>
    /// Both room counters rise before the checks. At most one tip shows per clear, in the priority
    /// order below, and HitsTaken resets on every clear. With no other tip firing, the recall tip
    /// appears on the sixth clear after a reset, when the counter reaches 6.
    /// </summary>
    public void clearRoom()
    {
        PlayerStats.Instance.RoomsSinceRecallUse++;
        PlayerStats.Instance.RoomsSinceAbilityUse++;
        tipText = GameObject.Find("Canvas").transform.Find("Tip Text").gameObject;
        Debug.Log("highest: " + PlayerStats.Instance.HighestCost);
        // A HighestCost of 0 is excluded, so the upgrade tip needs a known upgrade price.
        if (PlayerStats.Instance.PlayerEssence > 2*PlayerStats.Instance.HighestCost && PlayerStats.Instance.HighestCost != 0) {
            tipText.SetActive(true);
            tipText.GetComponent<TipText>().updateText(TextRepository.UpgradeTip);
        } 
        else if (PlayerStats.Instance.HitsTaken > 3) {
            tipText.SetActive(true);
            tipText.GetComponent<TipText>().updateText(TextRepository.TeleportTip);
        } 
        else if (PlayerStats.Instance.RoomsSinceRecallUse > 5) {
            tipText.SetActive(true);
            tipText.GetComponent<TipText>().updateText(TextRepository.RecallTip);
            PlayerStats.Instance.RoomsSinceRecallUse = 0;
        }
        else if (PlayerStats.Instance.RoomsSinceAbilityUse > 4) {
            tipText.SetActive(true);
            tipText.GetComponent<TipText>().updateText(TextRepository.AbilityTip);
            PlayerStats.Instance.RoomsSinceAbilityUse = 0;
        }
        PlayerStats.Instance.HitsTaken = 0;
    }

    /// <summary>
    /// Adds amount times ForceGainMultiplier, capped at PlayerStats.PlayerForce. Amount 2 with
    /// multiplier 1.5 adds 3.
    /// </summary>
    public void restoreForce(float amount) {
        if(PlayerStats.Instance.KillShieldEnabled) 
        {
            // Sets the deadline outright to 1.5 s from now, unlike updateInvincTime, which only
            // extends it.
            nextInvincTime = Time.time + 1.5f;
            isInvinc = true;
        }
        if(PlayerStats.Instance.KillRefreshEnabled) {
            GameObject.Find("hero1").GetComponent<PlayerController>().killRefresh();
        }
        forceBar += amount * PlayerStats.Instance.ForceGainMultiplier;
        if(forceBar > PlayerStats.Instance.PlayerForce){
            forceBar = PlayerStats.Instance.PlayerForce;
        }
    }

    public void enableUlt() {
        GameObject.Find("hero1").GetComponent<Abilities>().enableUlt();
    }

    public void setGodMode() {
        PlayerStats.Instance.PlayerHealth = 9999;
        playerHealth = 9999;
        PlayerStats.Instance.PlayerForce = 9999;
        forceBar = 9999;
        PlayerStats.Instance.PlayerEssence = 9999;
    }

    protected void blinkBar()
    {
        GameObject.Find("ForceBar").GetComponent<ForceBar>().flashRed();
    }

    /// <summary>
    /// Removes one health point per call unless invincible. Reaching 0 either spends the one-time
    /// second chance or starts the death fade.
    /// </summary>
    public void takeDamage()
    {
        if(!isInvinc) {
            playerHealth--;
            Vector2 playerPos = GameObject.Find("hero1").transform.position;
            Debug.Log("hit");
            SoundManager.Instance.playSound(SoundManager.Sound.playerHit, playerPos);
            if (playerHealth <= 0)
            {
                if (PlayerStats.Instance.SecondChanceEnabled) {
                    // The revive restores full health from PlayerStats, gives 2 s of
                    // invincibility, shows a halo on the player for 2 s and sets the UI halo's
                    // alpha to 0. activateHalo makes the UI halo visible again.
                    playerHealth = PlayerStats.Instance.PlayerHealth;
                    PlayerStats.Instance.SecondChanceEnabled = false;
                    nextInvincTime = Time.time + 2f;
                    isInvinc = true;
                    SoundManager.Instance.playSound(SoundManager.Sound.revive, playerPos);
                    
                    GameObject haloEffect = Instantiate(haloPrefab, playerPos, Quaternion.identity);
                    haloEffect.transform.SetParent(GameObject.Find("hero1").transform);
                    haloEffect.transform.position += new Vector3(0.03f, 0.5f, 0f);
                    Destroy(haloEffect, 2f);
                    
                    Image halo = GameObject.Find("Canvas").transform.Find("Halo").GetComponent<Image>();
                    Color currColor = halo.color;
                    currColor.a = 0f;
                    halo.color = currColor;
                }
                else {
                    // Invincibility stops further hits from restarting the death fade while it
                    // plays.
                    isInvinc = true;
                    die();
                }
            }
            else 
            {
                ScreenShake.Instance.shake(3f, 0.3f);
                // A non-fatal hit shakes the screen and flickers the player for 1.5 s of
                // invincibility.
                StartCoroutine(invincible(1.5f));
            }
            // Also counts fatal and revived hits; clearRoom reads it for the teleport tip.
            PlayerStats.Instance.HitsTaken++;
        }
    }

    public void activateHalo() {

        Image halo = GameObject.Find("Canvas").transform.Find("Halo").GetComponent<Image>();
        Color currColor = halo.color;
        currColor.a = 1f;
        halo.color = currColor;
    }

    /// <summary>
    /// Heals up to the PlayerStats maximum, e.g. 4 of 5 healed by 3 gives 5.
    /// </summary>
    public void getHealed(int amount) {
        playerHealth += amount;
        if (playerHealth > PlayerStats.Instance.PlayerHealth) {
            playerHealth = PlayerStats.Instance.PlayerHealth;
        }
    }

    /// <summary>
    /// Toggles the player's alpha every 0.1 s. It uses scaled deltaTime, so the flicker freezes
    /// while paused, and it always ends fully visible.
    /// </summary>
    protected IEnumerator invincible(float time)
    {
        float currTime = 0f;
        isInvinc = true;
        nextInvincTime = Time.time + time;
        float interval = 0.1f;
        SpriteRenderer player = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        Color newColor = player.color;
        float nextInterval = 0f;
        while(currTime < time) {
            currTime += Time.deltaTime;
            if (currTime > nextInterval) {
                nextInterval = currTime + interval;
                // The player turns visible only when hidden and not vanished; every other case
                // hides the player, so a vanished player stays invisible.
                if (newColor.a == 0f && !GameObject.Find("hero1").GetComponent<PlayerController>().isVanished()) {
                    newColor.a = 1f;
                }
                else {
                    newColor.a = 0f;
                }
                player.color = newColor;
            }
            yield return null;
        }
        newColor.a = 1f;
        player.color = newColor;
    }
    
    /// <summary>
    /// The fade tag chooses the next step. floor is not raised for a boss, so leaving the boss
    /// scene calls this again and, with the flag set, goes NEXT. With minibossFloor 3, the exit on
    /// floor 3 shows MINIBOSS, and the exit from that scene loads floor 4.
    /// </summary>
    public virtual void nextFloor()
    {
        paused = true;
        pause();
        if(floor == minibossFloor && !onMinibossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f,1f,"MINIBOSS");
        }
        else if(floor == bossFloor && !onFinalbossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f,1f,"FINALBOSS");
        }
        else {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f,0.5f,"NEXT");
        }
        PlayerStats.Instance.RoomsSinceRecallUse = 0;
    }

    /// <summary>
    /// Loads the dungeon scene that shares the active scene's prefix up to its first space. The
    /// active scene name must contain a space, because with none IndexOf returns -1 and Substring
    /// throws.
    /// </summary>
    public virtual void actuallyNextFloor() {
        paused = false;
        pause();
        floor++;
        isInvinc = false;
        LightManager.LightInstance.deactivateAlarm();
        onMinibossFloor = false;
        onFinalbossFloor = false;
        // Stops the flicker and spawn-in coroutines on this object. The slow-down restore runs on
        // SoundManager and keeps going.
        StopAllCoroutines();
        string curr = SceneManager.GetActiveScene().name;
        int index = curr.IndexOf(" ");
        SceneManager.LoadScene(curr.Substring(0, index) + " Dungeon");
        
    }

    /// <summary>
    /// Leaves floor unchanged and, unlike the other two loads, does not end the alarm.
    /// </summary>
    public virtual void actuallyLoadMiniboss() {
        paused = false;
        pause();
        isInvinc = false;
        onMinibossFloor = true;
        StopAllCoroutines();
        string curr = SceneManager.GetActiveScene().name;
        int index = curr.IndexOf(" ");
        SceneManager.LoadScene(curr.Substring(0, index) + " Miniboss");
    }

    public virtual void actuallyLoadFinalboss() {
        paused = false;
        pause();
        isInvinc = false;
        onFinalbossFloor = true;
        StopAllCoroutines();
        LightManager.LightInstance.deactivateAlarm();
        string curr = SceneManager.GetActiveScene().name;
        int index = curr.IndexOf(" ");
        SceneManager.LoadScene(curr.Substring(0, index) + " Finalboss");
    }

    /// <summary>
    /// Boss floors only fade in and return, leaving loadingFloor set until actuallyLoadFloor clears
    /// it. Regular floors pause, fade in, and queue changeAbility. Invoke uses scaled time, so
    /// changeAbility runs 0.5 s after the game is unpaused.
    /// </summary>
    protected void loadFloor()
    {
        loadingFloor = true;
        if(onFinalbossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0f, 2f, "LOAD");
            return;
        }
        if(onMinibossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0f, 2f, "LOAD");
            return;
        }
        if(floor == 1)
        {
            StartCoroutine(spawnIn());
        }
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0f, 2f, "LOAD");
        Invoke("changeAbility", 0.5f);
    }

    /// <summary>
    /// Uses realtime waits because timeScale is 0 during the load fade. The player is hidden and
    /// cannot shoot for 1.4 s, then a spawn effect plays for 0.5 s before the player reappears.
    /// GetComponentsInChildren also returns the root's own renderer.
    /// </summary>
    private IEnumerator spawnIn()
    {
        SpriteRenderer player = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        player.GetComponent<Shooting>().enabled = false;
        Color temp = player.color;
        temp.a = 0f;
        player.color = temp;
        foreach (SpriteRenderer r in player.gameObject.GetComponentsInChildren(typeof(SpriteRenderer))) {
            Color c = r.color;
            c.a = 0f;
            r.color = c;
        }
        yield return new WaitForSecondsRealtime(1.4f);
        GameObject effect = Instantiate(spawnEffectPrefab, player.transform.position, Quaternion.identity);
        SoundManager.Instance.playSound(SoundManager.Sound.blink);
        yield return new WaitForSecondsRealtime(0.5f);
        Destroy(effect);
        player.GetComponent<Shooting>().enabled = true;
        temp.a = 1f;
        player.color = temp;
        foreach (SpriteRenderer r in player.gameObject.GetComponentsInChildren(typeof(SpriteRenderer))) {
            Color c = r.color;
            c.a = 1f;
            r.color = c;
        }
        yield break;
    }

    public void actuallyLoadFloor()
    {
        if(onMinibossFloor || onFinalbossFloor) {
            loadingFloor = false;
            return;
        }
        paused = false;
        pause();
        // Difficulty rises per regular floor: a spawn factor of 0.5 becomes 0.6, and 0.9 clamps
        // from 1.08 to 1.
        enemySpawnFactor = Mathf.Clamp01(enemySpawnFactor*1.2f);
        maxRooms = ((int)(maxRooms * 1.2f))+1;
        loadingFloor = false;
    }

    protected void die()
    {
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f,1.5f,"DEATH");
    }

    /// <summary>
    /// Destroys the persistent singletons so copies in later scenes can take over. Unity's null
    /// check treats destroyed objects as null, so Awake's Instance == null test passes again.
    /// </summary>
    public void actuallyDie()
    {
        paused = false;
        pause();
        Destroy(PlayerStats.Instance.gameObject);
        Destroy(LightManager.LightInstance.gameObject);
        Destroy(Instance.gameObject);
        Destroy(this.gameObject);
        SceneManager.LoadScene("Death");
        SoundManager.Instance.stopMusic();
    }

    /// <summary>
    /// A non-empty indDrops replaces the level table, and every item in it that rolls successfully
    /// spawns. With the level table, multiple-drop mode spawns every success; otherwise only the
    /// success with the highest dropRate spawns, and the earliest wins ties. If rates 0.8 and 0.1
    /// both roll, the 0.8 item drops.
    /// </summary>
    public void rollForDrop(Vector3 dropPos, ItemDrop[] indDrops)
    {
        if (loadingFloor) {
            return;
        }
        int numDrops = 0;
        //if we're using specific drops, use only those instead of main ones
        if(indDrops.Length > 0)
        {
            foreach(ItemDrop drop in indDrops)
            {
                // A dropRate of 1 or more always succeeds.
                if(URandom.value <= drop.dropRate)
                {
                    spawnDrop(dropPos, drop.dropObject, numDrops);
                    numDrops++;;
                }
            }
        }
        //if no specific drop items, go to regular drops
        else
        {
            //error handling if we don't have items set
            if(itemDrops.Length == 0)
                return;
            //our equivalent to a dict
            List<ItemDrop> posDrops = new List<ItemDrop>();

            //roll for each item
            foreach(ItemDrop drop in itemDrops)
            {
                float roll = URandom.value;
                //if it's below the drop rate, it's positive
                if(roll <= drop.dropRate)
                {
                    if (multipleDropsEnabled) {
                        spawnDrop(dropPos, drop.dropObject, numDrops);
                        numDrops++;
                    }
                    posDrops.Add(drop);
                }
            }

            if (multipleDropsEnabled || posDrops.Count == 0) {
                return;
            }

            //find the most common item that has rolled successful
            ItemDrop bestDrop = posDrops[0];
            foreach (ItemDrop positiveDrop in posDrops)
            {
                if (positiveDrop.dropRate > bestDrop.dropRate)
                    bestDrop = positiveDrop;
            }

            spawnDrop(dropPos, bestDrop.dropObject, 0);
        }
    }

    /// <summary>
    /// Places the drop in a random direction at distance 0.4 + 0.1 * numDrops, so the third drop
    /// lands 0.6 away and drops fan outward.
    /// </summary>
    private void spawnDrop(Vector3 pos, GameObject obj, int numDrops)
    {
        Vector3 offset = new Vector3(URandom.Range(-1f, 1f), URandom.Range(-1f, 1f), 0.0f);
        //add an offset so it doesn't spawn in the middle of the enemy
        pos += offset.normalized * (0.4f + numDrops*0.1f);
        // The drop becomes a child of a fresh holder at the offset; its prefab position is kept as
        // its local position there.
        GameObject empty = new GameObject();
        empty.transform.position = pos;
        GameObject drop = Instantiate(obj);
        SoundManager.Instance.playSound(SoundManager.Sound.itemDrop, pos);
        drop.transform.SetParent(empty.transform, false);
    }

    /// <summary>
    /// Called through Invoke by its name string, so renaming it breaks the delayed call in
    /// loadFloor.
    /// </summary>
    public void changeAbility() {
        GameObject.Find("hero1").GetComponent<Abilities>().changeAbility();
    }
}
