/*
 * A two-gun enemy. Each shot fires from the first gun and, 0.12 s later, from the second, and
 * changeFaceDir turns, layers and mirrors both guns together. doBehaviour adds ATTACK and SPIN
 * states to ALERT. ATTACK aims at the player, fires on cooldown, side-dashes at random and
 * otherwise moves; once its timer is due it switches to SPIN, which dashes once and sprays shots
 * around a rotating angle until its own timer returns it to ATTACK. A hit updates the matching
 * boss health bar, interrupts the enemy outside SPIN, and at zero health plays a 0.8 s death.
 */
using UnityEngine;

public class DualieTrooper : Miniboss
{
    /// <summary>
    /// Spin shots per second before the level fire-rate multiplier; 22 gives about 0.045 s between
    /// shots at a multiplier of 1.
    /// </summary>
    float spinShootRate = 22f;
    float spinReloadTime = 2f;
    float spinDur = 1f;
    float spinDashDur = 0.4f;
    float attackDashDur = 0.4f;

    private Animator blasterAnimator2;
    private Transform aimObject2;
    private float nextSpinShoot;
    private float spinAngle;
    private float nextMoveTime;
    protected override void setIndValues() {
        weaponName = "blaster";
        indHealth = 11;
        indSpeed = 2f;
        indFireRate = 1.2f;
        indBulletSpeed = 1.2f;

        // Needs enemy already assigned, since the second gun is found under it. The first action
        // change is due 3 s after this runs.
        nextActionChange = Time.time + 3f;
        aimObject2 = enemy.transform.Find("FireObject 2");
        blasterAnimator2 = aimObject2.Find("Weapon").GetComponent<Animator>();
    }

    protected override void shoot() {
        float tempSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float spreadAngle = (Random.value - 0.5f) * tempSpread * 90;
        Quaternion bulletRotation = Quaternion.Euler(aimObject.eulerAngles + new Vector3(0, 0, spreadAngle));
        bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, bulletRotation);
        GameObject effect = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        effect.transform.Rotate(new Vector3(0, 0, 90));
        effect.transform.position = effect.transform.position + effect.transform.up * -0.1f + effect.transform.right * 0.2f;
        Destroy(effect, 0.15f);
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);

        // The second gun fires 0.12 s later, and CancelInvoke on death stops a pending second
        // shot.
        Invoke("shoot2", 0.12f);
    }

    void shoot2() {
        float tempSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float spreadAngle = (Random.value - 0.5f) * tempSpread * 90;
        Quaternion bulletRotation = Quaternion.Euler(aimObject2.eulerAngles + new Vector3(0, 0, spreadAngle));
        bulletPool.spawnFromPool("EnemyBullet", aimObject2.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, bulletRotation);
        GameObject effect = Instantiate(blasterEffectPrefab, aimObject2.position, aimObject2.rotation);
        effect.transform.Rotate(new Vector3(0, 0, 90));
        effect.transform.position = effect.transform.position + effect.transform.up * -0.1f + effect.transform.right * 0.2f;
        Destroy(effect, 0.15f);
        blasterAnimator2.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }

    protected override void changeFaceDir(float angle) {
        // The guns move to z 1 when |angle| < 90 and to z -1 otherwise. They are mirrored (x scale
        // -1) unless angle lies strictly between -180 and 0.
        if (Mathf.Abs(angle) < 90) {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1f);
            aimObject2.position = new Vector3(aimObject2.position.x, aimObject2.position.y, 1f);
        } else {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1f);
            aimObject2.position = new Vector3(aimObject2.position.x, aimObject2.position.y, -1f);
        }

        if (angle < 0 && angle > -180) {
            aimObject.localScale = new Vector3(1f, 1f, 1f);
            aimObject2.localScale = new Vector3(1f, 1f, 1f);
        } else {
            aimObject.localScale = new Vector3(-1f, 1f, 1f);
            aimObject2.localScale = new Vector3(-1f, 1f, 1f);
        }

        // angle uses 0 for up, so each range maps to a sprite facing. For example, -120 gives 2
        // and -180 gives 3.
        if (angle > 30) {
            //Back
            faceDir = 0.5f;
        } else if (Mathf.Abs(angle) <= 30) {
            //Back Side
            faceDir = 1f;
        } else if (angle > -90) {
            //Side
            faceDir = 1.5f;
        } else if (angle > -150) {
            //Front Side
            faceDir = 2f;
        } else if (angle > -210) {
            //Front
            faceDir = 3f;
        } else {
            //Back
            faceDir = 0f;
        }

        // Each gun rotates around the body by the difference from its current z angle, so it ends
        // at angle instead of adding to its old rotation.
        aimObject.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject.eulerAngles.z);
        aimObject2.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject2.eulerAngles.z);
    }

    protected override void changeAction(string newState) {
        state = newState;
        // Entering SPIN dashes once in a random direction within 45 degrees of the player
        // direction. Spin shots start halfway through that dash.
        if (newState == "SPIN") {
            dash((Random.value - 0.5f) * 90, spinDashDur);
            nextSpinShoot = Time.time + spinDashDur/2;
        } else if (newState == "ATTACK") {
            nextFireTime = Time.time + spinReloadTime;
        }
    }

    void spinAction(RaycastHit2D sight) {
        if (Time.time > nextActionChange) {
            nextActionChange = Time.time + Random.Range(actionChangeLimits[0], actionChangeLimits[1]);
            changeAction("ATTACK");
        }

        if (Time.time > nextSpinShoot) {
            // Each spin shot turns 50 degrees further and wraps once past 360. The -270 offset
            // maps this to the same up-zero convention as angle.
            spinAngle += 50;
            if (spinAngle > 360) {
                spinAngle -= 360;
            }
            changeFaceDir(spinAngle - 270);
            shoot();
            nextSpinShoot = Time.time + 1 / (spinShootRate * levelInfo.getEnemyFireRate());
        }
    }

    void attackAction(RaycastHit2D sight) {
        changeFaceDir(angle);
        // When the timer is due and the player is in sight, the spin is given spinDur +
        // spinDashDur (1.4 s) before spinAction switches back to ATTACK.
        if (Time.time > nextActionChange && sight.collider != null && sight.collider.gameObject.tag == "Player") {
            nextActionChange = Time.time + spinDur + spinDashDur;
            changeAction("SPIN");
        } else if (Time.time >= nextFireTime && sight.collider != null && sight.collider.gameObject.tag == "Player") {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }

        // There is about a 2.9% chance per call to dash 90 degrees left or right of the player
        // direction. nextMoveTime then blocks both another dash and normal movement for the dash
        // duration.
        if (Random.value < 0.029166667f && Time.time > nextMoveTime && sight.collider != null && sight.collider.gameObject.tag == "Player") {
            if (Random.value < 0.5) {
                dash(90, attackDashDur);
            } else {
                dash(-90, attackDashDur);
            }
            nextMoveTime = Time.time + attackDashDur;
        }

        if (Time.time > nextMoveTime) {
            move();
        }
    }

    void dash(float dashAngle, float dashDur) {
        // Adding 90 turns the up-zero aim angle back into a standard heading for the cos and sin
        // in dashing.
        StartCoroutine(dashing(angle + dashAngle + 90f, dashDur));
    }

    System.Collections.IEnumerator dashing(float dashDir, float dashDur) {
        // The distance is dashDur * 0.06 * level speed, covered by lerping MovePosition over
        // dashDur and then snapping to the end. For example, 0.4 s at speed 50 moves 1.2 units.
        float speed = 0.06f * levelInfo.getEnemySpeed();
       
        Vector2 startPos = enemy.position;
        Vector2 dashEnd = startPos + new Vector2(Mathf.Cos(dashDir * Mathf.Deg2Rad), Mathf.Sin(dashDir * Mathf.Deg2Rad)) * dashDur * speed;

        for (float t = 0; t < dashDur; t += Time.deltaTime) {
            enemy.MovePosition(Vector2.Lerp(startPos, dashEnd, t / dashDur));
            yield return null;
        }
        enemy.MovePosition(dashEnd);
    }

    protected override void doBehaviour(RaycastHit2D sight) {
        if (state == "ALERT") {
            alertAction(sight);
        } else if (state == "DEFAULT" || state == "ATTACK") {
            attackAction(sight);
        } else if (state == "SPIN") {
            spinAction(sight);
        }
    }

    public override void getHit(int amount = 1, bool byPlayer = true) {
        if (health <= 0) {
            return;
        }
        health -= amount;
        if (amount > 0) {
            // Each boss's health shows on its own bar: the final fight's second boss has bar 2.
            if (BossManager.Instance is FinalbossManager final && final.boss2 == gameObject) {
                final.setEnemyHealth2(health);
            } else {
                BossManager.Instance.setEnemyHealth(health);
            }
            // Outside SPIN each hit sets dying, and stopDying is scheduled 0.2 s later below. A
            // spinning enemy is not interrupted.
            if (state != "SPIN") {
                dying = true;
            }

            if (byPlayer) {
                nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos);
                currNode = 0;
            }

            // When facing back (faceDir 0 or 0.5), the sprite is flipped, and flipBack is
            // scheduled after 0.5 s.
            if(faceDir <= 0.5 && state != "SPIN") {
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }

            if (health <= 0) {
                dying = true;
                animator.Play("st_dying");
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                levelInfo.restoreForce(20f);
                PlayerStats.Instance.increaseEssence(20);
                // The parent BattleGround must drop this enemy, so the object has to be placed
                // under one.
                transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject);
                foreach (CircleCollider2D collider in GetComponents<CircleCollider2D>()) {
                    collider.enabled = false;
                }
                foreach (BoxCollider2D collider in GetComponents<BoxCollider2D>()) {
                    collider.enabled = false;
                }
                // Pending second shots, stuns and dashes would go on during the 0.8s death animation.
                CancelInvoke();
                StopAllCoroutines();
                Destroy(gameObject, 0.8f);
            } else {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
                if (state != "SPIN") {
                    Invoke("flipBack", 0.5f);
                    Invoke("stopDying", 0.2f);
                    animator.Play("st_hurt");
                }
            }
        }
    }
}
