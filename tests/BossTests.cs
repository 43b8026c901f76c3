using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The miniboss fight and the final boss fight, from the intro to the exit.
/// </summary>
public class BossTests
{
    /// <summary>
    /// Transform.Find also reaches inactive children, so a bar can be looked up whether or not it
    /// is showing; the Canvas itself must be active.
    /// </summary>
    static Slider Bar(string name) => GameObject.Find("Canvas").transform.Find(name).GetComponent<Slider>();

    /// <summary>
    /// Aims at the boss and fires, sidestepping away from it, until its bar shows a hit.
    /// </summary>
    static void ShootUntilHit(Driver d, GameObject boss, Slider bar)
    {
        float before = bar.value;
        // Stops at the first change of the bar; 60 rounds of 13 frames bound the search before the
        // assert fails.
        for (int i = 0; i < 60 && bar.value == before; i++)
        {
            Vector3 p = boss.transform.position;
            // Walks left (A) when the boss is right of hero1 and right (D) otherwise, so each shot
            // is followed by a step away from it.
            string key = p.x > GameObject.Find("hero1").transform.position.x ? "A" : "D";
            // Invariant formatting keeps a dot as the decimal separator whatever the machine's
            // culture.
            d.Execute(FormattableString.Invariant($"mouse {p.x} {p.y}"));
            d.Execute("press Mouse0");
            d.Execute("hold " + key);
            d.Execute("wait 13");
            d.Execute("release " + key);
        }
        Assert.NotEqual(before, bar.value);
    }

    /// <summary>Puts hero1 in the opened doorway (as if walked there) and walks north.</summary>
    static void WalkToExit(Driver d, int frames)
    {
        GameObject.Find("hero1").transform.position = new Vector3(0.5f, 6.5f, 0);
        d.Execute("mouse 0.5 18");
        d.Execute("hold W");
        d.Execute("wait " + frames);
    }

    [Fact]
    public void MinibossIntroFightDeathAndExit()
    {
        var d = Driver.Start("Level1 Miniboss", 1);
        LevelInfo level = LevelInfo.Instance;
        GameObject boss = GameObject.Find("Dualie Trooper");
        Slider bar = Bar("Boss Health");
        d.Execute("wait 100");
        Assert.True(level.getPaused());
        Assert.False(GameObject.Find("hero1").GetComponent<PlayerController>().isMobile());
        // 100 frames in, the intro is still running: the game is paused, hero1 cannot move, the
        // bar is only part filled and the camera sits on the boss.
        Assert.InRange(bar.value, 1, bar.maxValue - 1);
        Assert.Equal(boss.transform.position, GameObject.Find("CameraPos").transform.position);

        d.Execute("wait 220");
        // By frame 320 the intro is over and the bar is full.
        Assert.True(BossManager.Instance.started);
        Assert.False(level.getPaused());
        Assert.Equal(bar.maxValue, bar.value);
        Assert.Equal(4, Camera.main.orthographicSize);
        Assert.True(GameObject.Find("hero1").GetComponent<PlayerController>().isMobile());

        ShootUntilHit(d, boss, bar);
        // Leaves the player below full health, so the refill after the boss dies can be seen.
        level.takeDamage();
        // One health left, so the next hit kills it.
        boss.GetComponent<Boss>().setHealth(1);
        ShootUntilHit(d, boss, bar);
        Assert.False(bar.gameObject.activeSelf);
        Assert.True(level.getPaused());
        d.Execute("wait 40");
        // Unity's overloaded == reports the destroyed boss as null.
        Assert.True(boss == null);
        Assert.Empty(GameObject.FindGameObjectsWithTag("EnemyProjectile"));
        Assert.True(level.getPlayerHealth() < PlayerStats.Instance.PlayerHealth);

        d.Execute("wait 105");
        // 145 frames after the kill, health is back to full and the door's collider is off.
        Assert.Equal(PlayerStats.Instance.PlayerHealth, level.getPlayerHealth());
        Assert.False(level.getPaused());
        Assert.False(GameObject.Find("Grid/Boss Room/Door").GetComponent<BoxCollider2D>().enabled);
        Assert.NotNull(GameObject.Find("Grid/Boss Room/Unknown"));

        WalkToExit(d, 80);
        // After 80 frames of walking the scene has not changed yet; the next 150 frames cover the
        // load.
        Assert.Equal("Level1 Miniboss", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Exit Room"));
        d.Execute("wait 150");
        Assert.Equal("Level1 Dungeon", SceneManager.GetActiveScene().name);
        Assert.Equal(level.minibossFloor + 1, level.getFloor());
        Assert.False(level.onMinibossFloor);
    }

    [Fact]
    public void ABossKilledBetweenItsTwoShotsFiresNoMore()
    {
        var d = Driver.Start("Level1 Miniboss", 1);
        d.Execute("wait 320");
        int count = 0, last = 0;
        // Advances one frame at a time until the projectile count rises, so the kill lands right
        // after the first gun fires; 300 frames bound the search.
        for (int i = 0; i < 300 && count <= last; i++)
        {
            last = count;
            d.Execute("wait 1");
            count = GameObject.FindGameObjectsWithTag("EnemyProjectile").Length;
        }
        Assert.True(count > last);

        // The first gun has just fired; its second shot comes 0.12 s later.
        GameObject.Find("Dualie Trooper").GetComponent<Enemy>().getHit(12);
        d.Execute("wait 20");
        // A boss death clears enemy projectiles, as the miniboss test shows, so any projectile
        // here would be a second shot fired after death.
        Assert.Empty(GameObject.FindGameObjectsWithTag("EnemyProjectile"));
    }

    [Fact]
    public void FinalFightEndsWhenBothBarsAreEmptyAndTheClosingWordsHoldThePlayer()
    {
        var d = Driver.Start("Level1 Finalboss", 1);
        LevelInfo level = LevelInfo.Instance;
        // Read before the fight; the floor after the boss gets (int)(rooms × 1.2f) + 1, e.g. 10 →
        // 13.
        int rooms = level.maxRooms;
        GameObject boss = GameObject.Find("Dualie Trooper"), boss2 = GameObject.Find("Dualie Trooper 2");
        Slider bar = Bar("Boss Health"), bar2 = Bar("Boss Health 2");
        d.Execute("wait 320");
        Assert.True(BossManager.Instance.started);
        Assert.Equal(bar.maxValue, bar.value);

        // Each boss's hits reach its own bar.
        ShootUntilHit(d, boss2, bar2);
        Assert.Equal(bar.maxValue, bar.value);

        // One boss down leaves the other fighting.
        boss.GetComponent<Boss>().setHealth(1);
        ShootUntilHit(d, boss, bar);
        Assert.False(bar.gameObject.activeSelf);
        Assert.True(bar2.gameObject.activeSelf);
        Assert.False(level.getPaused());

        boss2.GetComponent<Boss>().setHealth(1);
        ShootUntilHit(d, boss2, bar2);
        Assert.False(bar2.gameObject.activeSelf);
        Assert.True(level.getPaused());
        d.Execute("wait 145");
        Assert.False(level.getPaused());
        Assert.Equal("Rifle(Clone)", GameObject.Find("hero1").GetComponent<Shooting>().weapon.name);
        Assert.Equal("24", GameObject.Find("Canvas/Weapon Icon/Ammo").GetComponent<Text>().text);

        // Near the exit the closing words play, and the player is held until clicks close them.
        WalkToExit(d, 100);
        Transform box = GameObject.Find("Canvas").transform.Find("Dialogue Box");
        // W is still held from WalkToExit, so an unchanged position shows that the dialogue keeps
        // hero1 in place, not a lack of input.
        Vector3 held = GameObject.Find("hero1").transform.position;
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal(TextRepository.DevText[0][0], box.Find("Text").GetComponent<Text>().text);
        // One click per sentence; the click after the last sentence closes the box.
        foreach (string sentence in TextRepository.DevText[0])
        {
            d.Execute("wait 20");
            Assert.Equal(held, GameObject.Find("hero1").transform.position);
            Assert.Equal(sentence, box.Find("Text").GetComponent<Text>().text);
            d.Execute("press Mouse0");
        }
        d.Execute("wait 1");
        Assert.False(box.gameObject.activeSelf);
        d.Execute("wait 100");
        Assert.Equal("Level1 Dungeon", SceneManager.GetActiveScene().name);
        Assert.Equal(level.bossFloor + 1, level.getFloor());
        Assert.Equal("Rifle", level.currWeapon.name);
        // The room count is raised only at the end of the new floor's fade-in.
        d.Execute("wait 150");
        Assert.Equal((int)(rooms * 1.2f) + 1, level.maxRooms);
    }
}
