/*
 * A melee enemy. Its shoot swings a baton that hits every Player and Object collider within 0.5
 * units of the aim point. It patrols in random eight-way directions, and while chasing it keeps
 * moving and swings whenever the player is in sight within 2 units.
 */
using UnityEngine;

public class BatonTrooper : Enemy
{
    protected override void setIndValues() {
        indHealth = 8;
        indFireRate = 1f;
        indSpeed = 2.5f;
        indSight = 1.5f;
        weaponName = "baton";
    }

    protected override void shoot() {
        Collider2D[] hits = Physics2D.OverlapCircleAll(aimObject.position, 0.5f);
        for (int i = 0; i < hits.Length; i++) {
            Collider2D collider = hits[i];
            if (collider.gameObject.tag == "Player") {
                collider.gameObject.GetComponent<PlayerController>().getHit();
            } else if (collider.gameObject.tag == "Object") {
                collider.gameObject.GetComponent<Object>().getHit(1, enemy.velocity);
            }
        }
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.batonSwing, transform.position);
    }

    protected override void patrolAction(RaycastHit2D sight) {
        if (Time.time > patrolTime) {
            float randomNumber = Random.Range(4f, 10f);
            patrolTime = Time.time + randomNumber;
            // Integer Random.Range(-1, 2) gives -1, 0 or 1 on each axis. A (0,0) direction stays
            // zero after Normalize, so the speed check below resets patrolTime and a new direction
            // is drawn next frame.
            patrolDir = new Vector2(Random.Range(-1, 2), Random.Range(-1, 2));
            patrolDir.Normalize();
            angle = Mathf.Atan2(patrolDir.y, patrolDir.x) * Mathf.Rad2Deg - 90f;

            changeFaceDir(angle);
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * Time.deltaTime;
        }

        // Being blocked, with speed under a fifth of the target speed, also ends the patrol leg
        // early.
        if (enemy.velocity.magnitude < levelInfo.getEnemySpeed() * 0.2f * Time.deltaTime) {
            patrolTime = 0f;
        } else {
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * Time.deltaTime;
        }

        // Seeing the player within the scaled sight switches the trooper to ALERT and shows a
        // one-second marker one unit above it.
        if (sight.collider != null && sight.collider.gameObject.tag == "Player" && sight.distance <= enemySight * indSight) {
            state = "ALERT";
            nextAlertTime = alertTime + Time.time;

            GameObject alertEffect = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            alertEffect.transform.SetParent(transform);
            alertEffect.transform.position = alertEffect.transform.position + new Vector3(0, 1, 0);
            Destroy(alertEffect, 1f);
        }
    }

    protected override void chaseAction(RaycastHit2D sight) {
        changeFaceDir(angle);
        if (Time.time >= nextFireTime && sight.distance < 2 && sight.collider != null && sight.collider.gameObject.tag == "Player") {
            shoot();
            // The cooldown is 1 / level fire rate; for example, a rate of 2 gives one swing every
            // 0.5 s.
            nextFireTime = Time.time + 1 / (levelInfo.getEnemyFireRate());
        }

        move();
    }

}
