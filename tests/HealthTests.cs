using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Health and death in "Level1 Dungeon", and the rules they rest on.
/// </summary>
public class HealthTests
{
    static int Health => LevelInfo.Instance.getPlayerHealth();

    /// <summary>
    /// An enemy bullet from 2 units east of hero1, flying at it.
    /// </summary>
    static GameObject Shoot(Driver d)
    {
        GameObject bullet = BulletPool.Instance.spawnFromPool("EnemyBullet", GameObject.Find("hero1").transform.position + new Vector3(2, 0), 8, Quaternion.Euler(0, 0, 90));
        d.Execute("wait 15");
        return bullet;
    }

    static bool Shown(string floatText) => GameObject.Find("Canvas").transform.Find(floatText + "(Clone)") != null;

    [Fact]
    public void EnemyHitsCostHealthTheHaloRevivesOnceAndThenDeathLoads()
    {
        var d = Driver.Start("Level1 Dungeon", 2);
        Arena.Enter(d);
        PlayerStats.Instance.addItem(ItemManager.RelicType.Halo);
        Image halo = GameObject.Find("Canvas/Halo").GetComponent<Image>();
        Assert.Equal(1, halo.color.a);

        // The first enemy attack costs 1 health, shakes the screen and blinks hero1 for 1.5 s.
        Transform shake = GameObject.Find("CameraPos/Shake").transform;
        SpriteRenderer body = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        for (int i = 0; i < 400 && Health == 6; i++) d.Execute("wait 1");
        Assert.Equal(5, Health);
        Assert.NotEqual(Vector3.zero, shake.localPosition);
        var alphas = new HashSet<float>();
        for (int i = 0; LevelInfo.Instance.isInvinc; i++)
        {
            alphas.Add(body.color.a);
            Assert.Equal(5, Health);
            d.Execute("wait 1");
            Assert.True(i < 80, "still invincible after 1.6 s");
        }
        Assert.Equal(new HashSet<float> { 0, 1 }, alphas);

        // At 0 the Halo brings back full health once, with 2 s of invincibility.
        while (Health > 1) { LevelInfo.Instance.isInvinc = false; LevelInfo.Instance.takeDamage(); }
        LevelInfo.Instance.isInvinc = false;
        LevelInfo.Instance.takeDamage();
        Assert.Equal(6, Health);
        Assert.Equal(0, halo.color.a);
        Assert.False(PlayerStats.Instance.SecondChanceEnabled);
        d.Execute("wait 90");
        Assert.True(LevelInfo.Instance.isInvinc);

        // The next time, the screen fades out and the Death scene loads.
        while (Health > 0) { LevelInfo.Instance.isInvinc = false; LevelInfo.Instance.takeDamage(); }
        Image fade = GameObject.Find("Canvas/FadeScreen").GetComponent<Image>();
        Assert.True(LevelInfo.Instance.getPaused());
        d.Execute("wait 60");
        Assert.InRange(fade.color.a, 0.3f, 0.99f);
        d.Execute("wait 40");
        Assert.Equal("Death", SceneManager.GetActiveScene().name);
        Assert.True(LevelInfo.Instance == null && PlayerStats.Instance == null);
    }

    /// <summary>
    /// A bullet costs nothing while invincible, when dodged or when blocked (with its text, and a
    /// block gives no invincibility).
    /// </summary>
    [Fact]
    public void InvincibilityDodgesAndBlocksSpareHealth()
    {
        var d = Driver.Start("Level1 Dungeon", 2);
        d.Execute("wait 150");
        Shoot(d);
        Assert.Equal(5, Health);
        Shoot(d);
        Assert.Equal(5, Health);

        d.Execute("wait 80");
        PlayerStats.Instance.speedBoost();
        Shoot(d);
        Assert.True(Shown("Dodge Text"));
        Assert.Equal(5, Health);

        d.Execute("wait 40");
        PlayerStats.Instance.unlockSkill(SkillTree.Skill.Sturdy);
        for (int i = 0; i < 30 && !Shown("Block Text"); i++)
        {
            LevelInfo.Instance.isInvinc = false;
            LevelInfo.Instance.getHealed(1);
            Shoot(d);
        }
        Assert.True(Shown("Block Text"));
        Assert.Equal(6, Health);
        Assert.False(LevelInfo.Instance.isInvinc);
    }

    [Fact]
    public void WithDodgeSenseOnePooledBulletIsSometimesDodgedAndSometimesNot()
    {
        var d = Driver.Start("Level1 Dungeon", 2);
        d.Execute("wait 150");
        PlayerStats.Instance.unlockSkill(SkillTree.Skill.DodgeSense);
        int size = BulletPool.Instance.pools.Find(p => p.tag == "EnemyBullet").size;
        GameObject shot = null;
        int hits = 0;
        for (int round = 0; round < 8; round++)
        {
            // The pool hands the same bullet out again once every other one has been out.
            for (int i = 1; round > 0 && i < size; i++)
                BulletPool.Instance.spawnFromPool("EnemyBullet", new Vector2(500, 500), 0, Quaternion.identity).SetActive(false);
            int before = Health;
            GameObject bullet = Shoot(d);
            Assert.Same(shot ??= bullet, bullet);
            d.Execute("wait 100");                // dodged, it flies on to the wall
            Assert.False(bullet.activeSelf);
            if (Health < before) hits++;
            LevelInfo.Instance.getHealed(1);
        }
        Assert.InRange(hits, 1, 7);
    }
}
