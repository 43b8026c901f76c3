using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One node in a tree. Its state is mirrored from the owning SkillTree, which sets tree, isUnlocked
/// and isUnlockable.
/// </summary>
[System.Serializable]
public class SkillButton : MonoBehaviour
{
    public GameObject skillTreeManagerObject;
    public bool isUnlockable = true;
    SkillTreeManager skillTreeManager;
    public SkillTree.Skill skill;
    public SkillTree.Tree tree;
    public string skillName;
    public Sprite icon;
    public string description;
    public string unlockableDescription;
    public float essenceCost;
    public bool isUnlocked;

    void Start()
    {
        skillTreeManager = skillTreeManagerObject.GetComponent<SkillTreeManager>();
    }

    public void onClick()
    {
        if (isUnlocked) { // Don't do anything if already unlocked
            return;
        }
        // The purchase is routed through the manager so that prerequisite and cost checks apply;
        // the local flag is only set on success.
        if (skillTreeManager.unlockSkill(skill, tree)) { // Tries to unlock the skill
            isUnlocked = true; // Set local unlocked to true
        }

    }

    public void onHover() // When your mouse hovers over the skill button, display the popup with more info
    {
        skillTreeManager.updatePopup(skill, tree);
    }

    public void onLeave() // Disable the popup when no longer hovering over
    {
        skillTreeManager.disablePopup(tree);
    }

    public void updateButtonState() // updates the button's state according to if it's locked or unlocked
    {
        Button button = GetComponent<Button>();
        // Fetched again here because SkillTree.Start can call this before this button's own Start
        // has run.
        skillTreeManager = skillTreeManagerObject.GetComponent<SkillTreeManager>();
        ColorBlock block = button.colors;

        // Updates the state and block colors
        if(isUnlocked) {
            button.interactable = false;
            block.disabledColor = skillTreeManager.unlockedColor;
        } else if (!isUnlockable) {
            button.interactable = false;
            block.disabledColor = skillTreeManager.lockedColor;
        } else {
            button.interactable = true;
        }
        button.colors = block;

    }



}
