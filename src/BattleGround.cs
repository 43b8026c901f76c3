/*
 * Runs one combat room: it places barrels, explosive barrels and a difficulty-budgeted set of
 * enemies on floor tiles, then watches for the room to be cleared. Start derives the room bounds,
 * the random object counts and the difficulty budget, but nothing is placed until
 * changeState("ACTIVE") first arrives. That call spawns plain and light barrels, then explosive
 * barrels, then enemies, each step checking spacing against the positions recorded before it.
 * While the alarm state is active, Update counts down to extra enemy waves, each larger than the
 * last, and spawns them through coroutines that fade every enemy in before it aggroes. When the
 * enemies list empties, the room reports itself cleared to the room manager and the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class BattleGround : Room
{
    [SerializeField]
    public GameObject explBarrelPrefab;

    /// <summary>
    /// Holds both plain and light barrels; the light entries are the ones whose Light2D child is
    /// toggled in changeState.
    /// </summary>
    private List<GameObject> barrels;
    /// <summary>
    /// Barrel centres, already shifted by half a unit, used to keep later barrels, explosive
    /// barrels and enemies at least 1 unit away.
    /// </summary>
    private List<Vector2> barrelPos;

    /// <summary>
    /// Makes the spawn step in changeState run once, even if the room becomes ACTIVE again.
    /// </summary>
    private bool generated;

    // generation info
    private int numBarrels;
    /// <summary>
    /// Rolled in Start; the light barrels are placed after the plain ones in the same loop.
    /// </summary>
    private int numLightBarrels;

    private List<GameObject> explBarrels;
    private List<Vector2> explBarrelPos;
    private int numExplBarrels;

    /// <summary>
    /// Total difficulty allowed for the initial enemies, and also the cap checked for each enemy
    /// picked during a wave.
    /// </summary>
    private float maxDifficulty;
    /// <summary>
    /// Enemy list whose emptiness ends the fight; entries leave it through removeEnemy.
    /// </summary>
    private List<GameObject> enemies;
    private List<Vector2> enemyPos;

    /// <summary>
    /// Set before clear is invoked, so Update does not schedule clear a second time during the
    /// one-second delay.
    /// </summary>
    private bool cleared;
    private bool started;
    Tile floorTile;
    Tile wallTile;
    /// <summary>
    /// Placement bounds in the parent's space, kept 2 units inside each edge of the room's scale.
    /// </summary>
    private float xMin, xMax, yMin, yMax;

    /// <summary>
    /// Delay before the next wave, reset after each wave, growing by 5 seconds per wave: 10, 15, 20
    /// and so on.
    /// </summary>
    private float waveSpeed = 5f;
    /// <summary>
    /// Seconds of alarm time left before the first wave; it only counts down while the alarm is
    /// active.
    /// </summary>
    private float timeUntilNextWave = 10f;
    private float waveDifficulty;
    /// <summary>
    /// True while spawnWave runs; Update skips both the clear check and the wave timer until it is
    /// false again.
    /// </summary>
    private bool spawningWave;

    private void Awake()
    {
        cleared = false;
        started = false;
        generated = false;
        // clear and OnTriggerEnter2D both depend on this reference, so the room must sit directly
        // under an object that has a RoomManager.
        roomManager = transform.parent.GetComponent<RoomManager>();
    }

    void Start()
    {
        // Example: scale x 20 and local x 10 give xMin = -10 + 10 + 2 = 2 and xMax = 10 + 10 - 2 =
        // 18.
        xMin = -transform.localScale.x / 2 + transform.localPosition.x + 2;
        xMax = transform.localScale.x / 2 + transform.localPosition.x - 2;
        yMin = -transform.localScale.y / 2 + transform.localPosition.y + 2;
        yMax = transform.localScale.y / 2 + transform.localPosition.y - 2;
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>();

        floorTile = LevelInfo.Instance.getFloorTile();
        wallTile = LevelInfo.Instance.getWallTile();

        // The count grows with the room's width plus height minus 8. With a 20 by 20 room and a
        // factor of 0.25 this is 8, and the integer Random.Range below gives 0 to 7 barrels, since
        // its maximum is exclusive.
        int barrels = (int)((transform.localScale.x + transform.localScale.y - 8) * LevelInfo.Instance.getBarrelSpawnFactor());
        numBarrels = Random.Range(0, barrels);
        int lightBarrels = (int)((transform.localScale.x + transform.localScale.y - 8) * LevelInfo.Instance.getLightBarrelSpawnFactor());
        numLightBarrels = Random.Range(0, lightBarrels);
        // These lists must exist before changeState("ACTIVE") spawns anything, so generation
        // relies on Start having run first.
        barrelPos = new List<Vector2>();
        this.barrels = new List<GameObject>();

        int explBarrels = (int)((transform.localScale.x + transform.localScale.y - 8) * LevelInfo.Instance.explBarrelSpawnFactor);
        numExplBarrels = Random.Range(0, explBarrels);
        explBarrelPos = new List<Vector2>();
        this.explBarrels = new List<GameObject>();

        // difficulty scales with area and enemy spawn factor
        maxDifficulty = Mathf.Pow(((transform.localScale.x + transform.localScale.y) / 40), 2) * LevelInfo.Instance.getEnemySpawnFactor() * 100; ;
        // Example for the budget above: a 20 by 20 room gives (40 / 40)^2 = 1, so with a spawn
        // factor of 1 the budget is 100.
        enemies = new List<GameObject>();
        enemyPos = new List<Vector2>();

        // This is halved here, and Update multiplies it by 1.5 before each wave, so the first wave
        // aims at 0.75 of the room budget.
        waveDifficulty = maxDifficulty / 2;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing happens before the room starts, after it is cleared, or while a wave is still
        // being placed.
        if (!cleared && started && !spawningWave)
        {
            // A wave that is still spawning can't trigger this check, because spawningWave blocks
            // this whole branch until the coroutine finishes.
            if (enemies.Count == 0)
            {
                cleared = true;
                Invoke("clear", 1f);
                return;
            }
            // Waves build up only while the alarm is on; the timer pauses, but does not reset,
            // while the alarm is off.
            if (LightManager.LightInstance.AlarmStateActive)
            {
                timeUntilNextWave -= Time.deltaTime;
                if (timeUntilNextWave <= 0)
                {
                    spawningWave = true;

                    // Scaled before the coroutine starts, so the wave that follows uses the new
                    // difficulty. With 50: the first wave aims at 75, the next at 112.5.
                    waveSpeed += 5f;
                    waveDifficulty *= 1.5f;
                    timeUntilNextWave = waveSpeed;
                    StartCoroutine(spawnWave());
                }
            }
        }
    }
    /// <summary>
    /// Places one wave. It draws random prefabs until the total reaches waveDifficulty or 100 draws
    /// are used, and it accepts a draw only if the running total stays within maxDifficulty. It
    /// waits 0.4 seconds after each placed enemy; rejected draws cost no time.
    /// </summary>
    protected IEnumerator spawnWave()
    {
        GameObject[] enemyPrefabs = LevelInfo.Instance.getEnemyPrefabs();

        float diffCounter = 0;
        int enemyCounter = 0;
        int enemyMax = 100;
        while (diffCounter < waveDifficulty && enemyCounter < enemyMax)
        {
            enemyCounter++;
            GameObject prefab = enemyPrefabs[Random.Range(0, enemyPrefabs.Length)];
            float enemyDifficulty = prefab.GetComponent<Enemy>().Difficulty;
            if (enemyDifficulty + diffCounter <= maxDifficulty)
            {
                diffCounter += enemyDifficulty;
                bool valid = false;
                int placementAttempts = 100;
                int currentAttempts = 0;
                Vector2 trialPos = new Vector2(0, 0);
                Vector2 playerPos = player.position;
                float currentDiff = 0;
                // Unlike the initial spawn, wave positions are checked only for floor tiles and
                // distance to the player, not for other enemies or barrels.
                while (!valid && currentAttempts < placementAttempts)
                {
                    currentAttempts++;
                    valid = true;

                    // The float draw is truncated to an integer and shifted by the room position;
                    // the half-unit offset below then moves the point to the middle of its tile.
                    trialPos.x = (int)Random.Range(xMin + 1, xMax - 1) + transform.position.x;
                    trialPos.y = (int)Random.Range(yMin + 1, yMax - 1) + transform.position.y;

                    trialPos = new Vector2(trialPos.x, trialPos.y);
                    trialPos += new Vector2(0.5f, 0.5f);

                    Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
                    Tile trialTile = tilemap.GetTile<Tile>(tilemap.WorldToCell(trialPos));

                    currentDiff = (trialPos - playerPos).magnitude;
                    if (trialTile == null)
                    {
                        valid = false;
                        continue;
                    }

                    // No continue here, so a spot too close to the player is still rejected, but
                    // the tile-name test below also runs.
                    if (currentDiff < 4)
                    {
                        valid = false;
                    }

                    string name = trialTile.name;
                    // A tile counts as floor if it is the level's floor tile or its name starts
                    // with "floor".
                    if (name != floorTile.name && name.Substring(0, 5) != "floor")
                    {
                        valid = false;
                        continue;
                    }
                }

                // If all 100 attempts fail, the last tried position is used anyway.
                enemyPos.Add(trialPos);
                GameObject enemyObject = Instantiate(prefab, trialPos, Quaternion.identity);
                enemies.Add(enemyObject);
                enemyObject.transform.SetParent(transform);
                // Runs alongside this coroutine, so several enemies can be fading in at once.
                StartCoroutine(spawnWaveEnemy(enemyObject));
                yield return new WaitForSeconds(.4f);
            }
        }
        spawningWave = false;
    }
    /// <summary>
    /// Spawn presentation for a wave enemy. It holds the enemy still, hides all its sprites, shows
    /// the spawn effect and plays a sound, then shows the sprites after half a second and aggroes
    /// the enemy half a second after that.
    /// </summary>
    protected IEnumerator spawnWaveEnemy(GameObject enemyObject)
    {
        SpriteRenderer enemy = enemyObject.GetComponent<SpriteRenderer>();
        enemy.GetComponent<Enemy>().immobilize(1f);

        Color color = enemy.color;
        color.a = 0;
        enemy.color = color;

        // GetComponentsInChildren also returns the root's own SpriteRenderer, so child sprites and
        // the root are all hidden.
        foreach (SpriteRenderer enemyRend in enemyObject.GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            Color childColor = enemyRend.color;
            childColor.a = 0;
            enemyRend.color = childColor;
        }

        GameObject spawnEffect = Instantiate(LevelInfo.Instance.spawnEffectPrefab, enemy.transform.position, Quaternion.identity);
        SoundManager.Instance.playSound(SoundManager.Sound.blink);

        // Realtime waits run on unscaled time, so the fade-in lasts the same whatever
        // Time.timeScale is.
        yield return new WaitForSecondsRealtime(.5f);

        Destroy(spawnEffect);

        color.a = 1;
        enemy.color = color;
        foreach (SpriteRenderer enemyRend in enemyObject.GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            Color childColor = enemyRend.color;
            childColor.a = 1;
            enemyRend.color = childColor;
        }

        yield return new WaitForSecondsRealtime(.5f);

        enemy.GetComponent<Enemy>().gainAggro();
    }

    /// <summary>
    /// Invoked by name from Update one second after the last enemy is gone.
    /// </summary>
    private void clear()
    {
        roomManager.changeState("IDLE");
        LevelInfo.Instance.clearRoom();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The fight starts only on the player's first entry into a room still in the NEVER state,
        // and never in the entry room.
        if (collision.gameObject.tag == "Player" && roomManager.getState() == "NEVER" && !started && !roomManager.getIsEntry())
        {
            roomManager.changeState("ACTIVE");
        }
    }

    /// <summary>
    /// The ACTIVE state marks the room started and, only the first time, fills it. INACTIVE and
    /// IDLE switch the lights of light barrels off and on.
    /// </summary>
    public override void changeState(string newState)
    {
        if (newState == "ACTIVE" && !started)
        {
            started = true;
        }
        if (newState == "ACTIVE" && !generated)
        {
            generated = true;
            // The order matters: explosive barrels keep clear of barrelPos, and enemies keep clear
            // of both barrel lists and of each other.
            spawnBarrels();
            spawnExplBarrels();
            spawnEnemies();
        }
        if (newState == "INACTIVE")
        {
            // turn off barrel lights
            foreach (GameObject barrel in barrels)
            {
                if (barrel == null) continue;
                // Only barrels whose name starts with "Bar" have their light turned off or on; the
                // others are skipped.
                if (barrel.name.Substring(0, 3) != "Bar") continue;
                barrel.GetComponentInChildren(typeof(UnityEngine.Experimental.Rendering.Universal.Light2D)).gameObject.SetActive(false);
            }
        }
        else if (newState == "IDLE")
        {
            // bring back barrel lights
            foreach (GameObject barrel in barrels)
            {
                if (barrel == null) continue;
                if (barrel.name.Substring(0, 3) != "Bar") continue;
                // The true argument lets the search find the Light2D that was turned off under
                // INACTIVE; without it, inactive children are skipped.
                barrel.GetComponentInChildren(typeof(UnityEngine.Experimental.Rendering.Universal.Light2D), true).gameObject.SetActive(true);
            }
        }
    }

    public bool getStarted()
    {
        return started;
    }


    /// <summary>
    /// Fills the room budget once. A random prefab is accepted when it still fits. Example with a
    /// budget of 100: picks of 30, 30 and 30 make 90, a further 30 is rejected, and a 10 brings the
    /// total to 100, which ends the loop. The 100-draw cap stops it when nothing fits.
    /// </summary>
    private void spawnEnemies()
    {
        GameObject[] enemyPrefabs = LevelInfo.Instance.getEnemyPrefabs();

        float diffCounter = 0;
        int enemyCounter = 0;
        int enemyMax = 100;
        while (diffCounter < maxDifficulty && enemyCounter < enemyMax)
        {
            enemyCounter++;
            GameObject prefab = enemyPrefabs[Random.Range(0, enemyPrefabs.Length)];
            float enemyDifficulty = prefab.GetComponent<Enemy>().Difficulty;
            if (enemyDifficulty + diffCounter <= maxDifficulty)
            {
                diffCounter += enemyDifficulty;
                bool valid = false;
                int placementAttempts = 100;
                int currentAttempts = 0;
                Vector2 trialPos = new Vector2(0, 0);
                Vector2 playerPos = player.position;
                float currentDiff = 0;
                while (!valid && currentAttempts < placementAttempts)
                {
                    currentAttempts++;
                    valid = true;

                    trialPos.x = (int)Random.Range(xMin + 1, xMax - 1) + transform.position.x;
                    trialPos.y = (int)Random.Range(yMin + 1, yMax - 1) + transform.position.y;

                    trialPos = new Vector2(trialPos.x, trialPos.y);
                    trialPos += new Vector2(0.5f, 0.5f);

                    Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
                    Tile trialTile = tilemap.GetTile<Tile>(tilemap.WorldToCell(trialPos));

                    currentDiff = (trialPos - playerPos).magnitude;
                    if (trialTile == null)
                    {
                        valid = false;
                        continue;
                    }

                    if (currentDiff < 4)
                    {
                        valid = false;
                    }

                    string name = trialTile.name;
                    if (name != floorTile.name && name.Substring(0, 5) != "floor")
                    {
                        valid = false;
                        continue;
                    }

                    // Enemies keep 1 unit from each other and from both kinds of barrel, and 4
                    // units from the player.
                    foreach (Vector2 occupyPos in enemyPos)
                    {
                        if ((trialPos - occupyPos).magnitude < 1)
                        {
                            valid = false;
                            break;
                        }
                    }

                    foreach (Vector2 occupyPos in barrelPos)
                    {
                        if ((trialPos - occupyPos).magnitude < 1)
                        {
                            valid = false;
                            break;
                        }
                    }

                    foreach (Vector2 occupyPos in explBarrelPos)
                    {
                        if ((trialPos - occupyPos).magnitude < 1)
                        {
                            valid = false;
                            break;
                        }
                    }
                }

                // As in the wave code, the last tried spot is used if no attempt succeeded.
                enemyPos.Add(trialPos);
                GameObject enemyObject = Instantiate(prefab, trialPos, Quaternion.identity);
                enemies.Add(enemyObject);
                enemyObject.transform.SetParent(transform);
            }
        }
    }

    /// <summary>
    /// Places numBarrels plain barrels and then numLightBarrels light ones in one loop, spaced at
    /// least 1 unit apart on floor tiles.
    /// </summary>
    private void spawnBarrels()
    {
        for (int i = 0; i < (numBarrels + numLightBarrels); i++)
        {
            bool valid = false;
            int placementAttempts = 100;
            int currentAttempts = 0;
            Vector2 trialPos = new Vector2(0, 0);
            while (!valid && currentAttempts < placementAttempts)
            {
                currentAttempts++;
                valid = true;
                float trialXPos = (int)Random.Range(xMin, xMax) + transform.position.x;
                float trialYPos = (int)Random.Range(yMin, yMax) + transform.position.y;

                trialPos = new Vector2(trialXPos, trialYPos);

                Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
                Tile trialTile = tilemap.GetTile<Tile>(tilemap.WorldToCell(trialPos));

                if (trialTile == null)
                {
                    valid = false;
                    continue;
                }

                // Compared before the half-unit shift, so this only catches a player standing
                // exactly on the sampled tile corner.
                if (trialPos == player.position)
                {
                    valid = false;
                }

                trialPos += new Vector2(0.5f, 0.5f);

                string name = trialTile.name;
                if (name != floorTile.name && name.Substring(0, 5) != "floor")
                {
                    valid = false;
                    continue;
                }

                foreach (Vector2 occupyPos in barrelPos)
                {
                    if ((trialPos - occupyPos).magnitude < 1)
                    {
                        valid = false;
                        break;
                    }
                }
            }

            barrelPos.Add(trialPos);

            GameObject barrelObject = null;

            // Indices past numBarrels are the light barrels. Example: 3 plain and 2 light give i =
            // 3 and i = 4 as light.
            if (i >= numBarrels)
            {
                int lightIndex = Random.Range(0, LevelInfo.Instance.lightBarrelPrefabs.Length);
                barrelObject = Instantiate(LevelInfo.Instance.lightBarrelPrefabs[lightIndex], trialPos, Quaternion.identity);
            }
            else
            {
                int index = Random.Range(0, LevelInfo.Instance.barrelPrefabs.Length);
                barrelObject = Instantiate(LevelInfo.Instance.barrelPrefabs[index], trialPos, Quaternion.identity);
            }
            barrels.Add(barrelObject);
            barrelObject.transform.SetParent(transform);
        }
    }

    /// <summary>
    /// Places explosive barrels on floor tiles, at least 1 unit from every barrel and from each
    /// other, using the prefab assigned in the inspector.
    /// </summary>
    private void spawnExplBarrels()
    {
        for (int i = 0; i < numExplBarrels; i++)
        {
            bool valid = false;
            int placementAttempts = 100;
            int currentAttempts = 0;
            Vector2 trialPos = new Vector2(0, 0);
            while (!valid && currentAttempts < placementAttempts)
            {
                currentAttempts++;
                valid = true;
                float trialXPos = (int)Random.Range(xMin, xMax) + transform.position.x;
                float trialYPos = (int)Random.Range(yMin, yMax) + transform.position.y;

                trialPos = new Vector2(trialXPos, trialYPos);

                Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
                Tile trialTile = tilemap.GetTile<Tile>(tilemap.WorldToCell(trialPos));

                if (trialTile == null)
                {
                    valid = false;
                    continue;
                }

                if (trialPos == player.position)
                {
                    valid = false;
                }

                string name = trialTile.name;
                if (name != floorTile.name && name.Substring(0, 5) != "floor")
                {
                    valid = false;
                    continue;
                }

                // The shift comes after the tile check here, so the tile lookup uses the cell
                // corner and the stored position is the cell centre.
                trialPos += new Vector2(0.5f, 0.5f);

                foreach (Vector2 occupyPos in barrelPos)
                {
                    if ((trialPos - occupyPos).magnitude < 1)
                    {
                        valid = false;
                        break;
                    }
                }

                foreach (Vector2 occupyPos in explBarrelPos)
                {
                    if ((trialPos - occupyPos).magnitude < 1)
                    {
                        valid = false;
                        break;
                    }
                }
            }

            explBarrelPos.Add(trialPos);

            GameObject barrelObject = Instantiate(explBarrelPrefab, trialPos, Quaternion.identity);
            explBarrels.Add(barrelObject);
            barrelObject.transform.SetParent(transform);
        }
    }

    /// <summary>
    /// The remove methods keep these lists current, so the counts and the clear check track
    /// destroyed objects.
    /// </summary>
    public void removeBarrel(GameObject barrel)
    {
        this.barrels.Remove(barrel);
    }

    public void removeExplBarrel(GameObject explBarrel)
    {
        this.explBarrels.Remove(explBarrel);
    }

    public void removeEnemy(GameObject enemy)
    {
        this.enemies.Remove(enemy);
    }

    /// <summary>
    /// Picks a random floor tile for the exit, with up to 1000 tries and no check against barrels
    /// or enemies. It spawns the exit prefab there and marks the minimap, returning the uncentred
    /// position.
    /// </summary>
    public override Vector2 spawnExit(Tile exitTile, Tile exitMinimapTile)
    {
        bool valid = false;
        Vector2 trialPos = new Vector2(0, 0);
        Tilemap minimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
        int placementAttempts = 1000;
        int currentAttempts = 0;
        while (!valid && currentAttempts < placementAttempts)
        {
            currentAttempts++;
            valid = true;
            float trialXPos = (int)Random.Range(xMin, xMax) + transform.position.x;
            float trialYPos = (int)Random.Range(yMin, yMax) + transform.position.y;
            trialPos = new Vector2(trialXPos, trialYPos);

            Tile trialTile = tilemap.GetTile<Tile>(tilemap.WorldToCell(trialPos));
            if (trialTile == null)
            {
                valid = false;
                continue;
            }
            string name = trialTile.name;
            if (name != floorTile.name && name.Substring(0, 5) != "floor")
            {
                valid = false;
                continue;
            }
        }

        // If no floor tile was found, the message is logged and the exit is still placed at the
        // last tried spot.
        if (!valid)
        {
            Debug.Log("exit tile failed to be created.");
        }

        // CellToWorld gives the cell corner, so half a unit is added to centre the prefab; the
        // minimap and the return value use the raw trial position.
        GameObject spawnedTile = Instantiate(LevelInfo.Instance.exitTilePrefab, tilemap.CellToWorld(tilemap.WorldToCell(trialPos)) + new Vector3(.5f, .5f, 0), Quaternion.identity);
        minimap.SetTile(minimap.WorldToCell(trialPos), exitMinimapTile);
        return trialPos;
    }

    /// <summary>
    /// Calls dropAggro on every enemy still in the list.
    /// </summary>
    public void dropAggro()
    {
        foreach (GameObject enemy in enemies)
        {
            enemy.GetComponent<Enemy>().dropAggro();
        }
    }

    /// <summary>
    /// Returns the live list, so callers see later spawns and removals.
    /// </summary>
    public List<GameObject> getEnemies()
    {
        return enemies;
    }
}
