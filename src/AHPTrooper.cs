/*
 * An enemy with 5 health and no spread that, while chasing, fires whenever its cooldown allows and
 * the sight ray reaches the player.
 */
using UnityEngine;

public class AHPTrooper : Enemy
{
    protected override void setIndValues() {
        weaponName = "AHP";
        indHealth = 5;
        indBulletSpeed = 2f;
        indFireRate = 0.4f;
        indSpread = 0f;
        indSpeed = 0.8f;
        indSight = 1.5f;
    }

    protected override void chaseAction(RaycastHit2D sight) {
        changeFaceDir(angle);
        if (Time.time >= nextFireTime && sight.collider != null && sight.collider.gameObject.tag == "Player") {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }

        // It stops walking only when the ray hits the player within indSight * enemySight. Blocked
        // or distant sight keeps it moving.
        if (sight.collider == null || sight.collider.gameObject.tag != "Player" || (sight.collider.gameObject.tag == "Player" && sight.distance > indSight * enemySight)) {
            move();
        }
    }
}
