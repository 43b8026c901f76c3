using UnityEngine;

/* Pistol is the class that inherits from Weapon and is used for creating instances of pistol gun */
public class Pistol : Weapon
{
    public override void uniqueAbility()
    {
        Rigidbody2D bullet = Instantiate(explBullet, firePoint.position, firePoint.rotation).GetComponent<Rigidbody2D>();
        // The explosive shot travels at 60% of the normal bullet speed.
        bullet.velocity = bullet.transform.up * LevelInfo.Instance.getBulletSpeed() * 0.6f;

        GameObject go = Instantiate(blasterEffectPrefab, firePoint.position, firePoint.rotation);
        go.transform.Rotate(new Vector3(0.0f, 0.0f, 90.0f));
        // The effect is rotated 90° and nudged 0.1 along its own axes to line up with the barrel.
        go.transform.position += go.transform.up * -0.1f + go.transform.right * 0.1f;
        Destroy(go, 0.15f);
        blasterAnimator.Play(weaponName);

        SoundManager.Instance.playSound(SoundManager.Sound.laser, transform.position);  
    }
}
