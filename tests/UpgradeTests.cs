/*
 * Tests for the upgrade screen in the Level1 Dungeon scene. Each test starts the scene through
 * Driver, waits 300 frames, then sends key presses, clicks, hovers and leaves by object path and
 * checks PlayerStats, LevelInfo, Time.timeScale and the UI under Canvas/Assets. Open sets the
 * essence balance before pressing B, so each purchase can be checked against a known number. Every
 * skill lookup is built from the Skills prefix, so a renamed UI object breaks these paths.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The upgrade screen (B): skill trees, popup, inventory tab, closing.</summary>
public class UpgradeTests
{
    /// <summary>
    /// Ends in a slash so tree and button names can be appended. The manager lookup trims the slash
    /// to find the object itself.
    /// </summary>
    const string Skills = "Canvas/Assets/SkillTreeManager/";

    /// <summary>
    /// Essence is set before B is pressed, and two frames pass after it, so the screen is open when
    /// the driver is returned.
    /// </summary>
    static Driver Open(int essence)
    {
        var d = Driver.Start("Level1 Dungeon", 1);
        d.Execute("wait 300");
        PlayerStats.Instance.PlayerEssence = essence;
        d.Execute("press B");
        d.Execute("wait 2");
        return d;
    }

    /// <summary>
    /// GameObject.Find returns null for a missing path, so this throws rather than returning a null
    /// button.
    /// </summary>
    static Button Skill(string path) => GameObject.Find(Skills + path).GetComponent<Button>();

    [Fact]
    public void BPausesOpensSkillsAndBuysARootInEachTree()
    {
        var d = Open(30);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameObject.Find(Skills + "Tree Menu") != null);
        foreach (string tree in new[] { "Resolve", "Power", "Agility" })
        {
            // An empty result from Execute is taken to mean the click went through.
            Assert.Equal("", d.Execute("click " + Skills + "Tree Menu/" + tree));
            Assert.Equal("", d.Execute("click " + Skills + tree + " Tree/" + tree));
            Assert.Contains((SkillTree.Skill)System.Enum.Parse(typeof(SkillTree.Skill), tree), PlayerStats.Instance.unlockedSkills);
        }
        Assert.Equal(0, PlayerStats.Instance.PlayerEssence); // 3 × cost 1 × tree cost 10
        Assert.Equal("Essence: 0", GameObject.Find(Skills + "Essence").GetComponent<Text>().text);

        d.Execute("press B");
        d.Execute("wait 2");
        Assert.Null(GameObject.Find("Canvas/Assets"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void UnlockingOpensChildrenAndRefusesWhatIsNotAffordableOrLocked()
    {
        var d = Open(15);
        SkillTreeManager manager = GameObject.Find(Skills.TrimEnd('/')).GetComponent<SkillTreeManager>();
        d.Execute("click " + Skills + "Tree Menu/Resolve");
        Assert.False(Skill("Resolve Tree/Health I").interactable);
        // A locked skill is non-interactable and shows lockedColor as its disabled color. An
        // unlocked one is non-interactable with unlockedColor, so the color tells the two states
        // apart.
        Assert.Equal(manager.lockedColor, Skill("Resolve Tree/Health I").colors.disabledColor);

        d.Execute("click " + Skills + "Resolve Tree/Resolve");
        // 15 - 10 = 5, so the Resolve root cost 10 here.
        Assert.Equal(5, PlayerStats.Instance.PlayerEssence);
        Assert.False(Skill("Resolve Tree/Resolve").interactable);
        Assert.Equal(manager.unlockedColor, Skill("Resolve Tree/Resolve").colors.disabledColor);
        Assert.True(Skill("Resolve Tree/Health I").interactable);

        // Health I costs 10: refused, still unlockable.
        d.Execute("click " + Skills + "Resolve Tree/Health I");
        Assert.Equal(5, PlayerStats.Instance.PlayerEssence);
        Assert.True(Skill("Resolve Tree/Health I").interactable);
        Assert.DoesNotContain(SkillTree.Skill.HealthI, PlayerStats.Instance.unlockedSkills);

        // Health II's parent is locked: refused however much essence there is.
        PlayerStats.Instance.PlayerEssence = 100;
        // Called on the manager directly, since the locked button cannot be clicked.
        Assert.False(manager.unlockSkill(SkillTree.Skill.HealthII, SkillTree.Tree.Resolve));
        Assert.Equal(100, PlayerStats.Instance.PlayerEssence);
    }

    [Fact]
    public void SecondChanceRevivesOnceWithFullHealth()
    {
        var d = Open(110);
        d.Execute("click " + Skills + "Tree Menu/Resolve");
        foreach (string skill in new[] { "Resolve", "Health I", "Sturdy", "Kill Shield", "Second Chance" })
            d.Execute("click " + Skills + "Resolve Tree/" + skill);
        // 110 essence pays for exactly these five skills in this order, leaving 0.
        Assert.Equal(0, PlayerStats.Instance.PlayerEssence);
        Assert.Equal(1, GameObject.Find("Canvas/Halo").GetComponent<Image>().color.a);
        d.Execute("press B");
        d.Execute("wait 2");

        // isInvinc is cleared before each hit so that every takeDamage call counts. The loop stops
        // with 1 health left.
        while (LevelInfo.Instance.getPlayerHealth() > 1) { LevelInfo.Instance.isInvinc = false; LevelInfo.Instance.takeDamage(); }
        LevelInfo.Instance.isInvinc = false;
        // The lethal hit. Health must come back as PlayerStats.PlayerHealth, and the game must not
        // be paused.
        LevelInfo.Instance.takeDamage();
        Assert.Equal(PlayerStats.Instance.PlayerHealth, LevelInfo.Instance.getPlayerHealth());
        Assert.False(LevelInfo.Instance.getPaused());
    }

    [Fact]
    public void HoverShowsThePopupAndLeaveHidesIt()
    {
        // With 0 essence the popup still shows the skill's cost text.
        var d = Open(0);
        d.Execute("click " + Skills + "Tree Menu/Power");
        d.Execute("hover " + Skills + "Power Tree/Fire Rate I");
        GameObject popup = GameObject.Find(Skills + "Popup");
        Assert.Equal("Fire Rate I", popup.transform.Find("Title").GetComponent<Text>().text);
        Assert.Equal("Fire 20% faster.", popup.transform.Find("Description").GetComponent<Text>().text);
        Assert.Equal("20 Essence", popup.transform.Find("Cost").GetComponent<Text>().text);
        d.Execute("leave " + Skills + "Power Tree/Fire Rate I");
        Assert.False(popup.activeSelf);
    }

    [Fact]
    public void InventoryTabShowsOwnedRelicsAndTheShowcase()
    {
        var d = Driver.Start("Level1 Dungeon", 1);
        d.Execute("wait 300");
        // With these two relics added, the test expects Gear in Slot 1 and no Slot 2.
        PlayerStats.Instance.inventory.AddRange(new[] { ItemManager.RelicType.Halo, ItemManager.RelicType.Gear });
        d.Execute("press B");
        d.Execute("wait 2");
        d.Execute("click Canvas/Assets/Inventory Button");
        const string slots = "Canvas/Assets/Inventory/Slots/";
        Assert.Equal("Gear", GameObject.Find(slots + "Slot 1").GetComponent<Image>().sprite.name);
        Assert.Null(GameObject.Find(slots + "Slot 2"));

        d.Execute("click " + slots + "Slot 1");
        Transform showcase = GameObject.Find("Canvas/Assets/Inventory/Relic Showcase").transform;
        Assert.Equal("Gear", showcase.Find("Item Name").GetComponent<Text>().text);
        Assert.Equal("Gear", showcase.Find("Item Sprite").GetComponent<Image>().sprite.name);

        // The exit button must restore time as pressing B does.
        d.Execute("click Canvas/Assets/Exit Button");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void BDoesNothingOnABossFloorOrOverThePauseMenu()
    {
        var d = Driver.Start("Level1 Dungeon", 1);
        d.Execute("wait 300");
        // The pause menu is opened first, so B must not open the upgrade screen over it.
        d.Execute("press Escape");
        d.Execute("wait 2");
        d.Execute("press B");
        d.Execute("wait 2");
        Assert.Null(GameObject.Find("Canvas/Assets"));
        d.Execute("press Escape");
        d.Execute("wait 2");
        // Set directly to stand the player on a miniboss floor. B must then leave both the screen
        // closed and time running.
        LevelInfo.Instance.onMinibossFloor = true;
        d.Execute("press B");
        d.Execute("wait 2");
        Assert.Null(GameObject.Find("Canvas/Assets"));
        Assert.Equal(1f, Time.timeScale);
    }
}
