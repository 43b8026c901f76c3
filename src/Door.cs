/*
 * Shows or hides a door on a state change: only "ACTIVE" makes it opaque and solid; any other
 * state makes it invisible and passable.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public void changeState(string newState)
    {
        SpriteRenderer doorRenderer = GetComponent<SpriteRenderer>();
        Color newColor = doorRenderer.color;

        BoxCollider2D doorCollider = GetComponent<BoxCollider2D>();

        if (newState == "ACTIVE")
        {
            newColor.a = 1f;
            doorCollider.enabled = true;
        }
        else
        {
            newColor.a = 0f;
            doorCollider.enabled = false;
        }

        doorRenderer.color = newColor;

        // "NEVER" is the state sent while rooms are first set up, so that call stays silent.
        if (newState != "NEVER")
        {
            SoundManager.Instance.playSound(SoundManager.Sound.door, GameObject.Find("hero1").transform.position);
        }
    }
}
