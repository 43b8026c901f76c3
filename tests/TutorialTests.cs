using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The tutorial's phases in order, from the start, and the gates they rest on.</summary>
public class TutorialTests
{
    Driver d;
    static TutorialManager T => TutorialManager.TutInstance;
    static Transform Hero => GameObject.Find("hero1").transform;

    void Run(params string[] lines)
    {
        foreach (string line in lines) Assert.Equal(line + ": ", line + ": " + d.Execute(line));
    }

    void Walk(string key, int frames) => Run("hold " + key, "wait " + frames, "release " + key);

    void Mouse(Vector2 p) => d.Execute(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y));

    void Until(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++) d.Execute("wait 1");
        Assert.True(done());
    }

    /// <summary>Set-up where walking there would take long.</summary>
    static void Put(float x, float y) => Hero.position = new Vector3(x, y, 0);

    static bool Closed(int door) => T.doors[door].GetComponent<BoxCollider2D>().enabled;

    /// <summary>The gates the TutorialManager has open.</summary>
    static string Gates()
    {
        var open = new List<string>();
        if (T.isPlayerMobile()) open.Add("move");
        if (T.canPlayerShoot()) open.Add("shoot");
        if (T.canPlayerDrag()) open.Add("drag");
        if (T.canPlayerTeleport()) open.Add("blink");
        if (T.canPlayerWeaponAbility()) open.Add("ability");
        if (T.canPlayerRecall()) open.Add("recall");
        if (T.canPlayerViewUpgrades()) open.Add("upgrades");
        if (T.canPlayerLookWhileImmobile()) open.Add("look");
        return string.Join(" ", open);
    }

    /// <summary>Text scene `entry`: each sentence in turn, a click each, with every action locked.</summary>
    void Read(int entry)
    {
        Until(() => TextManager.Instance.texting, 1);
        foreach (string sentence in TextRepository.TutorialText[entry])
        {
            Assert.Equal(sentence, GameObject.Find("Canvas/Dialogue Box/Text").GetComponent<Text>().text);
            Assert.True(Gates() == "" || Gates() == "look");
            Run("press Mouse0", "wait 2");
        }
        Assert.False(TextManager.Instance.texting);
        Run("wait 1");
    }

    /// <summary>The step after a text scene: the gates it opens (shooting opens 0.2 s late).</summary>
    void Step(string gates)
    {
        Run("wait 12");
        Assert.Equal(gates, Gates());
    }

    [Fact]
    public void TutorialPlaysThroughItsPhasesIntoTheDungeon()
    {
        d = Driver.Start("Tutorial", 1);
        Until(() => TextManager.Instance.texting, 200);
        Assert.False(GameObject.Find("Canvas").transform.Find("ForceBar").gameObject.activeSelf);
        Read(0);
        Step("move");
        Walk("D", 130);                       // through the corridor: room 1 shows, its doors lock behind
        Assert.InRange(Hero.position.x, 11.5f, 11.7f);
        Assert.True(Closed(0) && Closed(1) && T.enemies[0].activeSelf);
        Read(1);
        Step("move");
        Walk("S", 30);                        // off the way: sent back up
        Assert.Equal(-2.25f, Hero.position.y);
        Read(2);
        Put(25.5f, 0);
        Walk("D", 10);
        Read(3);
        Step("move shoot");
        Assert.True(GameObject.Find("Weapon Icon") != null);
        GameObject enemy0 = T.enemies[0];
        for (int i = 0; i < 40 && enemy0.GetComponent<Collider2D>().enabled; i++)
        {
            Mouse(enemy0.transform.position);
            Run("press Mouse0", "wait 14");
        }
        Until(() => TextManager.Instance.texting, 60);
        Read(4);
        Step("move shoot");
        Assert.False(Closed(0) || Closed(1));
        Walk("D", 70);                        // into room 2: its door locks, the three troopers show
        Assert.True(Closed(2) && T.enemies[3].activeSelf);
        Read(5);
        Step("move drag");
        Assert.True(GameObject.Find("Canvas/ForceBar") != null && GameObject.Find("Canvas/Ability Icons/Hold Ability") != null);

        // What the right button holds follows the pointer (the explosive barrel, loosened for this, so
        // that the check doesn't rest on the plain barrels' class, which may patrol)...
        Rigidbody2D keg = T.explosiveBarrel.GetComponent<Rigidbody2D>();
        keg.constraints = RigidbodyConstraints2D.FreezeRotation;
        Mouse(keg.position);
        Run("hold Mouse1", "wait 2");
        Mouse(new Vector2(36, 3.5f));
        Run("wait 20");
        Assert.True((keg.position - new Vector2(36, 3.5f)).magnitude < 0.3f);
        Walk("D", 20);                        // ...walking out past the line sends the player back
        Assert.Equal(33.25f, Hero.position.x);
        Mouse(new Vector2(36, -3));           // ...and the closed gate ends the drag
        Run("wait 20", "release Mouse1");
        Assert.True(keg.position.y > 3);
        keg.constraints = RigidbodyConstraints2D.FreezeAll;
        Read(6);
        Step("move drag");
        Vector3[] lined = { new Vector3(35, 0.5f), new Vector3(35, -0.5f), new Vector3(35, -1.5f) };
        for (int i = 0; i < 3; i++) T.barrels[i].transform.position = lined[i];
        Run("wait 1");                        // barrels lined up (set, as above): the manager sets and freezes them
        Assert.Equal(new Vector3(35.25f, -0.5f), T.barrels[1].transform.position);
        Assert.Equal(new Vector3(44, -0.5f), T.enemies[2].transform.position);   // the troopers stood still so far
        Read(7);
        Step("look");

        // They close in to sight range though the barrels hide the player; the player may only aim.
        Mouse(new Vector2(40, 3));
        Walk("D", 10);
        Assert.Equal(33.25f, Hero.position.x);
        Vector2 aim = Hero.Find("FireObject").position - Hero.position;
        Assert.True(Vector2.Dot(aim.normalized, (new Vector2(40, 3) - (Vector2)Hero.position).normalized) > 0.95f);
        Until(() => TextManager.Instance.texting, 300);
        for (int i = 1; i < 4; i++)
        {
            Assert.True(T.enemies[i].GetComponent<TutorialEnemy>().finishedMoving);
            Assert.InRange(((Vector2)(T.enemies[i].transform.position - Hero.position)).magnitude, 8.9f, 9f);
        }
        Read(8);
        Step("drag look");
        Mouse(keg.position);
        Run("hold Mouse1", "wait 2");
        Mouse(new Vector2(36.5f, -3));
        Run("wait 40");
        Assert.True(T.explosiveBarrel.activeSelf);        // beside their line of fire, it holds
        Mouse(new Vector2(38, -0.5f));
        Until(() => !T.explosiveBarrel.activeSelf, 40);   // dragged into their line of fire: it goes off
        Run("release Mouse1", "wait 2");
        Assert.False(T.barrels[1].activeSelf);
        for (int i = 1; i < 4; i++) Assert.False(T.enemies[i].GetComponent<Collider2D>().enabled);
        Until(() => TextManager.Instance.texting, 100);
        Read(9);
        Step("move shoot drag");
        Assert.False(Closed(2));
        Walk("S", 5);                         // through the gap the blast left in the line of barrels
        Walk("D", 40);
        Read(10);
        Step("move shoot drag blink");
        float x = Hero.position.x;
        Mouse(new Vector2(x + 6, 0));
        Run("press F", "wait 55");
        Assert.Equal(135, T.getForceBar());
        Assert.InRange(Hero.position.x, x + 3, x + 4);
        Put(73, 0);
        Walk("D", 25);                        // into room 3: its door locks, its troopers show
        Assert.True(Closed(3) && T.enemies[6].activeSelf);
        Read(11);
        Step("move shoot drag ability");
        Mouse(new Vector2(81, 2.5f));
        Run("press Q", "wait 2");
        Assert.Equal(105, T.getForceBar());
        Walk("D", 12);                        // running in: sent back to the door
        Assert.Equal(75.75f, Hero.position.x);
        Read(12);
        for (int i = 4; i < 7; i++) T.enemies[i].GetComponent<Enemy>().getHit(10);
        Until(() => TextManager.Instance.texting, 60);
        Read(13);
        Step("move shoot drag blink ability upgrades");
        Walk("D", 60);                        // to the end of the room without an upgrade: sent back
        Assert.Equal(79.75f, Hero.position.x);
        Read(14);
        Run("wait 12", "press B", "wait 2", "click Canvas/Assets/SkillTreeManager/Tree Menu/Resolve", "click Canvas/Assets/SkillTreeManager/Resolve Tree/Resolve", "press B", "wait 2");
        Assert.Contains(SkillTree.Skill.Resolve, PlayerStats.Instance.unlockedSkills);
        Walk("D", 10);
        Assert.False(Closed(3));
        Read(15);
        Step("move shoot drag blink ability recall upgrades");
        Assert.False(Closed(4));
        Run("press Alpha1", "wait 2");       // recall to the start, then a few steps
        Until(() => Hero.GetComponent<PlayerController>().isMobile(), 200);
        Assert.Equal(Vector3.zero, Hero.position);
        Walk("D", 8);
        Read(16);
        Put(-5, 0);
        Walk("A", 80);                        // through door 4 into the last room
        Assert.InRange(Hero.position.x, -12.2f, -12);
        Read(17);
        Step("move shoot drag blink ability recall upgrades");
        Walk("A", 40);
        Run("wait 12", "press E");
        Until(() => SceneManager.GetActiveScene().buildIndex == 1, 100);
        Assert.Equal("Level1 Dungeon", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LockedAbilitiesDoNothingBeforeTheirPhase()
    {
        d = Driver.Start("Tutorial", 1);
        Until(() => TextManager.Instance.texting, 200);
        foreach (string hidden in new[] { "Weapon Icon", "ForceBar", "Ability Icons/Hold Ability", "Ability Icons/Blink Ability", "Ability Icons/Weapon Ability", "Ability Icons/Recall Ability" })
            Assert.Null(GameObject.Find("Canvas/" + hidden));

        // A text scene holds the player, but the game still pauses.
        Walk("D", 10);
        Assert.Equal(Vector3.zero, Hero.position);
        Run("press Escape", "wait 2");
        Assert.True(T.getPaused() && GameObject.Find("Canvas/PauseMenu") != null);
        Run("press Escape", "wait 2");
        Read(0);

        // Walking is all phase 1 gives: no shot, blink, weapon ability, recall or upgrade screen.
        Step("move");
        Mouse(new Vector2(3, 0));
        Run("press Mouse0", "wait 2", "press F", "wait 2", "press Q", "wait 2", "press Alpha1", "wait 2", "press B", "wait 60");
        Assert.Equal(150, T.getForceBar());
        Assert.False(T.getPaused() || Hero.GetComponent<PlayerController>().isVanished());
        Assert.Null(GameObject.FindGameObjectWithTag("Projectile"));
        Assert.Null(GameObject.Find("Canvas/Assets"));
        Assert.Equal(Vector3.zero, Hero.position);
        Walk("D", 10);
        Assert.True(Hero.position.x > 0.5f);
    }
}
