/*
 * Drives the game through typed commands and checks its abilities by what the scene shows
 * afterwards. TypedPlay holds the one Driver every step goes through: Start replaces it with a new
 * run of the level, Do feeds it bar-separated commands such as hold, press, mouse and wait, and
 * the other helpers read hero1, the force and the current battle room. Each check sees the state
 * left by every command before it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The typed play that the ability and prop tests share: the start of "Level1 Dungeon" with its fade
/// over, the walk east into the battle room of seed 3, and props set down in the entry room.
/// </summary>
static class TypedPlay
{
    /// <summary>
    /// Replaced by each Start; every helper acts on the run started last.
    /// </summary>
    public static Driver D;

    public static void Do(string commands)
    {
        // Split on the bar only, with nothing trimmed, so no spaces may sit beside a bar.
        foreach (string c in commands.Split('|')) D.Execute(c);
    }

    public static void Start(int seed, bool fight = false)
    {
        D = Driver.Start("Level1 Dungeon", seed);
        Do("wait 250");
        if (!fight) return;
        // Seed 3: the room east of the entry locks behind hero1, at (17.9, 0.5).
        Do("hold W|wait 5|release W|hold D|wait 180|release D");
        Assert.True(Hero.GetComponent<PlayerController>().getIsFighting());
    }

    public static GameObject Hero => GameObject.Find("hero1");
    public static Vector2 At(GameObject go) => go.transform.position;
    public static float Force => LevelInfo.Instance.getForceBar();
    public static BattleGround Room => LevelInfo.Instance.currRoom.GetComponentInChildren<BattleGround>();
    public static string Mouse(Vector2 p) => "mouse " + p.x + " " + p.y;

    /// <summary>A copy of the scene's prop prefab of class T at (x, y) in the room hero1 is in.</summary>
    public static GameObject Put<T>(float x, float y) where T : Object
    {
        // barrelPrefabs are searched first, then lightBarrelPrefabs, then the explBarrelPrefab
        // under Grid; the first holding a T wins, and First throws InvalidOperationException if
        // none does.
        GameObject prefab = LevelInfo.Instance.barrelPrefabs.Concat(LevelInfo.Instance.lightBarrelPrefabs)
            .Append(GameObject.Find("Grid").GetComponentInChildren<BattleGround>().explBarrelPrefab).First(p => p.GetComponent<T>() != null);
        return UnityEngine.Object.Instantiate(prefab, new Vector2(x, y), Quaternion.identity, LevelInfo.Instance.currRoom.transform);
    }
}

/// <summary>Blink, recall, drag and throw, ult, the relics' Q, god mode and the force bar.</summary>
public class AbilityTests
{
    static GameObject Icon(string path) => GameObject.Find("Canvas").transform.Find("Ability Icons/" + path).gameObject;

    [Fact]
    public void BlinkRecallAndAWallFromTypedInput()
    {
        TypedPlay.Start(1);
        PlayerController player = TypedPlay.Hero.GetComponent<PlayerController>();
        // From the east opening toward a far pointer: 4 units on, into the corridor (not fighting).
        TypedPlay.Do("hold W|wait 5|release W|hold D|wait 55|release D|mouse 20 0.5|wait 2");
        float from = TypedPlay.At(TypedPlay.Hero).x;
        // A blink takes 15 of the 150 force each run starts with.
        TypedPlay.Do("press F|wait 1");
        Assert.True(player.isVanished());
        Assert.Equal(135, TypedPlay.Force);
        Assert.True(Icon("Blink Ability/Cooldown").activeSelf);
        TypedPlay.Do("wait 60");
        // The blink covers 4 units, however far the pointer lies.
        Assert.Equal(from + 4, TypedPlay.At(TypedPlay.Hero).x, 0.01f);
        // A press during the cooldown is refused: force stays 135.
        TypedPlay.Do("press F|wait 60");
        Assert.Equal(135, TypedPlay.Force);

        TypedPlay.Do("press Alpha1|wait 60");
        Assert.Equal(Vector2.zero, TypedPlay.At(TypedPlay.Hero));
        TypedPlay.Do("wait 200");
        Assert.False(Icon("Blink Ability/Cooldown").activeSelf);

        // Toward the west wall, away from its opening: it stops on the last floor cell.
        TypedPlay.Do("hold S|wait 20|release S|hold A|wait 25|release A|mouse -9 -2|wait 2|press F|wait 60");
        Assert.InRange(TypedPlay.At(TypedPlay.Hero).x, -6f, -5f);
    }

    [Fact]
    public void WhileFightingRecallAndABlinkIntoACorridorAreRefused()
    {
        TypedPlay.Start(3, true);
        TypedPlay.Do("hold A|wait 25|release A|wait 2");
        Vector2 at = TypedPlay.At(TypedPlay.Hero);
        // Recall is refused while fighting: no vanish, no move.
        TypedPlay.Do("press Alpha1|wait 60");
        Assert.False(TypedPlay.Hero.GetComponent<PlayerController>().isVanished());
        Assert.Equal(at, TypedPlay.At(TypedPlay.Hero));
        // 4 units west is the corridor behind the locked door (at x 12.5).
        TypedPlay.Do(TypedPlay.Mouse(at - new Vector2(4.5f, 0)) + "|wait 2|press F|wait 60");
        // 15 force is gone, yet hero1 has not crossed the locked door.
        Assert.Equal(135, TypedPlay.Force);
        Assert.Equal(at, TypedPlay.At(TypedPlay.Hero));
    }

    [Fact]
    public void DraggingCarriesAPropAndPowerPushThrowsItOnRelease()
    {
        TypedPlay.Start(1);
        GameObject crate = TypedPlay.Put<Barrel>(3, -3);
        // Holding Mouse1 on the barrel grabs it, and it follows the pointer to (3, 2) within 0.2
        // units in 30 frames.
        TypedPlay.Do("mouse 3 -3|wait 2|hold Mouse1|wait 1|mouse 3 2|wait 30");
        Assert.True((TypedPlay.At(crate) - new Vector2(3, 2)).magnitude < 0.2f);
        TypedPlay.Do("release Mouse1|wait 2");
        // Without PowerPush the release just drops it, and carrying a prop cost no force.
        Assert.True(crate.GetComponent<Rigidbody2D>().velocity.magnitude < 0.5f);
        Assert.Equal(150, TypedPlay.Force);

        PlayerStats.Instance.unlockSkill(SkillTree.Skill.PowerPush);
        // The pointer still rests on the barrel at (3, 2), so this grabs it again; with PowerPush
        // the release throws it away from hero1.
        TypedPlay.Do("hold Mouse1|wait 10|release Mouse1|wait 1");
        Vector2 v = crate.GetComponent<Rigidbody2D>().velocity;
        Assert.True(v.magnitude > 8 && Vector2.Dot(v, TypedPlay.At(crate) - TypedPlay.At(TypedPlay.Hero)) > 0);
    }

    [Fact]
    public void ShockwavePushesPropsWhereTheBlinkLands()
    {
        TypedPlay.Start(1);
        PlayerStats.Instance.unlockSkill(SkillTree.Skill.Shockwave);
        GameObject crate = TypedPlay.Put<Barrel>(4.2f, 0);
        // From the origin the blink reaches (4, 0), beside the barrel at 4.2, and the landing
        // shockwave pushes it east.
        TypedPlay.Do("mouse 4 0|wait 2|press F|wait 53");
        Assert.True(crate.GetComponent<Rigidbody2D>().velocity.x > 0.5f);
        Assert.True(LevelInfo.Instance.isInvinc);
    }

    [Fact]
    public void WithTheCrownADragHoldsAnEnemyForForceAndHurtsIt()
    {
        TypedPlay.Start(3, true);
        GameObject enemy = TypedPlay.Room.getEnemies().OrderBy(e => (TypedPlay.At(e) - TypedPlay.At(TypedPlay.Hero)).magnitude).First();
        TypedPlay.Do(TypedPlay.Mouse(TypedPlay.At(enemy)) + "|wait 1|hold Mouse1|wait 5|release Mouse1");
        // Without the Crown the drag costs no force.
        Assert.Equal(150, TypedPlay.Force);

        PlayerStats.Instance.addItem(ItemManager.RelicType.Crown);
        TypedPlay.Do(TypedPlay.Mouse(TypedPlay.At(enemy)) + "|wait 1|hold Mouse1|wait 1");
        // With the Crown the hold takes 9 force at once and keeps draining; 200 frames later the
        // enemy has left the room's list.
        Assert.Equal(141, TypedPlay.Force);
        TypedPlay.Do("wait 200");
        Assert.True(TypedPlay.Force < 141);
        Assert.DoesNotContain(enemy, TypedPlay.Room.getEnemies());
    }

    [Fact]
    public void TheUltNeedsItsSkillAndVolleysEveryEnemyWhileInvincible()
    {
        TypedPlay.Start(3, true);
        // Without the UltimateAbility skill X spends nothing and its icon stays hidden.
        TypedPlay.Do("press X|wait 2");
        Assert.Equal(150, TypedPlay.Force);
        Assert.False(Icon("Ult Ability").activeSelf);

        PlayerStats.Instance.unlockSkill(SkillTree.Skill.UltimateAbility);
        Assert.True(Icon("Ult Ability").activeSelf);
        TypedPlay.Do("press X|wait 1");
        // The ult costs 120 of the 150 force and makes hero1 invincible; within 100 frames no
        // enemy is left.
        Assert.Equal(30, TypedPlay.Force);
        Assert.True(LevelInfo.Instance.isInvinc);
        TypedPlay.Do("wait 100");
        Assert.Empty(TypedPlay.Room.getEnemies());
    }

    [Fact]
    public void QUsesTheRelicsAbilitiesWithTheirCostAndCooldown()
    {
        TypedPlay.Start(1);
        PlayerStats.Instance.addItem(ItemManager.RelicType.Stopwatch);
        TypedPlay.Do("wait 30");
        Assert.Equal("Stopwatch Highlight", Icon("Weapon Ability/Icon").GetComponent<Image>().sprite.name);
        TypedPlay.Do("press Q|wait 2");
        // Stopwatch: pitch 0.25, enemy speed 20 instead of 80, and 30 force spent.
        Assert.Equal(0.25f, SoundManager.Instance.Pitch);
        Assert.Equal(20, LevelInfo.Instance.getEnemySpeed());
        Assert.Equal(120, TypedPlay.Force);
        Assert.True(Icon("Weapon Ability/Cooldown").activeSelf);
        // The slow-down is over 330 frames on, and after 300 more the cooldown icon is hidden.
        TypedPlay.Do("wait 330");
        Assert.Equal(1f, SoundManager.Instance.Pitch);
        Assert.Equal(80, LevelInfo.Instance.getEnemySpeed());
        TypedPlay.Do("wait 300");
        Assert.False(Icon("Weapon Ability/Cooldown").activeSelf);

        // Dynamite: the next 3 shots are bombs, the 4th a plain bullet.
        TypedPlay.Start(1);
        PlayerStats.Instance.addItem(ItemManager.RelicType.Dynamite);
        TypedPlay.Do("mouse 3 3|wait 30|press Q|wait 2");
        for (int i = 0; i < 4; i++) TypedPlay.Do("press Mouse0|wait 15");
        // Counts the explosive rounds at the scene root after four shots 15 frames apart.
        Assert.Equal(3, EngineHost.RootObjects().Count(g => g.name == "Explosive Round(Clone)"));

        // Spyglass: 7 volleys at every enemy of the battle room.
        TypedPlay.Start(3, true);
        PlayerStats.Instance.addItem(ItemManager.RelicType.Spyglass);
        int enemies = TypedPlay.Room.getEnemies().Count;
        TypedPlay.Do("wait 30|press Q|wait 40");
        Assert.True(TypedPlay.Room.getEnemies().Count < enemies);
    }

    [Fact]
    public void TheForceBarFlashesRedWhenShortAndGodModeNeedsGodEnabled()
    {
        TypedPlay.Start(1);
        Image bar = GameObject.Find("ForceBar").GetComponent<Image>();
        Assert.Equal(1f, bar.fillAmount);
        LevelInfo.Instance.useForce(140);
        TypedPlay.Do("mouse 3 0|wait 2|press F|wait 1");
        // The refused blink spends nothing: the bar shows 10/150 and flashes red, then stops 15
        // frames later.
        Assert.Equal(10 / 150f, bar.fillAmount, 3);
        Assert.Equal(Color.red, bar.color);
        Assert.False(TypedPlay.Hero.GetComponent<PlayerController>().isVanished());
        TypedPlay.Do("wait 15");
        Assert.NotEqual(Color.red, bar.color);

        TypedPlay.Do("press I|wait 2");
        Assert.Equal(6, LevelInfo.Instance.getPlayerHealth());
        PlayerStats.Instance.GodEnabled = true;
        TypedPlay.Do("press I|wait 2");
        // God mode then sets both health and force to 9999.
        Assert.Equal(9999, LevelInfo.Instance.getPlayerHealth());
        Assert.Equal(9999, TypedPlay.Force);
    }
}
