/*
 * Routes skill-button clicks and hovers to the SkillTree that owns the given tree value; any value
 * other than Resolve or Power goes to the agility tree. A purchase happens only if that tree's
 * isUnlockable passes and its unlockSkill succeeds. After every unlock attempt, and once at Start,
 * PlayerStats.HighestCost is reset to the largest getHighestCost of the three trees. openUI and
 * closeUI toggle the tree menu and the three tree panels, and exitButton returns control to
 * LevelInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class SkillTreeManager : MenuNav
{
    public GameObject resolveTreeObject;
    public GameObject powerTreeObject;
    public GameObject agilityTreeObject;
    public GameObject treeMenuObject;

    public SkillTree resolveTree;
    public SkillTree powerTree;
    public SkillTree agilityTree;
    /// <summary>
    /// Serialized but not read anywhere in the shown methods.
    /// </summary>
    [SerializeField] private string upgradeColor;
    [SerializeField] private string greyColor;

    public Color unlockedColor;
    public Color lockedColor;

    void Start()
    {
        player = GameObject.Find("hero1");
        // Reads each tree's skillButtons, which SkillTree.Start fills, so those trees should be
        // initialised first.
        PlayerStats.Instance.HighestCost = getHighestCost();
        
    }

    void Update() 
    {

    }



    public bool unlockSkill(SkillTree.Skill skill, SkillTree.Tree tree) // Unlock a skill; return true if successfully unlocked
    {
        bool success = false;

        // The tree argument comes from the button's tree field, which SkillTree.Start sets to that
        // tree's currTree.
        if (tree == SkillTree.Tree.Resolve) {
            
            // If unlockable, unlock the skill
            if (resolveTree.isUnlockable(skill)) {
                success = resolveTree.unlockSkill(skill);
            }
        } else if (tree == SkillTree.Tree.Power) {
            
            // If unlockable, unlock the skill
            if (powerTree.isUnlockable(skill)) {
                success = powerTree.unlockSkill(skill);
            }
        } else {
            
            // If unlockable, unlock the skill
            if (agilityTree.isUnlockable(skill)) {
                success = agilityTree.unlockSkill(skill);
            }
        }


        // Reached only when the tree's unlockSkill reported a paid purchase; otherwise the list is
        // left alone.
        if (success) {
            PlayerStats.Instance.unlockedSkills.Add(skill); // add the skill to unlocked skills
            Debug.Log(skill + " added");
        }


        // Recomputed even after a failed attempt, so HighestCost always reflects the current
        // unlock state.
        PlayerStats.Instance.HighestCost = getHighestCost(); // Update the cost display
        return success;
    }

    public void updatePopup(SkillTree.Skill skill, SkillTree.Tree tree) // Update popup when skill is being hovered over
    {
        switch(tree) {
            case SkillTree.Tree.Resolve:
                resolveTree.updatePopup(skill);
                break;
            case SkillTree.Tree.Power:
                powerTree.updatePopup(skill);
                break;
            default:
                agilityTree.updatePopup(skill);
                break;

        }
    }

    public void disablePopup(SkillTree.Tree tree) // Disable the popup
    {
        switch(tree) {
            case SkillTree.Tree.Resolve:
                resolveTree.disablePopup();
                break;
            case SkillTree.Tree.Power:
                powerTree.disablePopup();
                break;
            default:
                agilityTree.disablePopup();
                break;

        }
    }


    public void openUI() // Open the UI
    {
        treeMenuObject.SetActive(true);
        // Looks for a child named "Essence" under this manager, not the one
        // SkillTree.updateEssence writes under a tree's parent.
        transform.Find("Essence").GetComponent<Text>().text = "Essence: " + PlayerStats.Instance.PlayerEssence;
        resolveTreeObject.SetActive(false);
        powerTreeObject.SetActive(false);
        agilityTreeObject.SetActive(false);
    }

    public void closeUI() // Close all the trees in the skill tree manager
    {
        resolveTreeObject.SetActive(false);
        powerTreeObject.SetActive(false);
        agilityTreeObject.SetActive(false);
    }

    public void exitButton() // Exit the UI and resume the game
    {
        LevelInfo.Instance.upgradeScreen();
    }

    public int getHighestCost() {
        // Takes the largest of the three trees' current highest costs.
        return Mathf.Max(resolveTree.getHighestCost(), powerTree.getHighestCost(), agilityTree.getHighestCost());
    }
    
}
