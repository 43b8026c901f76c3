/*
 * A ranged enemy whose shot is a coroutine that fires three bullets. Each bullet comes after a
 * delay of 0.1 / level fire rate and has its own random spread, muzzle flash, weapon animation and
 * sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BurstTrooper : Enemy
{
    protected override void setIndValues() {
        indFireRate = 0.8f;
        indSpeed = 1;
        indSight = 1;
        indSpread = 0.1f;
        indHealth = 6;
        indBulletSpeed = 1.2f;
        weaponName = "burst";
    }


    protected override void shoot() {
        StartCoroutine(burstFire(3, 0.1f / levelInfo.getEnemyFireRate()));
    }

    IEnumerator burstFire(int bullets, float time) {
        for (int i = 0; i < bullets; i++) {
            yield return new WaitForSeconds(time);
            // Spread is the level spread clamped to 0–1, times indSpread, scaled to degrees. For
            // example, level spread 1 and Random.value 0.9 give 0.4 * 0.1 * 90 = 3.6 degrees, and
            // the limit is ±4.5.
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
        }
    }
}
