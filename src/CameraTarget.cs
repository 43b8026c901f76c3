/*
 * Moves a camera follow point to the world-space midpoint between the player and the mouse,
 * clamped to threshold on each axis. When movement is off, the point sits on the player.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
    public Camera cam;

    public Transform player;

    public float threshold;
    private bool canMove = true;

    private void Start()
    {
        player = GameObject.Find("hero1").transform;
    }
    private void Update()
    {
        if (canMove) {
            Vector3 mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            // For example, with the player at (0,0), the mouse at (10,2) and threshold 3, the
            // midpoint (5,1) clamps to (3,1).
            Vector3 pos = (player.position + mousePos) / 2;
            pos.x = Mathf.Clamp(pos.x, player.position.x - threshold, player.position.x + threshold);
            pos.y = Mathf.Clamp(pos.y, player.position.y - threshold, player.position.y + threshold);

            transform.position = pos;
        } else {
            transform.position = player.position;
        }
    }

    public void setThreshold(float newThreshold) {
        threshold = newThreshold;
    }

    public void setMovement(bool move) {
        canMove = move;
    }
}
