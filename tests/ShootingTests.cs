using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shooting in the entry room of "Level1 Dungeon", and the rules it rests on.
/// </summary>
public class ShootingTests
{
    static string Ammo() => GameObject.Find("Canvas/Weapon Icon/Ammo").GetComponent<Text>().text;
    static bool Shown(string path) => GameObject.Find(path) != null;
    static Bomb[] Pool(bool inactiveToo = false) => BulletPool.Instance.GetComponentsInChildren<Bomb>(inactiveToo).Where(b => b.CompareTag("Projectile")).ToArray();

    /// <summary>The spawned-in player, aiming at (x, y).</summary>
    static Driver Ready(float x, float y)
    {
        var d = Driver.Start("Level1 Dungeon", 3);
        d.Execute("wait 300");
        d.Execute($"mouse {x} {y}");
        d.Execute("wait 2");
        return d;
    }

    /// <summary>Clicks n times, `gap` frames apart.</summary>
    static void Click(Driver d, int n, int gap = 13)
    {
        for (int i = 0; i < n; i++) { d.Execute("press Mouse0"); d.Execute("wait " + gap); }
    }

    [Fact]
    public void ClicksFirePooledBulletsCountAmmoDownReloadAndQFiresTheExplosiveRound()
    {
        var d = Ready(3, 3);
        Assert.Equal("8", Ammo());
        Click(d, 1, 1);
        Bomb bullet = Pool().Single();
        Assert.Equal("PlayerBullet(Clone)", bullet.name);
        Vector2 v = bullet.GetComponent<Rigidbody2D>().velocity;
        Assert.Equal(12, v.magnitude, 2);
        Vector2 aim = (new Vector2(3, 3) - (Vector2)bullet.transform.position).normalized;
        Assert.True(Vector2.Dot(v.normalized, aim) > 0.998f); // within the weapon's spread
        Assert.Equal("7", Ammo());
        Click(d, 1, 5); // inside the 0.25 s gap: ignored
        Assert.Equal("7", Ammo());
        d.Execute("wait 30");
        Assert.Empty(Pool()); // the wall sent it back to the pool
        Click(d, 7);
        Assert.Equal("0", Ammo());
        Assert.True(Shown("Canvas/Weapon Icon/Reload Bar"));
        Click(d, 1, 35); // reloading: ignored
        Assert.Equal("0", Ammo());
        Assert.Equal(0.8f, GameObject.Find("Canvas/Weapon Icon/Reload Bar").GetComponent<Image>().fillAmount, 1);
        d.Execute("wait 25");
        Assert.Equal("8", Ammo());
        Assert.False(Shown("Canvas/Weapon Icon/Reload Bar"));

        d.Execute("press R"); // a full magazine doesn't reload
        d.Execute("wait 2");
        Assert.False(Shown("Canvas/Weapon Icon/Reload Bar"));
        Click(d, 1);
        d.Execute("press R");
        d.Execute("wait 2");
        Assert.True(Shown("Canvas/Weapon Icon/Reload Bar"));
        d.Execute("wait 60");
        Assert.Equal("8", Ammo());

        d.Execute("press Q");
        d.Execute("wait 2");
        GameObject round = GameObject.Find("Explosive Round(Clone)");
        Assert.Equal(7.2f, round.GetComponent<Rigidbody2D>().velocity.magnitude, 2);
        Assert.Equal(120, LevelInfo.Instance.getForceBar());
        Assert.Equal("5", GameObject.Find("Canvas/Ability Icons/Weapon Ability/Cooldown").GetComponent<Text>().text);
        Assert.True(Shown("Canvas/Ability Icons/Weapon Ability/CooldownFill"));
        d.Execute("wait 200");
        Assert.True(GameObject.Find("Canvas/Ability Icons/Weapon Ability/CooldownFill").GetComponent<Image>().fillAmount < 0.25f);
        d.Execute("wait 60");
        Assert.False(Shown("Canvas/Ability Icons/Weapon Ability/Cooldown"));
    }

    /// <summary>
    /// The AUTO rifle (the final boss's reward) fires while the button is held, at the fire rate times
    /// its own; Q on a plain Weapon raises both rates by half for 4 seconds.
    /// </summary>
    [Fact]
    public void AnAutoWeaponFiresWhileHeldAndItsAbilityBoostsTheRateForFourSeconds()
    {
        var d = Driver.Start("Level1 Dungeon", 3);
        d.Execute("wait 300");
        GameObject.Find("hero1").GetComponent<Shooting>().swapWeapon(Common.MakeKit().rifle);
        Assert.Equal("24", Ammo());
        Assert.Equal("Rifle Icon", GameObject.Find("Canvas/Weapon Icon").GetComponent<Image>().sprite.name);
        d.Execute("hold Mouse0");
        d.Execute("wait 50");
        Assert.Equal("16", Ammo()); // 8 a second
        d.Execute("release Mouse0");
        d.Execute("wait 20");
        Assert.Equal("16", Ammo());

        d.Execute("press Q");
        d.Execute("wait 1");
        Assert.Equal(6, LevelInfo.Instance.playerFireRate);
        d.Execute("hold Mouse0");
        d.Execute("wait 25");
        d.Execute("release Mouse0");
        Assert.Equal("7", Ammo()); // 18 a second
        d.Execute("wait 200");
        Assert.Equal(4, LevelInfo.Instance.playerFireRate);
        Assert.Equal(2, GameObject.Find("hero1/FireObject").GetComponentInChildren<Weapon>().autoFireRate);
    }

    [Fact]
    public void CritsDoubleShotsAndFireRateFollowTheSkills()
    {
        var d = Ready(3, 3);
        Click(d, 1, 1);
        Assert.False(Pool().Single().isCritical);
        d.Execute("wait 40");

        PlayerStats.Instance.unlockSkill(SkillTree.Skill.OneShot); // the first shot of a full magazine crits
        d.Execute("press R");
        d.Execute("wait 70");
        Click(d, 1, 1);
        Assert.True(Pool().Single().isCritical);
        d.Execute("wait 13");
        Click(d, 1, 1);
        Assert.False(Pool().OrderBy(b => b.transform.position.magnitude).First().isCritical);

        PlayerStats.Instance.unlockSkill(SkillTree.Skill.FireRateII); // 4 × 1.4 shots a second
        d.Execute("wait 40");
        Click(d, 2, 10);
        Assert.Equal("4", Ammo());

        PlayerStats.Instance.unlockSkill(SkillTree.Skill.TwoTap); // a 20% chance of a free second shot
        PlayerStats.Instance.unlockSkill(SkillTree.Skill.CriticalStrikes); // a 25% chance to crit
        int shots = 0, crits = 0;
        for (int i = 0; i < 24; i++) // each click after the last shots and any reload are over
        {
            d.Execute("wait 62");
            Click(d, 1, 7);
            shots += Pool().Length;
            crits += Pool().Count(b => b.isCritical);
        }
        Assert.Equal("4", Ammo()); // 24 clicks from 4 leave 4: second shots cost no ammo
        Assert.True(shots > 24 && crits > 0 && crits < shots, shots + " shots, " + crits + " crits");

        PlayerStats.Instance.unlockSkill(SkillTree.Skill.PrecisionMastery); // every shot crits, from crit bullets
        d.Execute("wait 40");
        Click(d, 1, 1);
        Assert.All(Pool(true), b => Assert.Equal("CritBullet(Clone)", b.name));
        Assert.True(Pool().All(b => b.isCritical));
    }

    [Fact]
    public void BulletsLeavingTheRoomsAreaGoBackToThePool()
    {
        var d = Driver.Start("Level1 Dungeon", 3);
        foreach (string c in new[] { "wait 300", "hold W", "wait 6", "release W", "mouse 20 0.6", "wait 2", "press Mouse0", "wait 40" }) d.Execute(c);
        Bomb bullet = Pool(true).Single(b => b.transform.position.x > 1);
        Assert.False(bullet.gameObject.activeSelf);
        Assert.InRange(bullet.transform.position.x, 7, 7.5f); // the Filter's edge, before any wall
    }

    [Fact]
    public void ABoomerangShotBouncesThriceAndAgainWhenThePoolHandsItOutOnceMore()
    {
        var d = Driver.Start("Level1 Dungeon", 3);
        d.Execute("wait 300");
        PlayerStats.Instance.addItem(ItemManager.RelicType.Boomerang);
        // Slow enough that each wall of the entry room turns it back: west, east, west, then gone.
        GameObject shot = BulletPool.Instance.spawnFromPool("PlayerBullet", new Vector2(0, -3), 4, Quaternion.Euler(0, 0, 90));
        d.Execute("wait 500");
        Assert.True(shot.activeSelf);
        d.Execute("wait 100");
        Assert.False(shot.activeSelf);

        int size = BulletPool.Instance.pools.Find(p => p.tag == "PlayerBullet").size;
        for (int i = 1; i < size; i++)
            BulletPool.Instance.spawnFromPool("PlayerBullet", new Vector2(500, 500), 0, Quaternion.identity).SetActive(false);
        Assert.Same(shot, BulletPool.Instance.spawnFromPool("PlayerBullet", new Vector2(0, -3), 4, Quaternion.Euler(0, 0, 90)));
        d.Execute("wait 120");
        Assert.True(shot.activeSelf);
        Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x > 0);
    }
}
