using UnityEngine;

/// <summary>
/// Plain prop (a light barrel too): breaks into its broken pieces when a hit destroys it.
/// </summary>
public class Barrel : Object
{
    protected override void setIndValues()
    {
        health = 6;
    }

    public override void getHit(int amount, Vector2 velocity)
    {
        base.getHit(amount, velocity);
        if (health <= 0)
        {
            destroySequence(velocity);
        }
    }
}
