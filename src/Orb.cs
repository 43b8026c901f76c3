/*
 * Removes the orb the moment it collides with anything.
 */
using UnityEngine;

public class Orb : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        Destroy(gameObject);
    }
}
