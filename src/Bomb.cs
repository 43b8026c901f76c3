/*
 * Handles shots for both sides, which are told apart by the object's tag ("Projectile" for the
 * player, "EnemyProjectile" for enemies). Trigger hits deal damage and knockback, roll dodges, or
 * bounce the shot. spawnEffect decides whether the shot goes back to the pool by being
 * deactivated. hitObjects keeps a surviving shot from damaging the same target twice, and the
 * per-shot flags and list are cleared when the shot is deactivated. With the Boomerang relic, a
 * player shot reflects off enemies, walls and objects while bounces stays under three.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bomb : MonoBehaviour
{
    public GameObject hitEffect;
    public bool isCritical;

    private float roll;
    private bool beenDodged;

    /// <summary>
    /// Holds the targets this shot has already damaged. The list is cleared whenever this class
    /// deactivates the shot.
    /// </summary>
    public List<GameObject> hitObjects;

    int bounces = 0;
    private void Start()
    {
        // Rolled here for the first shot, and again in spawnEffect each time the projectile goes
        // back to the pool.
        roll = Random.value;
    }

    private void OnEnable()
    {
        // Each shot the pool hands out starts with no bounces.
        bounces = 0;
    }

    protected virtual void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "Enemy") {
            if (gameObject.tag == "Projectile") {
                // This linear scan makes a shot that stays active after a hit damage each enemy
                // only once.
                bool takeDamage = true;
                foreach (GameObject hit in hitObjects) {
                    if (hit == collision.gameObject) {
                        takeDamage = false;
                    }
                }

                if (takeDamage) {
                    // With one-shot enabled, hitting an enemy that is in its one-kill range turns
                    // the hit into a critical.
                    if (PlayerStats.Instance.OneShotEnabled) {
                        if (collision.gameObject.GetComponent<Enemy>().inOneKillRange()) {
                            isCritical = true;
                        }
                    }

                    if (isCritical) {
                        // Critical damage is CriticalDamage * DamageMultiplier truncated to an
                        // int; for example, 3 * 1.5 = 4.5 becomes 4. A normal hit deals only the
                        // truncated multiplier.
                        collision.gameObject.GetComponent<Enemy>().getHit((int)(PlayerStats.Instance.CriticalDamage * PlayerStats.Instance.DamageMultiplier), true);
                        crit(collision);
                    } else {
                        collision.gameObject.GetComponent<Enemy>().getHit((int)(PlayerStats.Instance.DamageMultiplier), true);
                    }
                    collision.gameObject.GetComponent<Enemy>().knockback(PlayerStats.Instance.Knockback*this.transform.GetComponent<Rigidbody2D>().velocity);
                    hitObjects.Add(collision.gameObject);
                    spawnEffect();
                    if (gameObject.tag == "Projectile" && PlayerStats.Instance.hasItem(ItemManager.RelicType.Boomerang)) {
                        bounce(collision);
                    }
                }
            }
     
        } else if (collision.gameObject.tag == "Player") {
            if (gameObject.tag == "EnemyProjectile") {
                // roll is drawn once per shot, so roll 0.3 against DodgeChance 0.25 hits. A dodged
                // shot keeps flying and calls dodge only the first time it touches the player.
                if (roll >= PlayerStats.Instance.DodgeChance) {
                    collision.gameObject.GetComponent<PlayerController>().getHit();
                    spawnEffect();
                } else {
                    if (!beenDodged) {
                        beenDodged = true;
                        collision.gameObject.GetComponent<PlayerController>().dodge();
                    }
                }
            } 
        } else if (collision.gameObject.tag == "Map" || collision.gameObject.tag == "Corridor") {
            spawnEffect();
            if (gameObject.tag == "Projectile" && PlayerStats.Instance.hasItem(ItemManager.RelicType.Boomerang)) {
                bounce(collision);
                return;
            }
            // A piercing player shot skips pooling in spawnEffect, so a wall must clear its state
            // and deactivate it here.
            if (gameObject.tag == "Projectile" && PlayerStats.Instance.PiercingEnabled) {
                isCritical = false;
                beenDodged = false;
                hitObjects.Clear();
                gameObject.SetActive(false);
            }
        } else if (collision.gameObject.tag == "Object") {
            collision.gameObject.GetComponent<Object>().getHit(1, transform.GetComponent<Rigidbody2D>().velocity);
            if (gameObject.tag == "Projectile" && PlayerStats.Instance.hasItem(ItemManager.RelicType.Boomerang)) {
                bounce(collision);
            }
            spawnEffect();
        } else if (collision.gameObject.tag == "Boss") {
            bool takeDamage = true;
            foreach (GameObject hit in hitObjects) {
                if (hit == collision.gameObject) {
                    takeDamage = false;
                }
            }

            if (takeDamage) {
                if (isCritical) {
                    collision.gameObject.GetComponent<Boss>().getHit((int)(PlayerStats.Instance.CriticalDamage * PlayerStats.Instance.DamageMultiplier), true);
                    crit(collision);
                }
                spawnEffect();
            }
        }
    }

    public virtual void spawnEffect(bool forceDisable = false) {
        GameObject effect = Instantiate(hitEffect, this.transform.position, this.transform.rotation);
        effect.transform.Rotate(new Vector3(0, 0, 90));
        Destroy(effect, 0.4f);
        // The shot stays alive if it is a piercing player shot (unless forceDisable is set) or a
        // boomerang shot with fewer than three bounces. Otherwise its state is reset and it
        // returns to the pool.
        if (!(gameObject.tag == "Projectile" && PlayerStats.Instance.PiercingEnabled && !forceDisable)) {
            if (!(gameObject.tag == "Projectile" && PlayerStats.Instance.hasItem(ItemManager.RelicType.Boomerang) && bounces < 3)) {
                isCritical = false;
                beenDodged = false;
                roll = Random.value;
                hitObjects.Clear();
                gameObject.SetActive(false);
            }
        }
    }

    public void bounce(Collider2D collision) {
        bounces++;
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        // The normal runs from the closest point on the hit collider to the shot's centre. The
        // velocity is mirrored about that normal, and the sprite is turned to face the new
        // heading.
        Vector2 n = (Vector2)transform.position - collision.ClosestPoint((Vector2)transform.position);
        Vector2 v = Vector2.Reflect(rb.velocity, n.normalized);
        rb.velocity = v;
        transform.rotation = Quaternion.LookRotation(Vector3.forward, v);
    }

    public void crit(Collider2D collision) {
        GameObject dodgeText = Instantiate(LevelInfo.Instance.critEffectPrefab);
        dodgeText.transform.SetParent(GameObject.Find("Canvas").transform);
        dodgeText.GetComponent<DodgeText>().setup(collision.transform);
        Destroy(dodgeText, 0.4f);
    }
}
