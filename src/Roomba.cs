/*
 * Prop that drives back and forth at a random speed between 1 and 5 and breaks in a single hit,
 * spawning broken pieces.
 */
using UnityEngine;

public class Roomba : Object
{

    int dir = 1;
    Rigidbody2D rb;
    float speed;
    protected override void setIndValues()
    {
        health = 1;
        rb = GetComponent<Rigidbody2D>();
        speed = Random.Range(1f, 5f);
        // Children are mirrored once here. The first reversal in FixedUpdate, taken while the
        // Roomba is still at rest, mirrors them back as dir becomes -1.
        foreach (Transform child in transform)
        {
            Vector3 eddy = child.localPosition;
            eddy.x *= -1f;
            child.localPosition = eddy;
        }
    }
    private void FixedUpdate()
    {
        if (!mobile) { return; }
        // A horizontal speed below a third of the target, as after striking a wall, counts as
        // blocked and reverses direction. With a speed of 3, the threshold is 1.
        if (Mathf.Abs(rb.velocity.x) < speed/3f)
        {
            dir *= -1;
            if (dir == -1)
            {
                GetComponent<SpriteRenderer>().flipX = false;
            }
            else
            {
                GetComponent<SpriteRenderer>().flipX = true;
            }
            foreach (Transform child in transform)
            {
                Vector3 eddy = child.localPosition;
                eddy.x *= -1f;
                child.localPosition = eddy;
            }
        }
        rb.velocity = new Vector2(speed, 0) * dir;
    }

    public override void getHit(int amount, Vector2 velocity)
    {
        if (invincible)
        {
            return;
        }
        health -= amount;
        rb.velocity = velocity * 0.5f;
        if (health <= 0)
        {
            if (transform.parent.GetComponent<BattleGround>() != null)
            {
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            }
            destroySequence(velocity);
            Destroy(gameObject);
            SoundManager.Instance.playSound(breakSounds[Random.Range(0, breakSounds.Length)], transform.position);
        }

    }
}
