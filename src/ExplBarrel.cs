/*
 * Barrel that explodes once, either when hit or when it strikes something after moving faster than
 * 7 units per second. explode hides it, plays effects and schedules scanHits 0.2 seconds later.
 * scanHits damages or pushes everything within radius 2, leaves a random soot prefab and destroys
 * the barrel. The exploded flag blocks any second explosion from repeated hits.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplBarrel : Object
{
    public GameObject[] sootPrefabs;
    /// <summary>
    /// Holds the speed from the most recent frame, so a collision is judged by the speed before the
    /// impact changed it.
    /// </summary>
    private float prevSpeed;
    [SerializeField] protected GameObject explosionPrefab;

    private bool exploded = false;

    private void Update()
    {
        prevSpeed = transform.GetComponent<Rigidbody2D>().velocity.magnitude;
    }
    protected override void setIndValues()
    {
        health = 1;
    }
    /// <summary>
    /// Replaces the base collision damage: the barrel takes no gradual damage and either explodes
    /// or ignores the hit.
    /// </summary>
    protected override void onCollision(Collision2D collision)
    {
        if (prevSpeed > 7)
        {
            explode();
        }
    }
    public override void getHit(int amount = 1)
    {
        if (invincible)
        {
            return;
        }
        explode();
    }
    protected virtual void explode()
    {
        if (invincible)
        {
            return;
        }
        if (!exploded)
        {
            exploded = true;
        } else
        {
            return;
        }
        ScreenShake.Instance.shake(6, 0.3f);
        // Unregisters the barrel from a BattleGround parent, if there is one, before it
        // disappears.
        if (transform.parent.GetComponent<BattleGround>() != null)
        {
            transform.parent.GetComponent<BattleGround>().removeExplBarrel(gameObject);
        }
        gameObject.SetActive(false);
        SoundManager.Instance.playSound(SoundManager.Sound.explosion, transform.position);
        Invoke("scanHits", 0.2f); 
        GameObject explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
        explosion.transform.position = explosion.transform.position + new Vector3(0, 0.5f, 0);
        Destroy(explosion, 0.6f);
    }
    protected void scanHits()
    {
        List<GameObject> effectedObjs = new List<GameObject>();
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, 2);
        foreach (Collider2D hit in hits)
        {
            // One object may own several colliders, and the list makes sure it is affected only
            // once.
            if (effectedObjs.IndexOf(hit.gameObject) == -1)
            {
                if (hit.gameObject.tag == "Player")
                {
                    hit.gameObject.GetComponent<PlayerController>().getHit();
                    effectedObjs.Add(hit.gameObject);

                }
                else if (hit.gameObject.tag == "Object")
                {
                    if (hit.gameObject != gameObject)
                    {
                        // Knock-back points away from the barrel and shrinks with distance. An
                        // object 0.5 to the right gives dir (-0.5,0), otherDir (-2,0) and a push
                        // of (60,0), while at distance 2 the push falls to zero.
                        Vector2 dir = (transform.position - hit.transform.position);
                        Vector2 otherDir = dir.normalized * 2;
                        hit.gameObject.GetComponent<Object>().getHit(5, (otherDir - dir) * -40f);
                        effectedObjs.Add(hit.gameObject);
                        }
                }
                else if (hit.gameObject.CompareTag("Enemy"))
                {
                    hit.gameObject.GetComponent<Enemy>().getHit(5, true);
                    effectedObjs.Add(hit.gameObject);
                }
                else if (hit.gameObject.CompareTag("Debris"))
                {
                    if (hit.gameObject != gameObject)
                    {
                        Vector2 dir = (transform.position - hit.transform.position);
                        Vector2 otherDir = dir.normalized * 2;
                        hit.gameObject.GetComponent<Debris>().activate((otherDir - dir) * -40f);
                        effectedObjs.Add(hit.gameObject);
                    }
                }
            }
        }
        Instantiate(sootPrefabs[Random.Range(0, sootPrefabs.Length)], transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
