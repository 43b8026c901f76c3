using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns mouse input into weapon shots, tracks ammo and reload, and queues explosive rounds.
/// </summary>
public class Shooting : MonoBehaviour
{
    [Header("Basic attributes")]
    public Transform firePoint;
    public GameObject bulletPrefab;
    [SerializeField] protected GameObject blasterEffectPrefab;
    [Range(0, 1)]
    public float spread;

    private PlayerController playerController;

    // Animators
    protected Animator blasterAnimator;

    protected float nextFireTime;
    protected int ammo;
    public int maxAmmo;
    protected bool reloading;

    [Header("Weapon Data")] // For realigning firepoint
    [SerializeField] public GameObject weaponUIObject;
    [SerializeField] public Weapon weapon;
    protected WeaponUI weaponUI;
    
    private int bombsToShoot;

    // Start is called before the first frame update
    void Start()
    {
        playerController = GetComponent<PlayerController>();
        weapon = transform.Find("FireObject").GetChild(0).GetComponent<Weapon>();
        weaponUIObject = GameObject.Find("Weapon Icon");
        weaponUI = weaponUIObject.GetComponent<WeaponUI>();
       
        swapWeapon(LevelInfo.Instance.currWeapon);
    }

    // Update is called once per frame
    void Update()
    {
        // Immobilized players cannot shoot or reload.
        if(LevelInfo.Instance.getPaused() || !playerController.isMobile()){
            return;
        }

        // Semi Auto - weapon
        if(weapon.type == "SEMI"){
            // Shoot
            if(Time.time >= nextFireTime && !reloading && ammo > 0 && Input.GetMouseButtonDown(0)){
                // Queued bombs replace normal shots until used up, and each still costs one ammo.
                if(bombsToShoot > 0)
                    shootBomb();
                else
                    shoot();
                ammo--;
                weaponUI.updateAmmo(ammo);

                // Emptying the magazine starts a reload by itself.
                if(ammo == 0){
                    reload();
                }

                // Fire rate is in shots per second; a rate of 4 gives a 0.25 second gap.
                nextFireTime = Time.time + (1 / (LevelInfo.Instance.getPlayerFireRate() * PlayerStats.Instance.FireRate));
            }
        } else if(weapon.type == "AUTO"){
            // Start shooting
            if(Input.GetMouseButtonDown(0))
            {
                // AUTO keeps firing between button down and up, so a release missed while paused
                // or immobilized leaves it firing.
                weapon.firing = true;
            }

            // Stop shooting
            if(Input.GetMouseButtonUp(0))
            {
                weapon.firing = false;
            }

            // Auto fire using additional fire-rate modifier
            if(weapon.firing && Time.time > nextFireTime && !reloading && ammo > 0)
            {
                if(bombsToShoot > 0)
                    shootBomb();
                else
                    shoot();
                ammo--;
                weaponUI.updateAmmo(ammo);

                if(ammo == 0){
                    reload();
                }

                // A fire rate of 4 with autoFireRate 2 gives one shot every 0.125 seconds.
                nextFireTime = Time.time + (1 / (LevelInfo.Instance.getPlayerFireRate() * PlayerStats.Instance.FireRate * weapon.autoFireRate));
            }
        }

        // Reload
        if(Input.GetKeyDown(KeyCode.R) && ammo < maxAmmo && !reloading) {
            reload();
        }
    }

    protected void reload()
    {
        reloading = true;
        // Reloading clears any unfired bombs.
        bombsToShoot = 0;
        weaponUI.readyReloadBar();
        StartCoroutine(doReload(PlayerStats.Instance.ReloadSpeed));
    }

    public void instantReload()
    {
        // Instant reload also drops queued bombs and cuts a running reload bar to 0, but does not
        // stop a running doReload or clear reloading.
        bombsToShoot = 0;
        ammo = maxAmmo;
        weaponUI.updateReloadBar(0, true);
        weaponUI.updateAmmo(ammo);
    }

    protected IEnumerator doReload (float dur)
    {
        // use time to allow for larger values of dur
        float time = 0f;
        // Sums frame times so the bar advances by rate/dur each frame and completes after dur
        // seconds whatever the frame rate.
        while (time < dur)
        {
            float rate = Time.deltaTime;
            weaponUI.updateReloadBar(rate / dur, false);
            time += rate;
            yield return null;
        }
        ammo = maxAmmo;
        reloading = false;
        weaponUI.updateReloadBar(0f, true);
        weaponUI.updateAmmo(ammo);

        // Shoot a spray of bullets at the end of reload if player has Gear
        if(PlayerStats.Instance.hasItem(ItemManager.RelicType.Gear))
        {
            // The spray only fires when a reload finishes through this coroutine, not on
            // instantReload.
            playerController.spray(7);
        }

    }

    public void swapWeapon(GameObject newWeapon){
        // Save reference to old firePoint
        GameObject oldFP = weapon.gameObject;

        // Instantaite new weapon as a child of the old firepoint to not break hand position
        GameObject newFP = Instantiate(newWeapon, oldFP.transform.position, oldFP.transform.rotation, oldFP.transform.parent);

        // Save new weapon
        weapon = newFP.GetComponent<Weapon>();

        // Destroy old firePoint
        Destroy(oldFP);

        // Adjust player data
        maxAmmo = weapon.maxAmmo;
        // Swapping gives a full magazine without a reload.
        ammo = maxAmmo;
        weaponUI.updateSprite(weapon.UISprite);
        weaponUI.updateAmmo(ammo);

        //Change Uniqueabillity icons
        this.GetComponent<Abilities>().updateWeaponAbility(weapon.abilityIcon);

        //save new Weapon in LevelInfo
        LevelInfo.Instance.currWeapon = newWeapon;
    }

    // Spawn bullet and shoot
    protected virtual void shoot()
    {
        if(weapon != null)
        {
            // A full magazine with OneShot enabled always crits.
            if(ammo == maxAmmo && PlayerStats.Instance.OneShotEnabled)
                weapon.shoot(1f);
            else
                weapon.shoot(PlayerStats.Instance.CriticalChance);

            // Weapon has a chance to shoot twice
            if(Random.value < PlayerStats.Instance.DoubleShotChance)
            {
                // The second shot comes 0.1 seconds later, does not use ammo, and ignores the
                // OneShot guarantee.
                Invoke("doubleShot", 0.1f);
            }
        }
    }

    protected virtual void doubleShot()
    {
        weapon.shoot(PlayerStats.Instance.CriticalChance);
    }

    // Shoot from retaliate
    public void retaliate(float speedMultiplier = 1f)
    {
        weapon.shoot(PlayerStats.Instance.CriticalChance, speedMultiplier);
    }
    public void activateBombBullets()
    {
        bombsToShoot = 3;
    }

    public void shootBomb()
    {
        weapon.shootBomb();
        bombsToShoot--;
    }

}
