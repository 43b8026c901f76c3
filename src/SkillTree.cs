/*
 * Handles one skill tree of buttons, chosen by currTree. Start caches the SkillButton components,
 * stamps them with currTree and refreshes the UI. Purchases go through unlockSkill, which charges
 * essenceCost times treeCost through PlayerStats, marks the button and refreshes. isUnlockable
 * holds the prerequisite graph for each tree. updateUI syncs button flags from
 * PlayerStats.unlockedSkills before recomputing which buttons can be bought. getHighestCost feeds
 * SkillTreeManager's HighestCost, and the popup methods show a hovered skill's name, description
 * and scaled cost.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SkillTree : MenuNav
{
   
    public GameObject[] skillButtonGameObjects;

    /// <summary>
    /// Built from skillButtonGameObjects in Start; every lookup in this class iterates it.
    /// </summary>
    public SkillButton[] skillButtons;
    public SkillTree.Tree currTree;

    /// <summary>
    /// Multiplier on each button's essenceCost; the same product is charged in unlockSkill and
    /// shown in updatePopup.
    /// </summary>
    [SerializeField] private float treeCost; // How much the tree is worth


    public GameObject popup; // the popup

    public enum Skill {
        Resolve,
        HealthI,
        HealthII,
        Retaliate,
        Sturdy,
        KillShield,
        HealthIII,
        Shockwave,
        Lifesteal,
        SecondChance,
        Power,
        CriticalStrikes,
        FireRateI,
        MoreForceI,
        OneShot,
        FireRateII,
        MoreForceII,
        Knockback,
        OneKill,
        TwoTap,
        PowerPush,
        PiercingShots,
        UltimateAbility,
        PrecisionMastery,
        Agility,
        MovementI,
        BlinkSpeedI,
        MovementII,
        BlinkSpeedII,
        CooldownReductionI,
        MovementIII,
        BlinkSpeedIII,
        CooldownReductionII,
        DodgeSense,
        KillRefresh
    }

    public enum Tree {
        Resolve,
        Power,
        Agility
    }

    void Start()
    {
        // Converts skillButtons into an array of SkillButtons from an array of GameObjects
        skillButtons = new SkillButton[skillButtonGameObjects.Length];
        for (int i = 0; i < skillButtonGameObjects.Length; i++) {
            skillButtons[i] = skillButtonGameObjects[i].GetComponent<SkillButton>();
            // Overwrites each button's tree with this tree's value, so hover and click events
            // route back here through SkillTreeManager.
            skillButtons[i].tree = currTree;
        }
        updateUI();
    }

    public bool isUnlocked(SkillTree.Skill skill) { // returns whether a skill is unlocked
        SkillButton skillButton = getSkillButton(skill);
        // A skill that belongs to another tree has no button here, so it reads as not unlocked.
        return (skillButton != null && skillButton.isUnlocked);
    }

    public bool unlockSkill(SkillTree.Skill skill) // Called when a skill should be unlocked
    {
        SkillButton skillButton = getSkillButton(skill);
        if (skillButton != null && !skillButton.isUnlocked) {

            // What happens if you don't have enough to buy the skill
            if (!PlayerStats.Instance.spendEssence((int)(skillButton.essenceCost * treeCost))) {
                return false;
            }

            skillButton.isUnlocked = true; // Unlock the skill
            // PlayerStats.unlockSkill appends to unlockedSkills and applies instant effects such
            // as heals, the ultimate or the halo.
            PlayerStats.Instance.unlockSkill(skill); //add the skill to the player's unlocked skill list
            // Refreshes every button in this tree, since the new unlock can make its children
            // purchasable.
            updateUI(); // update all skill button statuses
            return true;
        } 

        return false;
        
    }

    public bool isUnlockable(SkillTree.Skill skill) // The rules dictating whether a skill is unlockable based on the depth of the tree
    {
        SkillButton skillButton = getSkillButton(skill);
        if (skillButton == null) {
            return false;
        }
        // Owned skills are never unlockable, which also keeps them out of getHighestCost.
        if (skillButton.isUnlocked) {
            return false;
        }

        switch(currTree) {
            case SkillTree.Tree.Resolve:
                switch (skill)  {
                    case SkillTree.Skill.HealthI:
                        return isUnlocked(SkillTree.Skill.Resolve);
                    case SkillTree.Skill.HealthII:
                    case SkillTree.Skill.Retaliate:
                    case SkillTree.Skill.Sturdy:
                        return isUnlocked(SkillTree.Skill.HealthI);
                    case SkillTree.Skill.HealthIII:
                        return isUnlocked(SkillTree.Skill.HealthII);
                    case SkillTree.Skill.KillShield:
                        return isUnlocked(SkillTree.Skill.Sturdy);
                    case SkillTree.Skill.Shockwave:
                        return isUnlocked(SkillTree.Skill.Retaliate);
                    case SkillTree.Skill.Lifesteal:
                    case SkillTree.Skill.SecondChance:
                        // Lifesteal and SecondChance need either branch end: Shockwave or
                        // KillShield.
                        return (isUnlocked(SkillTree.Skill.Shockwave) || isUnlocked(SkillTree.Skill.KillShield));
                    default:
                        // Skills with no listed prerequisite are always unlockable, such as the
                        // tree's own root (Resolve here); a skill from another tree never reaches
                        // here, because its missing button returns false above.
                        return true;

                }
            case SkillTree.Tree.Power:
                switch (skill)  {
                    case SkillTree.Skill.CriticalStrikes:
                    case SkillTree.Skill.FireRateI:
                    case SkillTree.Skill.MoreForceI:
                        return isUnlocked(SkillTree.Skill.Power);
                    case SkillTree.Skill.MoreForceII:
                        return isUnlocked(SkillTree.Skill.MoreForceI);
                    case SkillTree.Skill.FireRateII:
                    case SkillTree.Skill.Knockback:
                        return isUnlocked(SkillTree.Skill.FireRateI);
                    case SkillTree.Skill.OneShot:
                        return isUnlocked(SkillTree.Skill.CriticalStrikes);
                    case SkillTree.Skill.OneKill:
                        return isUnlocked(SkillTree.Skill.OneShot);
                    case SkillTree.Skill.TwoTap:
                        return isUnlocked(SkillTree.Skill.FireRateII);
                    case SkillTree.Skill.PiercingShots:
                        return isUnlocked(SkillTree.Skill.Knockback);
                    case SkillTree.Skill.PowerPush:
                        return isUnlocked(SkillTree.Skill.MoreForceII);
                    case SkillTree.Skill.PrecisionMastery:
                        return isUnlocked(SkillTree.Skill.OneKill);
                    case SkillTree.Skill.UltimateAbility:
                        // UltimateAbility opens when any one of the three branch ends is owned.
                        return isUnlocked(SkillTree.Skill.PowerPush) || isUnlocked(SkillTree.Skill.PiercingShots) || isUnlocked(SkillTree.Skill.TwoTap);
                    default:
                        return true;

                }
            case SkillTree.Tree.Agility:
                switch (skill)  {
                    case SkillTree.Skill.MovementI:
                    case SkillTree.Skill.BlinkSpeedI:
                        return isUnlocked(SkillTree.Skill.Agility);
                    case SkillTree.Skill.MovementII:
                        return isUnlocked(SkillTree.Skill.MovementI);
                    case SkillTree.Skill.BlinkSpeedII:
                        return isUnlocked(SkillTree.Skill.BlinkSpeedI);
                    case SkillTree.Skill.CooldownReductionI:
                        return (isUnlocked(SkillTree.Skill.MovementI) || isUnlocked(SkillTree.Skill.BlinkSpeedI));
                    case SkillTree.Skill.BlinkSpeedIII:
                        return isUnlocked(SkillTree.Skill.BlinkSpeedII);
                    case SkillTree.Skill.MovementIII:
                        return isUnlocked(SkillTree.Skill.MovementII);
                    case SkillTree.Skill.CooldownReductionII:
                        return isUnlocked(SkillTree.Skill.CooldownReductionI);
                    case SkillTree.Skill.DodgeSense:
                    case SkillTree.Skill.KillRefresh:
                        // DodgeSense and KillRefresh need any one of the three tier-three Agility
                        // skills.
                        return isUnlocked(SkillTree.Skill.MovementIII) || isUnlocked(SkillTree.Skill.CooldownReductionII) || isUnlocked(SkillTree.Skill.BlinkSpeedIII);
                    default:
                        return true;
                }
            default:
                // Only reached for a Tree value outside the three declared ones.
                return false;
        }

        
    }
    private SkillButton getSkillButton(SkillTree.Skill skill) {
        foreach (SkillButton skillButton in skillButtons) {
            if (skillButton.skill == skill) {
                return skillButton;
            }
        }
        // Returns null after logging; callers check for null before using the result.
        Debug.Log("Skill " + skill + " was not found."); // You shouldn't get called inside private functions, but this private function
                                                        // is called inside tooltip functions which are called inside buttons in the unity hierarchy, so the Debug.Log
                                                        // is the best alternative
        return null;
    }

    public int getHighestCost() {
        float costOfHighest = 0;
        foreach (SkillButton skillButton in skillButtons) {
            // Only skills that can be bought right now are counted, so owned and still-locked
            // skills don't raise the figure.
            if (isUnlockable(skillButton.skill) && skillButton.essenceCost > costOfHighest) {
                costOfHighest = skillButton.essenceCost;
            }
        }

        // Before the player owns any skill, treeCost alone is returned and costOfHighest is
        // ignored. Otherwise, with treeCost 10 and unlockable costs 1 and 3, the result is 30;
        // with nothing unlockable it is 0.
        if (PlayerStats.Instance.unlockedSkills.Count == 0) {
            return (int)treeCost;
        } else {
            return (int)(costOfHighest * treeCost);
        }
    }

    public void updateUI()
    {
        updateEssence();

        // Update all skills in the player's skills that are unlocked
        foreach(SkillTree.Skill skill in PlayerStats.Instance.unlockedSkills) {
            SkillButton skillButton = getSkillButton(skill);
            if (skillButton != null) {
                skillButton.isUnlocked = true;
            }
        }

        // Remake the whole skill tree if unlocked
        foreach(SkillButton skillButton in skillButtons) {
            skillButton.isUnlockable = isUnlockable(skillButton.skill);
            skillButton.updateButtonState();
        }
    }

    public void updateEssence() {
        // Expects a sibling object named "Essence" with a legacy UI Text under this tree's parent.
        transform.parent.Find("Essence").GetComponent<Text>().text = "Essence: " + PlayerStats.Instance.PlayerEssence;
    }

    public void updatePopup(SkillTree.Skill skill) { // updates the popup when mousing over a skill button

        SkillButton skillButton = getSkillButton(skill);

        // Failsafe for a button not found
        if (skillButton == null) {
            return;    
        }

        popup.SetActive(true); // Popup is only seen when you are hovering over a button

        // Sets the popup position so it is right beside a skill (84 pixels away)
        Vector2 distance = new Vector2(84, 0);
        RectTransform newTransform = popup.GetComponent<RectTransform>();
        // Offsets the popup 84 units to the right of the button's anchored position; this assumes
        // the popup and the buttons share an anchor frame.
        newTransform.anchoredPosition = skillButton.GetComponent<RectTransform>().anchoredPosition + distance;

        // Update the components with the information from skill button
        popup.transform.Find("Title").GetComponent<Text>().text = skillButton.skillName;
        popup.transform.Find("Description").GetComponent<Text>().text = skillButton.description;
        // Shows the same truncated essenceCost × treeCost that unlockSkill charges.
        popup.transform.Find("Cost").GetComponent<Text>().text = (int)(skillButton.essenceCost * treeCost) + " Essence";
    }

    public void disablePopup() // disable the popup
    {
        popup.SetActive(false);
    }


    
}
