using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static SkillTree;

/// <summary>
/// Singleton that survives scene loads and holds run progress. Most stats are read-only properties
/// derived on demand from unlockedSkills and inventory, so they change as soon as a skill or relic
/// is added.
/// </summary>
public class PlayerStats : MonoBehaviour
{
    public static PlayerStats Instance;

    [SerializeField] private int maxLevels; // The maximum level of an upgradable stat (speed, force)
    [SerializeField] private int baseEssenceCost; // How much one skill tree costs in base
    [SerializeField] private int baseSpeed; //the base speed of the player
    [SerializeField] private int origSpeed; // Original speed (Used in speed boost afte reload)
    [SerializeField] private int baseHealth; // Base health of the player
    [SerializeField] private int baseForce; // Base force of the player
    [SerializeField] private float baseReloadSpeed; // The base time it takes for a bullet to reload
    
    [SerializeField] private int speedLevels; // Saves the level of the speed upgrade
    [SerializeField] private int forceLevels; // Saves the level of the force upgrade

    [field: SerializeField] public int PlayerEssence {get;set;} // How much essence the player has

    public void increaseEssence(int value) { // Increases essence and takes into account EssenceGainMultiplier
        // With KillRefresh unlocked, every gain is doubled, e.g. 5 essence adds 10.
        PlayerEssence += value * EssenceGainMultiplier;
    }
    public int ForceCost {get {return 15;} private set {return;}} // How much force reloading a bullet costs

    public List<Skill> unlockedSkills; // List of all unlocked skills
    public int NumSkillsUnlocked {
        get { return unlockedSkills.Count;} 
        set { return;}
    } 

    public List<ItemManager.RelicType> inventory; // List of all the relics in the player's inventory

    public int HitsTaken {get; set;} // Keeps track of how many times the player has taken damage this run

    public int RoomsSinceRecallUse {get; set;}
    public int RoomsSinceAbilityUse {get; set;}
    public int HighestCost {get; set;} // The highest cost skill

    private bool isUnlocked(Skill skill) {  // Returns whether a skill is unlocked
        // Loop through all skills and check if the given skill exists in the list
        foreach (Skill unlocked in unlockedSkills) {
            if (unlocked == skill) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The balance is only reduced on success, so it never goes negative through this call; an
    /// exact match is allowed.
    /// </summary>
    public bool spendEssence(int amount) {  //return false if not enough to buy
        if(amount > PlayerEssence) {
            return false;
        }
        PlayerEssence -= amount;
        return true;
    }
    /// <summary>
    /// Duplicates are not checked, so a skill added twice appears twice in the list; the lookups
    /// only test presence.
    /// </summary>
    public void unlockSkill(Skill skill) { // Unlocks a skill and add it to the list of unlocked skills
        unlockedSkills.Add(skill);

        // For health skills, heal the player ACCORDING to the health bonus awarded
        if (skill == Skill.HealthI || skill == Skill.HealthII || skill == Skill.Resolve) {
            // These heal amounts are immediate one-off heals, separate from the max-health bonus
            // computed in PlayerHealth.
            LevelInfo.Instance.getHealed(2);
        } else if (skill == Skill.HealthIII) {
            LevelInfo.Instance.getHealed(4);
        } else if (skill == Skill.UltimateAbility) {
            GameObject.Find("hero1").GetComponent<Abilities>().enableUlt();
        } else if (skill == Skill.PrecisionMastery) {
            BulletPool.Instance.updateToCrit();
        } else if (skill == Skill.SecondChance) {
            SecondChanceEnabled = true;
            LevelInfo.Instance.activateHalo();
        }
    }
    /// <summary>
    /// Only the highest health tier counts, not the sum, e.g. HealthIII gives base+10, not
    /// base+10+4+2. Relics stack on top. The setter overwrites baseHealth, not the total.
    /// </summary>
    public int PlayerHealth {get {
        // Adds the total health gained from all skills
        int total = baseHealth;
        if (isUnlocked(Skill.HealthIII)) {
            total += 10;
        } else if (isUnlocked(Skill.HealthII)) {
            total += 6;
        } else if (isUnlocked(Skill.HealthI)) {
            total += 4;
        } else if (isUnlocked(Skill.Resolve)) {
            total += 2;
        }

        if (hasItem(ItemManager.RelicType.HeartContainer)) {
            total += 2;
        }

        if (hasItem(ItemManager.RelicType.StrawHat)) {
            total += 2;
        }

        return total;
    }
        set { baseHealth = value; }}

    // Property that returns whether retaliate is unlocked
    public bool RetaliateEnabled {get {return isUnlocked(Skill.Retaliate);} private set{return;}}
    public float SturdyChance 
    {
        get 
        {   
            // Returns 20% if mastered
            if (!isUnlocked(Skill.Sturdy)) {
                return 0;
            }
            return 20*.01f;} 
        private set{
            return;}
    }
    public bool KillShieldEnabled {get {return isUnlocked(Skill.KillShield);} private set{return;}}
    public float LifestealChance 
    { 
        get 
        {   
            // Returns 20% if mastered
            if (!isUnlocked(Skill.Lifesteal)) {
                return 0;
            }
            return 20*.01f;}
        private set{
            return;}
    }
    public bool GroundSlamEnabled {get {return isUnlocked(Skill.Shockwave);} private set{return;}}
    public bool SecondChanceEnabled {get;set;}
    public float PlayerSpeed 
    {   
       // Adds the total movement speed gain from all skills
        get {
            // Reads baseSpeed, which speedDecay temporarily raises, so a boost also passes through
            // the skill and relic multipliers. With base 5, MovementII and StrawHat: 5*1.3*1.4 =
            // 9.1.
            float total = baseSpeed;
            if (isUnlocked(Skill.MovementIII)) {
                total*=1.5f;
            } else if (isUnlocked(Skill.MovementII)) {
                total*=1.3f;
            } else if (isUnlocked(Skill.MovementI)) {
                total*=1.2f;
            } else if (isUnlocked(Skill.Agility)) {
                total*=1.1f;
            }

            if (hasItem(ItemManager.RelicType.StrawHat)) {
                total *= 1.4f;
            }
            return total;
        }
        private set {
            baseSpeed = (int)value;
        }
    }

    /// <summary>
    /// Lower is faster; the value is a factor where 1 means no upgrade.
    /// </summary>
    public float BlinkSpeed { 
        get {
            if (isUnlocked(Skill.BlinkSpeedIII)) {
                return .1f;
            } else if (isUnlocked(Skill.BlinkSpeedII)) {
                return .33f;
            } else if (isUnlocked(Skill.BlinkSpeedI)) {
                return .50f;
            } else {
                return 1;
            }
        }
        private set{
            return;
        }
    }
    /// <summary>
    /// A factor applied to cooldowns: 0.33 with tier II and 0.66 with tier I, where 1 means none.
    /// </summary>
    public float CooldownReduction { 
        get {
            if (isUnlocked(Skill.CooldownReductionII)) {
                return .33f;
            } else if (isUnlocked(Skill.CooldownReductionI)) {
                      
                return .66f;;
              
            } else {
                return 1;
            }
        }
        private set{
            return;
        }
    }
    public float DodgeChance { 
        get {
            // While a post-reload speed boost is active, dodge is certain regardless of skills.
            if (speedBoosted) {
                return 1;
            } else if (isUnlocked(Skill.DodgeSense)) {
                return .4f;
            } else {


                return 0;
            }
        }
        private set{
            return;
        }
    }
    public int EssenceGainMultiplier {get{
            if (!isUnlocked(Skill.KillRefresh)) {
                return 1;
            } else {
                return 2;
            }
        } private set{return;}}
    public bool KillRefreshEnabled {get {return isUnlocked(Skill.KillRefresh);}private set{return;}}
    public int PlayerForce {
        get {return baseForce;}
        set {baseForce = value;}
    }

    private bool speedBoosted = false; // for if speed boost is active
    public float DamageMultiplier { 
        get {
            float total = 1.0f;
            // The Pitchfork doubles damage only while current health is at or below 2. It stacks
            // with StrawHat for x4.
            if (hasItem(ItemManager.RelicType.Pitchfork) && LevelInfo.Instance.getPlayerHealth() <= 2) {
                total *= 2.0f;
            }

            if (hasItem(ItemManager.RelicType.StrawHat)) {
                total *= 2.0f;
            }
            return total;}
        private set{return;}}
    // Property that returns the multiplier for force gain
    public float ForceGainMultiplier { 
        get {
            if (isUnlocked(Skill.MoreForceII)) {
                return 2.5f;
            } else if (isUnlocked(Skill.MoreForceI)) {
                return 2f;
            } else if (isUnlocked(Skill.Power)) {
                return 1.5f;
            } else 
                return 1.0f;
        }
    private set{return;}}
    // Property that returns the multiplier for firerate
    public float FireRate { get {
            float total = 1.0f;
            if (isUnlocked(Skill.FireRateII)) {
                total = 1.4f;
            } else if (isUnlocked(Skill.FireRateI)) {
                total = 1.2f;
            }

            if (hasItem(ItemManager.RelicType.StrawHat)) {
                total += 0.5f;
            }
            return total;
        } private set {return;}}
    /// <summary>
    /// Relic factors multiply: Gear and StrawHat together give base * 0.5 * 0.75 = 0.375 of the
    /// base time.
    /// </summary>
    public float ReloadSpeed {get {
        // Returns the time needed to reload with ALL the reload relics factored in
        float total = baseReloadSpeed;
        if (hasItem(ItemManager.RelicType.Gear)) {
            total *= .5f;
        }

        if (hasItem(ItemManager.RelicType.StrawHat)) {
            total *= .75f;
        }
        return total;
    } private set {return;} }
    public float CriticalChance { 
        get 
        {    
            if (isUnlocked(Skill.PrecisionMastery)) {
                return 1.0f;
            } else if (isUnlocked(Skill.CriticalStrikes)) {
                return 0.25f;
            } else {
                return 0f;
            }
        } private set {return;}}
    public float CriticalDamage {
        get 
        {    
            if (isUnlocked(Skill.PrecisionMastery)) {
                return 3f;
            } else {
                return 2f;
            }
        } private set {return;}}
    public float BulletSpeed{ 
        get
        {
            // PiercingShots takes priority over Knockback even though both may be unlocked.
            float total = 1.0f;
            if (isUnlocked(Skill.PiercingShots)) {
                total = 1.5f;
            } else if (isUnlocked(Skill.Knockback)) {
                total = 1.25f;
            }
            
            if (hasItem(ItemManager.RelicType.StrawHat)) {
                total += .5f;
            }
            return total;
        } private set { return;}}
    public float Knockback { get {
        if (!isUnlocked(Skill.Knockback)) {
            return 0.5f;
        }
        return 1f;}
        private set {return;}}
    public bool PiercingEnabled {get {return isUnlocked(Skill.PiercingShots);}private set{return;}}
    public bool OneKillEnabled {
    get {
        return isUnlocked(Skill.OneKill);
    }
    private set {return;}}
    public bool OneShotEnabled {
    get {
        return isUnlocked(Skill.OneShot);
    }
    private set {return;}}
    public bool ForcePushEnabled {get {return isUnlocked(Skill.PowerPush);}private set{return;}}
    public float DoubleShotChance { 
        get{
            if (!isUnlocked(Skill.TwoTap)) {
                return 0f;
            }
            return 0.2f;
            } private set {return;}}
    public bool UltEnabled {get {return isUnlocked(Skill.UltimateAbility);}private set{return;}}
    public bool PrecisionMasteryEnabled {get {return isUnlocked(Skill.PrecisionMastery);}private set{return;}}
    /// <summary>
    /// Eight times the 15 force reload cost, i.e. 120.
    /// </summary>
    public int UltCost {get {return ForceCost * 8;} private set{return;}}

    [field: SerializeField] public bool GodEnabled {get;set;} // Cheat

    void Awake() {
        // Check if instance already exists
        if (Instance == null) {
            // if not, set instance to this and keep it between scenes
            Instance = this;
            // DontDestroyOnLoad keeps the stats across scenes; later duplicates destroy their
            // whole GameObject.
            DontDestroyOnLoad(this);
        }
        // If instance already exists and it's not this:
        else if (Instance != this)
            // Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of PlayerStats.
            Destroy(gameObject);    
    }
    /// <summary>
    /// Relics, hit counts and other counters are not reset here.
    /// </summary>
    public void clearStats() { // Restarts the stats for a new run
        unlockedSkills.Clear();
        PlayerEssence = 0;
    }
    public void speedBoost() { // Call this function to speed boost to be used in reloading
        speedBoosted = true;
        // Stops every coroutine on this object so that repeated boosts restart the decay instead
        // of running two decays at once.
        StopAllCoroutines();
        StartCoroutine(speedDecay());
    }
    /// <summary>
    /// Over 0.7 seconds, speed drops from 2x to origSpeed.
    /// </summary>
    private IEnumerator speedDecay() { // Speed decays gradually over 0.7 seconds
        for (float i = 0; i < .7f; i+=Time.deltaTime) {
            baseSpeed = (int) Mathf.Lerp(origSpeed*2,origSpeed,i/.7f);
            yield return null;
        }

        speedBoosted = false;
        baseSpeed = origSpeed;
    }
    public void addItem(ItemManager.RelicType relicType) { // Add an item to the player's inventory
        inventory.Add(relicType);

        // Certain refreshing items should take effect instantly
        if (relicType == ItemManager.RelicType.HeartContainer) {
            LevelInfo.Instance.getHealed(2);
        } else if (relicType == ItemManager.RelicType.Halo) {
            SecondChanceEnabled = true;
            LevelInfo.Instance.activateHalo();
        } else if (relicType == ItemManager.RelicType.StrawHat) {
            LevelInfo.Instance.getHealed(2);
        }

        // Refresh the ability to update it for the player
        if (ItemManager.Instance.getRelic(relicType).isActive) {
            LevelInfo.Instance.changeAbility();
        }
        
    } 

    public bool hasItem(ItemManager.RelicType relicType) { // Check if player has a relic
        foreach (ItemManager.RelicType item in inventory) {
            if (item == relicType) {
                return true;
            }
        }
        return false;
    }
}
