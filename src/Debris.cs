using UnityEngine;

/// <summary>
/// A loose piece that explosions throw around.
/// </summary>
public class Debris : MonoBehaviour
{
    public void activate(Vector2 velocity)
    {
        GetComponent<Rigidbody2D>().velocity = velocity;
    }
}
