using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every enemy. States are strings: PATROL until the player is seen (or timeUntilAlert
/// passes), ALERT while it stands and faces the player, then CHASE. The ind* values are this
/// enemy's multipliers of the level's enemy values.
/// </summary>
public abstract class Enemy : MonoBehaviour
{
    protected string weaponName;
    protected int indHealth;
    protected float indSpeed = 1f;
    protected float indFireRate = 1f;
    protected float indBulletSpeed = 1f;
    protected float indSpread = 1f;
    protected float indSight = 1f;

    protected int health;
    protected string state;
    protected float angle;
    protected Vector2 lookDir;
    protected Vector2 playerPos;
    protected float nextFireTime;
    protected float patrolTime;
    protected Vector2 patrolDir;
    protected float nextAlertTime;
    /// <summary>
    /// Seconds an alerted enemy stands before it chases.
    /// </summary>
    protected float alertTime = 1f;
    /// <summary>
    /// The time at which a patrolling enemy is alerted even without seeing the player.
    /// </summary>
    protected float timeUntilAlert;
    private float maxPatrolTime = 10f;
    protected float faceDir;
    protected float enemySight;
    protected bool mobile = true;
    protected float nextMobile;
    /// <summary>
    /// Set while dying and during the short stun of a hit; the enemy does nothing meanwhile.
    /// </summary>
    protected bool dying;

    protected float nextPathUpdate;
    /// <summary>
    /// Paths to the player are planned this many times a second.
    /// </summary>
    protected float pathUpdateSpeed = 2f;
    protected List<Vector2> path = new List<Vector2>();
    protected int currNode;
    /// <summary>
    /// The last speeds while moving, newest first; -1 marks a slot with no sample yet.
    /// </summary>
    protected float[] speedHistory = new float[10];

    protected LevelInfo levelInfo;
    protected BulletPool bulletPool;
    protected Rigidbody2D enemy;
    protected Transform aimObject;
    protected Transform player;
    protected Animator animator;
    protected Animator blasterAnimator;
    public GameObject blasterEffectPrefab;
    public GameObject alertEffectPrefab;

    /// <summary>
    /// Drops of this enemy; when empty, LevelInfo's item drops are rolled instead.
    /// </summary>
    [SerializeField] private LevelInfo.ItemDrop[] drops = new LevelInfo.ItemDrop[0];

    /// <summary>
    /// Read from prefabs by BattleGround to fill a room's difficulty budget.
    /// </summary>
    [field: SerializeField] public float Difficulty { get; private set; }

    protected abstract void setIndValues();

    void Start()
    {
        // Lets sight raycasts start inside the enemy's own collider without hitting it.
        Physics2D.queriesStartInColliders = false;
        bulletPool = BulletPool.Instance;
        levelInfo = LevelInfo.Instance;
        enemy = GetComponent<Rigidbody2D>();
        aimObject = enemy.transform.Find("FireObject");
        player = GameObject.FindGameObjectWithTag("Player").transform;
        enemySight = levelInfo.getEnemySight();
        setIndValues();
        health = indHealth;
        animator = GetComponent<Animator>();
        faceDir = 3f;
        changeFaceDir(90);
        patrolDir = new Vector2(0, 0);
        state = "PATROL";
        timeUntilAlert = Time.time + maxPatrolTime;

        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();

        for (int i = 0; i < speedHistory.Length; i++) {
            speedHistory[i] = -1;
        }
    }

    void Update()
    {
        if (levelInfo.getPaused() || dying) {
            return;
        }

        // While immobile the enemy waits; on becoming mobile it rebuilds its path to the player
        // first.
        if (!mobile) {
            if (Time.time > nextMobile) {
                mobile = true;
                nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos);
                currNode = 0;
            } else {
                animator.SetFloat("speed", 0);
                return;
            }
        }

        if (Time.time > timeUntilAlert && state == "PATROL") {
            alert();
        }

        // Same uneven dead zones as Boss: x counts above 0.5 of the normalised velocity, y above
        // 0.1.
        if (Mathf.Abs(enemy.velocity.normalized.x) <= 0.5) {
            animator.SetFloat("moveX", 0);
        } else {
            if (enemy.velocity.normalized.x > 0) {
                animator.SetFloat("moveX", 1);
            }
            if (enemy.velocity.normalized.x < 0) {
                animator.SetFloat("moveX", -1);
            }
        }

        if (Mathf.Abs(enemy.velocity.normalized.y) <= 0.1) {
            animator.SetFloat("moveY", 0);
        } else {
            if (enemy.velocity.normalized.y > 0) {
                animator.SetFloat("moveY", 1);
            }
            if (enemy.velocity.normalized.y < 0) {
                animator.SetFloat("moveY", -1);
            }
        }

        animator.SetFloat("faceDir", faceDir);
        animator.SetFloat("speed", Mathf.Abs(enemy.velocity.magnitude));
    }

    private void FixedUpdate()
    {
        if (levelInfo.getPaused() || dying || !mobile) {
            return;
        }

        playerPos = player.position;
        lookDir = playerPos - enemy.position;
        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;

        // Unlimited-range ray towards the player; behaviours check whether the first hit is the
        // player.
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir, Mathf.Infinity);

        if (state == "PATROL") {
            patrolAction(sight);
        } else if (state == "ALERT") {
            alertAction(sight);
        } else if (state == "CHASE") {
            chaseAction(sight);
        }
    }

    /// <summary>
    /// Goes to ALERT with the alert mark over the enemy for a second.
    /// </summary>
    private void alert() {
        state = "ALERT";
        nextAlertTime = alertTime + Time.time;

        GameObject alertEffect = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
        alertEffect.transform.SetParent(transform);
        alertEffect.transform.position = alertEffect.transform.position + new Vector3(0, 1, 0);
        Destroy(alertEffect, 1f);
    }

    protected virtual void patrolAction(RaycastHit2D sight) {
        if (sight.collider != null && sight.collider.gameObject.tag == "Player" && sight.distance <= enemySight * indSight) {
            alert();
        }
    }

    protected virtual void alertAction(RaycastHit2D sight) {
        changeFaceDir(angle);

        enemy.velocity = new Vector2(0, 0);
        if (Time.time > nextAlertTime) {
            state = "CHASE";
        }
    }

    protected virtual void chaseAction(RaycastHit2D sight) {
        changeFaceDir(angle);
        if (Time.time >= nextFireTime && sight.collider != null && sight.collider.gameObject.tag == "Player") {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }

        move();
    }

    /// <summary>
    /// Walks the path to the player, planned again every 1 / pathUpdateSpeed seconds. Past the
    /// path's end, or with no path (no grid, or the player off it), it heads straight for the
    /// player.
    /// </summary>
    protected void move() {
        if (Time.time > nextPathUpdate) {
            nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
            path = Pathfinding.Instance.findVectorPath(enemy.position, playerPos);
            currNode = 0;
        }

        float speed = indSpeed * levelInfo.getEnemySpeed() * Time.deltaTime;

        // A full history of speeds under a fifth of the walking speed means something the grid
        // does not hold (a barrel, another enemy) blocks the way, so the path is planned again
        // from here.
        for (int i = speedHistory.Length - 1; i > 0; i--) {
            speedHistory[i] = speedHistory[i - 1];
        }
        speedHistory[0] = enemy.velocity.magnitude;
        bool stuck = true;
        foreach (float pastSpeed in speedHistory) {
            if (pastSpeed < 0 || pastSpeed >= speed * 0.2f) {
                stuck = false;
            }
        }
        if (stuck) {
            for (int i = 0; i < speedHistory.Length; i++) {
                speedHistory[i] = -1;
            }
            nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
            path = Pathfinding.Instance.findVectorPath(enemy.position, playerPos);
            currNode = 0;
        }

        // Nodes within one step are passed, so the enemy never overshoots a node.
        while (currNode < path.Count && (path[currNode] - enemy.position).magnitude <= speed * Time.deltaTime) {
            currNode++;
        }
        Vector2 target = currNode < path.Count ? path[currNode] : playerPos;
        enemy.velocity = (target - enemy.position).normalized * speed;
    }

    protected virtual void shoot() {
        float tempSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float spreadAngle = (Random.value - 0.5f) * tempSpread * 90;
        Quaternion bulletRotation = Quaternion.Euler(aimObject.eulerAngles + new Vector3(0, 0, spreadAngle));
        bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, bulletRotation);
        GameObject effect = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        effect.transform.Rotate(new Vector3(0, 0, 90));
        effect.transform.position = effect.transform.position + effect.transform.up * -0.1f + effect.transform.right * 0.2f;
        Destroy(effect, 0.15f);
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }

    protected virtual void changeFaceDir(float angle) {
        // The gun is put in front of or behind the sprite on z depending on facing.
        if (Mathf.Abs(angle) < 90) {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1f);
        } else {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1f);
        }

        // Mirrors the gun horizontally when facing the left half.
        if (angle < 0 && angle > -180) {
            aimObject.localScale = new Vector3(1f, 1f, 1f);
        } else {
            aimObject.localScale = new Vector3(-1f, 1f, 1f);
        }

        if (angle > 30) {
            //Back
            faceDir = 0.5f;
        } else if (Mathf.Abs(angle) <= 30) {
            //Back Side
            faceDir = 1f;
        } else if (angle > -90) {
            //Side
            faceDir = 1.5f;
        } else if (angle > -150) {
            //Front Side
            faceDir = 2f;
        } else if (angle > -210) {
            //Front
            faceDir = 3f;
        } else {
            //Back
            faceDir = 0f;
        }

        // Rotates the gun around the body by the difference from its current angle so it ends at
        // the target angle.
        aimObject.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject.eulerAngles.z);
    }

    public virtual void getHit(int amount = 1, bool byPlayer = true) {
        if (health <= 0) {
            return;
        }
        health -= amount;
        if (amount > 0) {
            // A hit briefly stuns by setting dying, cleared by stopDying.
            dying = true;

            if (byPlayer) {
                // A patrolling enemy hit by the player is alerted at once.
                if (state == "PATROL") {
                    alert();
                }
                nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos);
                currNode = 0;
            }

            if (faceDir <= 0.5) {
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }

            if (health <= 0) {
                animator.Play("st_dying");
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                levelInfo.restoreForce(10f);
                PlayerStats.Instance.increaseEssence(5);
                if (byPlayer && Random.value < PlayerStats.Instance.LifestealChance) {
                    levelInfo.getHealed(1);
                }
                levelInfo.rollForDrop(transform.position, drops);
                // Enemies outside a battle room (the tutorial's) have no BattleGround to leave.
                if (transform.parent != null && transform.parent.GetComponent<BattleGround>() != null) {
                    transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject);
                }
                foreach (CircleCollider2D collider in GetComponents<CircleCollider2D>()) {
                    collider.enabled = false;
                }
                foreach (BoxCollider2D collider in GetComponents<BoxCollider2D>()) {
                    collider.enabled = false;
                }
                // A pending stopDying or burst would bring the enemy back to life during the
                // 0.8s death animation.
                CancelInvoke();
                StopAllCoroutines();
                Destroy(gameObject, 0.8f);
            } else {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
                Invoke("flipBack", 0.5f);
                Invoke("stopDying", 0.2f);
                animator.Play("st_hurt");
            }
        }
    }

    void flipBack() {
        enemy.GetComponent<SpriteRenderer>().flipX = false;
    }

    void stopDying() {
        dying = false;
    }

    public virtual void knockback(Vector2 force) {
        enemy.velocity += force;
    }

    public virtual void dropAggro() {
        state = "PATROL";
        timeUntilAlert = Time.time + maxPatrolTime;
        enemy.velocity = new Vector2(0, 0);
    }

    public void gainAggro() {
        alert();
    }

    public void immobilize(float time) {
        mobile = false;
        nextMobile = Time.time + time;
    }

    /// <summary>
    /// True when the OneKill skill is unlocked and one critical hit would kill this enemy.
    /// </summary>
    public bool inOneKillRange() {
        return PlayerStats.Instance.OneKillEnabled && health <= (int)(PlayerStats.Instance.CriticalDamage * PlayerStats.Instance.DamageMultiplier);
    }
}
