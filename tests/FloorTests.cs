/*
 * Starts "Level1 Dungeon" through the Driver, uses a floor exit and checks what the following load
 * brings. UseExit serves both tests: it teleports hero1 onto the exit, waits for the "Leave floor"
 * prompt, presses E and waits a frame. The first test reads floor 1's values before leaving and
 * compares them after the reload. The theory sets the floor number directly, so the same exit
 * leads to a boss scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// An exit tile leads on to the next floor, or to the boss scene of a boss floor.
/// </summary>
public class FloorTests
{
    /// <summary>Puts hero1 on the floor's first exit tile, as if walked there, and uses it with E.</summary>
    static void UseExit(Driver d)
    {
        GameObject.Find("hero1").transform.position = GameObject.Find("Exit(Clone)").transform.position;
        d.Execute("wait 12");
        Assert.Equal("Leave floor", GameObject.Find("Canvas/Interact Text(Clone)/Text").GetComponent<Text>().text);
        d.Execute("press E");
        d.Execute("wait 1");
    }

    [Fact]
    public void ExitFadesOutAndLoadsTheNextFloorWithMoreRoomsAndEnemies()
    {
        var d = Driver.Start("Level1 Dungeon", 1);
        d.Execute("wait 150");
        LevelInfo level = LevelInfo.Instance;
        int rooms = GameObject.FindGameObjectsWithTag("Map").Length;
        // Read on floor 1 but checked after the reload: the new floor's Map count must equal it
        // and exceed this floor's count.
        int nextRooms = level.getMaxRooms();
        float spawn = level.getEnemySpawnFactor();
        float lights = level.getLightBarrelSpawnFactor();
        GameObject hero = GameObject.Find("hero1");
        // The Stopwatch's slow motion is still on as the player leaves.
        PlayerStats.Instance.addItem(ItemManager.RelicType.Stopwatch);
        float speed = level.getEnemySpeed();
        // Q fires the Stopwatch. The assert below needs enemy speed quartered, and that slow
        // motion must still be running when the floor changes.
        d.Execute("press Q");
        d.Execute("wait 2");
        Assert.Equal(speed / 4, level.getEnemySpeed());

        UseExit(d);
        Assert.True(level.getPaused());
        d.Execute("wait 25");
        Assert.True(GameObject.Find("FadeScreen").GetComponent<Image>().color.a > 0.3f);
        Assert.True(hero != null);

        d.Execute("wait 200");
        // Unity's overloaded equality makes a destroyed object compare equal to null, so this
        // checks that the reload destroyed the old hero.
        Assert.True(hero == null);
        Assert.Equal("Level1 Dungeon", SceneManager.GetActiveScene().name);
        Assert.Equal(2, level.getFloor());
        Assert.True(nextRooms > rooms);
        Assert.Equal(nextRooms, GameObject.FindGameObjectsWithTag("Map").Length);
        Assert.True(level.getEnemySpawnFactor() > spawn);
        Assert.False(level.getPaused());
        Assert.Equal(lights, level.getLightBarrelSpawnFactor());   // no alarm ran
        d.Execute("wait 400");
        // Enemy speed and sound pitch return to normal only after this further wait, so the slow
        // motion outlasted the floor change.
        Assert.Equal(speed, level.getEnemySpeed());
        Assert.Equal(1f, SoundManager.Instance.Pitch);
    }

    [Theory]
    [InlineData(2, "Level1 Miniboss")]
    [InlineData(4, "Level1 Finalboss")]
    public void ExitOfABossFloorLoadsItsBossScene(int floor, string scene)
    {
        var d = Driver.Start("Level1 Dungeon", 1);
        d.Execute("wait 150");
        LevelInfo level = LevelInfo.Instance;
        // This is set before UseExit so the exit sees a boss floor. The asserts below compare it
        // with minibossFloor and bossFloor instead of assuming which case applies.
        level.floor = floor;

        UseExit(d);
        d.Execute("wait 100");
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(floor, level.getFloor());
        Assert.Equal(floor == level.minibossFloor, level.onMinibossFloor);
        Assert.Equal(floor == level.bossFloor, level.onFinalbossFloor);
        Assert.NotNull(GameObject.Find("Dualie Trooper"));
    }
}
