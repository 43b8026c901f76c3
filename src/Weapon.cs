/*
 * Defines a gun mounted under the player's fire point that spawns bullets, muzzle flashes,
 * animation and sound when Shooting calls it. shoot takes a pooled "PlayerBullet" at a random
 * spread angle and rolls a critical flag, while shootBomb instantiates an explosive bullet with
 * its own velocity. uniqueAbility raises the level-wide and weapon fire rates for four seconds.
 * Start must run before any shot, because it caches the parent as the fire point and the Animator.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [Header("Basic attributes")]
    public string weaponName;
    public GameObject prefab;
    public string type;                 // Must be SEMI or AUTO
    [Range(0,1)]
    public float spread;
    public int maxAmmo;

    [Header("Auto Fire Parameters")]
    public bool firing;
    [Tooltip("Additional fire-rate multiplier")]
    public float autoFireRate;

    [Header("Unique Ability Variables")]
    public GameObject explBullet;
    public Sprite UISprite;
    public Sprite abilityIcon;
    
    protected Transform firePoint;
    [SerializeField] protected GameObject blasterEffectPrefab;
    [SerializeField] protected GameObject critBlasterEffectPrefab;

    protected Animator blasterAnimator;

    // Unique Ability Fields
    public float uniqueAbilityCost;
    public float uniqueAbilityCD;
    public float nextUniqueAbilityUse;


    // Start is called before the first frame update
    void Start()
    {
        // The fire point is this object's parent, so the weapon must be placed as a child of it.
        firePoint = transform.parent;
        blasterAnimator = GetComponent<Animator>();
    }

    // Set for each gun 
    public virtual void uniqueAbility()
    {
        // Empower fire rate for 4 seconds
         LevelInfo.Instance.playerFireRate *= 1.5f;
         autoFireRate *= 1.5f;
         // CancelInvoke drops a reset left pending by an earlier use, so the four-second timer
         // starts again from this call.
         CancelInvoke();
         Invoke("reset", 4);
    }

    /// <summary>
    /// Divides by the same 1.5 used in uniqueAbility to undo one boost.
    /// </summary>
    protected virtual void reset()
    {
        LevelInfo.Instance.playerFireRate /= 1.5f;
        autoFireRate /= 1.5f;
    }

    // Spawn bullet and shoot
    public virtual void shoot(float critChance = 0f, float speedMultiplier = 1f)
    {
        // Clamp spread 0- 100 %
        spread = Mathf.Clamp01(spread);
            
        // Calculate fire angles
        float firePointRand = (Random.value - 0.5f) * spread * 90;
        // Adds the random spread offset to the fire point's rotation: a spread of 0.4 gives up to
        // 18 degrees either way.
        Quaternion fireAngle = new Quaternion();
        fireAngle.eulerAngles = firePoint.eulerAngles + new Vector3(0, 0, firePointRand);

        // Spawn bullet
        GameObject newBullet = BulletPool.Instance.spawnFromPool("PlayerBullet"
                            , (Vector2) firePoint.position
                            , LevelInfo.Instance.getBulletSpeed() * PlayerStats.Instance.BulletSpeed * speedMultiplier
                            , fireAngle);
        

        // Set crit
        if(Random.value < critChance)
        {
            // The flag is written in both branches, so it reflects this shot's roll whatever value
            // the spawned object held before.
            newBullet.GetComponent<Bomb>().isCritical = true;
        }
        else{
            newBullet.GetComponent<Bomb>().isCritical = false;
        }

        // Muzzle effect
        if(PlayerStats.Instance.PrecisionMasteryEnabled)
        {
            GameObject muzzle = Instantiate(critBlasterEffectPrefab, firePoint.position, firePoint.rotation);
            // The muzzle effect is turned 90 degrees and moved 0.1 back and 0.1 sideways in its
            // own axes before being drawn.
            muzzle.transform.Rotate(new Vector3(0, 0, 90));
            muzzle.transform.position += muzzle.transform.up * -0.1f + muzzle.transform.right * 0.1f;
            Destroy(muzzle, 0.15f);

        }
        else{
            GameObject muzzle = Instantiate(blasterEffectPrefab, firePoint.position, firePoint.rotation);
            muzzle.transform.Rotate(new Vector3(0, 0, 90));
            muzzle.transform.position += muzzle.transform.up * -0.1f + muzzle.transform.right * 0.1f;
            Destroy(muzzle, 0.15f);
        }
        

        // Animations
        blasterAnimator.ResetTrigger("shooting");
        // Resetting first keeps an unused trigger from an earlier shot from stacking with this
        // one.
        blasterAnimator.SetTrigger("shooting");

        //Sound
        SoundManager.Instance.playSound(SoundManager.Sound.laser, this.transform.position);
    }

    public void shootBomb()
    {
        // Shoot bomb immediatly 
        GameObject newBullet = Instantiate(explBullet, firePoint.position, firePoint.rotation);

        // The bomb travels along its own up axis at 0.8 times the level bullet speed, without the
        // player's bullet-speed stat.
        Vector2 vel = newBullet.transform.up * LevelInfo.Instance.getBulletSpeed() * 0.8f;
        newBullet.GetComponent<Rigidbody2D>().velocity = vel;

        // Muzzle effect
        GameObject muzzle = Instantiate(blasterEffectPrefab, firePoint.position, firePoint.rotation);
        muzzle.transform.Rotate(new Vector3(0, 0, 90));
        muzzle.transform.position += muzzle.transform.up * -0.1f + muzzle.transform.right * 0.1f;
        Destroy(muzzle, 0.15f);

        // Animations
        blasterAnimator.Play(weaponName);

        //Sound
        SoundManager.Instance.playSound(SoundManager.Sound.laser, this.transform.position);
    }






}
