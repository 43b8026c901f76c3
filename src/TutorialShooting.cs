/*
 * Handles player shooting in the tutorial. It reuses Shooting's weapon, ammo, reload and
 * fire-timer state, but acts only while TutorialManager allows movement and shooting and LevelInfo
 * is not paused. Start equips LevelInfo's current weapon and then hides it until TutorialManager
 * calls allowShooting.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialShooting : Shooting
{
    private LevelInfo levelInfo;

    void Start()
    {
        levelInfo = LevelInfo.Instance;

        // The weapon is the first child of the "FireObject" child.
        weapon = transform.Find("FireObject").GetChild(0).GetComponent<Weapon>();

        weaponUI = weaponUIObject.GetComponent<WeaponUI>();
        swapWeapon(LevelInfo.Instance.currWeapon);
        weapon.gameObject.SetActive(false);
    }

    void Update()
    {
        if (TutorialManager.TutInstance.isPlayerMobile() && TutorialManager.TutInstance.canPlayerShoot() && !LevelInfo.Instance.getPaused())
        {
            // shoot
            if (Time.time >= nextFireTime && !reloading && ammo > 0 && Input.GetButtonDown("Fire1"))
            {
                shoot();
                // Each shot uses one round and updates the ammo display. Reaching 0 starts a
                // reload automatically.
                ammo--;
                weaponUI.updateAmmo(ammo);
                if (ammo == 0)
                {
                    reload();
                }
                // The fire rate is in shots per second. For example, a rate of 4 allows the next
                // shot 0.25 s later.
                nextFireTime = Time.time + 1 / levelInfo.getPlayerFireRate();
            }

            // manual reload
            if (Input.GetKeyDown(KeyCode.R) && ammo < maxAmmo && !reloading)
            {
                reload();
            }
        }
    }

    public void allowShooting()
    {
        // Shows the weapon and its UI. The permission to fire comes separately from
        // TutorialManager.
        weaponUIObject.SetActive(true);
        weapon.gameObject.SetActive(true);
    }
}
