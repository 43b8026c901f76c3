/*
 * Base for boss enemies. A state string picks ALERT, which stands still facing the player until
 * nextAlertTime, or DEFAULT, which fires when the sight ray reaches the player and then moves.
 * Start sets up references and begins in ALERT. Update handles the immobile wait and the animator
 * parameters, while FixedUpdate aims at the player, casts a sight ray and passes it to
 * doBehaviour, which subclasses can extend. Nothing past the mobility check runs before
 * BossManager reports that the fight has started. On death the boss gives 100 force and essence
 * and is destroyed after 0.8 s.
 */
using UnityEngine;

public abstract class Boss : Enemy
{
    protected float[] actionChangeLimits = { 10, 15 };
    protected float nextActionChange;

    protected abstract void changeAction(string newState); 

    protected override void setIndValues() {
    }

    void Start()
    {
        // Raycasts that start inside a collider then ignore it, so the sight ray cast from the
        // boss's own position does not hit the boss.
        Physics2D.queriesStartInColliders = false;
        bulletPool = BulletPool.Instance;
        levelInfo = LevelInfo.Instance;
        enemy = GetComponent<Rigidbody2D>();
        aimObject = enemy.transform.Find("FireObject");
        player = GameObject.FindGameObjectWithTag("Player").transform;
        enemySight = levelInfo.getEnemySight();
        setIndValues();
        animator = GetComponent<Animator>();
        faceDir = 3f;
        changeFaceDir(90);
        patrolDir = new Vector2(0, 0);
        state = "ALERT";

        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();

        for (int i = 0; i < speedHistory.Length; i++) {
            speedHistory[i] = -1;
        }
    }

    protected virtual void defaultAction(RaycastHit2D sight) {
        if (Time.time >= nextFireTime && sight.collider != null && sight.collider.gameObject.tag == "Player") {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }

        move();
    }

    protected override void alertAction(RaycastHit2D sight) {
        changeFaceDir(angle);

        enemy.velocity = new Vector2(0, 0);
        if (Time.time > nextAlertTime) {
            state = "DEFAULT";
        }
    }

    void Update()
    {
        if (levelInfo.getPaused() || dying) {
            return;
        }

        // While immobile, the boss idles with speed 0 until nextMobile. It then gets a fresh path
        // to the last known player position and starts at the path's first node.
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

        // This check comes after the mobility wait, so the boss can become mobile before the fight
        // starts but does nothing else.
        if (!BossManager.Instance.started)
        {
            return;
        }
        // A boss still in PATROL after timeUntilAlert is forced into ALERT and shows the
        // one-second marker.
        if (Time.time > timeUntilAlert && state == "PATROL") {
            state = "ALERT";
            nextAlertTime = alertTime + Time.time;

            GameObject alertEffect = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            alertEffect.transform.SetParent(transform);
            alertEffect.transform.position = alertEffect.transform.position + new Vector3(0, 1, 0);
            Destroy(alertEffect, 1f);
        }


        // Animator directions snap to -1, 0 or 1, with a wider dead zone on x (0.5) than on y
        // (0.1). For example, heading (0.4, 0.9) gives moveX 0 and moveY 1.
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

        if (levelInfo.getPaused()||dying || !mobile) {
            return;
        }

        if (!BossManager.Instance.started) {
            return;
        }

        playerPos = player.position;
        lookDir = playerPos - enemy.position;
        // Subtracting 90 makes 0 mean straight up: a player directly to the right gives -90, and
        // one directly below gives -180.
        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;

        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir, Mathf.Infinity);

        doBehaviour(sight);
    }

    protected virtual void doBehaviour(RaycastHit2D sight) {
        if (state == "ALERT") {
            alertAction(sight);
        } else if (state == "DEFAULT") {
            defaultAction(sight);
        }
    }

    /// <summary>
    /// Losing aggro holds the boss in ALERT for 2 s, after which alertAction returns it to DEFAULT.
    /// </summary>
    public override void dropAggro() {
        state = "ALERT";
        nextAlertTime = Time.time + 2f;
    }

    public void setHealth(int newHealth) {
        health = newHealth;
    }

    public override void knockback(Vector2 force) { }

    public override void getHit(int amount = 1, bool byPlayer = true) { 
        // Hits after death are ignored, and only a positive amount is reported or can kill.
        if (health <= 0) {
            return;
        }
        health -= amount;
        if (amount > 0) {
            BossManager.Instance.setEnemyHealth(health);
            if (byPlayer) {
                nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos);
                currNode = 0;
            }
            if (health <= 0) {
                dying = true;
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                levelInfo.restoreForce(100f);
                PlayerStats.Instance.increaseEssence(100);
                // Disabling the colliders and despawning enemy bullets stops further hits while
                // the 0.8 s dying animation plays.
                foreach (CircleCollider2D collider in GetComponents<CircleCollider2D>()) {
                    collider.enabled = false;
                }
                foreach (BoxCollider2D collider in GetComponents<BoxCollider2D>()) {
                    collider.enabled = false;
                }
                CancelInvoke();
                StopAllCoroutines();
                BulletPool.Instance.despawnAll("EnemyBullet");
                Destroy(gameObject, 0.8f);
                animator.Play("st_dying");
            } else {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
            }
        }
    }
}
