using UnityEngine;

/// <summary>
/// The tutorial's enemy: it stands still until the TutorialManager turns it on, then it advances
/// on the player like an AHP trooper, with its values, and reports once it holds its position.
/// </summary>
public class TutorialEnemy : AHPTrooper
{
    public bool turnedOn;
    /// <summary>
    /// Set once the enemy holds its position: the player within its sight range.
    /// </summary>
    public bool finishedMoving;

    protected override void patrolAction(RaycastHit2D sight) {
        if (turnedOn) {
            // Once turned on it goes for the player at once, whether it sees the player or not.
            state = "CHASE";
        } else {
            // Until then it stands, and only a hit alerts it.
            enemy.velocity = new Vector2(0, 0);
            timeUntilAlert = Mathf.Infinity;
        }
    }

    protected override void alertAction(RaycastHit2D sight) {
        if (turnedOn) {
            base.alertAction(sight);
        } else {
            enemy.velocity = new Vector2(0, 0);
        }
    }

    protected override void chaseAction(RaycastHit2D sight) {
        changeFaceDir(angle);
        bool seesPlayer = sight.collider != null && sight.collider.gameObject.tag == "Player";
        if (Time.time >= nextFireTime && seesPlayer) {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }

        // Keeps moving until the player is within its sight range, then holds position, firing
        // whenever cover doesn't hide the player.
        if (lookDir.magnitude > indSight * enemySight) {
            move();
        } else {
            enemy.velocity = new Vector2(0, 0);
            finishedMoving = true;
        }
    }
}
