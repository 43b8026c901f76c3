/*
 * Base for breakable props: getHit counts health down, and at zero the prop leaves its
 * BattleGround, is destroyed and plays a random break sound. Fast collisions turn speed into
 * damage, and a prop touching the Map within 0.3 seconds of Start is destroyed because valid is
 * still false. Subclasses set their own health in setIndValues, and mobile, toggled by immobilize
 * and forcePush, lets them pause their own movement.
 */
using UnityEngine;

public abstract class Object : MonoBehaviour
{
    protected int health = 6;
    public bool mobile= true;
    protected bool valid;
    protected bool destroyed;
    [SerializeField] protected bool invincible;

    public SoundManager.Sound[] breakSounds;
    public GameObject[] brokenPrefabs;

    protected abstract void setIndValues();

    void Start()
    {
        Invoke("makeValid", 0.3f);
        setIndValues();
    }
    private void makeValid()
    {
        valid = true;
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        onCollision(collision);
    }

    protected virtual void onCollision(Collision2D collision)
    {
        float vel = GetComponent<Rigidbody2D>().velocity.magnitude;
        // Below 6 there is no impact damage. Against non-enemy targets the damage is (int)(vel/10)
        // times health, so speed 8 deals 0 and speed 12 deals the full health.
        if (vel > 6)
        {
            if (collision.gameObject.tag == "Enemy")
            {
                // Hitting an enemy passes the prop's remaining health to it as damage, then spends
                // all of that health on the prop itself.
                collision.gameObject.GetComponent<Enemy>().getHit(health, true);
                getHit(health, GetComponent<Rigidbody2D>().velocity);
            } else
            {
                getHit((int)(vel / 10f) * health, GetComponent<Rigidbody2D>().velocity);
            }          
        }
        if (collision.gameObject.tag == "Projectile" || collision.gameObject.tag == "EnemyProjectile")
        {

        }
        else if (collision.gameObject.tag == "Map")
        {
            if (!valid)
            {
                Destroy(gameObject);
            }
        }
    }

    public virtual void getHit(int amount = 1)
    {
        if (invincible || destroyed)
        {
            return;
        }
        health -= amount;
        if (health <= 0)
        {
            if (transform.parent.GetComponent<BattleGround>() != null)
            {
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            }
            Destroy(gameObject);
            // Destroy takes effect at the end of the frame, so transform.position can still be
            // read here.
            SoundManager.Instance.playSound(breakSounds[Random.Range(0, breakSounds.Length)], transform.position);
        }

    }

    public virtual void getHit(int amount, Vector2 velocity)
    {
        getHit(amount);
        GetComponent<Rigidbody2D>().velocity = velocity * 0.5f;
    }

    /// <summary>
    /// Called by subclasses. It spawns one random broken prefab, flings each piece with a random
    /// share of the impact velocity plus half the body's own, and then removes one random piece.
    /// For an impact of (6,0), horizontal speeds fall between -4 and 12.
    /// </summary>
    protected virtual void destroySequence(Vector2 velocity)
    {
        if (brokenPrefabs.Length == 0 || destroyed) { return; }
        destroyed = true;
        int index = Random.Range(0, brokenPrefabs.Length);
        GameObject broken = Instantiate(brokenPrefabs[index], transform.position, transform.rotation);
        Vector2 vel = GetComponent<Rigidbody2D>().velocity;
        foreach (Transform child in broken.transform)
        {
            float horVel = Random.Range(-velocity.x/1.5f, velocity.x*2f);
            float verVel = Random.Range(-velocity.y/1.5f, velocity.y*2f);
            child.GetComponent<Rigidbody2D>().velocity = new Vector2(horVel, verVel) + vel*0.5f;
            float aVel = Random.Range(-velocity.magnitude, velocity.magnitude);
            child.GetComponent<Rigidbody2D>().angularVelocity = aVel * 10f;
        }
        int childIndex = Random.Range(0, broken.transform.childCount);
        Destroy(broken.transform.GetChild(childIndex).gameObject);
    }


    public void setInvincibility(bool invinc)
    {
        invincible = invinc;
    }

    public void immobilize(float time = 1f)
    {
        mobile = false;
        Invoke("makeMobile", time);
    }

    public void forcePush(Vector2 velocity)
    {
        // This cancels a pending makeMobile, so the 1-second immobilize starts over.
        CancelInvoke("makeMobile");
        immobilize(1);
        GetComponent<Rigidbody2D>().velocity = velocity;
    }

    public void makeMobile()
    {
        mobile = true;
    }
}
