/*
 * Drives "Level1 Dungeon" with start argument 3 and checks that pausing is all-or-nothing. Run
 * starts the scene and executes its commands in order. AssertPaused checks the four signs of a
 * pause together, so a pause that stops time but leaves the menu hidden or the music playing
 * fails. The tests cover toggling with Escape and P, input ignored while paused, Escape during the
 * fade-in, and Escape over the upgrade screen.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Pausing in "Level1 Dungeon", and the rules it rests on.
/// </summary>
public class PauseTests
{
    /// <summary>
    /// GameObject.Find returns only active objects, so this is false both for a missing path and
    /// for a hidden panel.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;
    static bool MusicPlaying() => GameObject.Find("SoundManager").GetComponent<AudioSource>().isPlaying;

    static Driver Run(params string[] commands)
    {
        var d = Driver.Start("Level1 Dungeon", 3);
        foreach (string c in commands) d.Execute(c);
        return d;
    }

    static void AssertPaused(bool paused)
    {
        // This uses exact equality, so any time scale other than 0 or 1, such as a slow motion
        // still running, fails here.
        Assert.Equal(paused ? 0 : 1, Time.timeScale);
        Assert.Equal(paused, LevelInfo.Instance.getPaused());
        Assert.Equal(paused, Shown("Canvas/PauseMenu"));
        Assert.Equal(!paused, MusicPlaying());
    }

    [Fact]
    public void EscapeOrPPausesAtTheMenusMainPageAndAgainResumes()
    {
        var d = Run("wait 300", "press Escape", "wait 1");
        AssertPaused(true);
        Assert.True(Shown("Canvas/PauseMenu/Main"));
        d.Execute("click Canvas/PauseMenu/Main/Achievements Button");
        Assert.True(Shown("Canvas/PauseMenu/Achievements"));

        float time = Time.time;
        d.Execute("hold D");
        d.Execute("wait 20");
        // With the time scale at 0, Time.time does not advance and holding D moves hero1 nowhere.
        Assert.Equal(time, Time.time);
        Assert.Equal(Vector3.zero, GameObject.Find("hero1").transform.position);

        d.Execute("press Escape");
        d.Execute("wait 11");
        AssertPaused(false);
        // D is still held from before the pause, so once time runs again hero1 walks east without
        // a new key press.
        Assert.True(GameObject.Find("hero1").transform.position.x > 0.9f);

        d.Execute("release D");
        d.Execute("press P");
        d.Execute("wait 2");
        AssertPaused(true);
        Assert.True(Shown("Canvas/PauseMenu/Main")); // switchBack: the menu opens at its top again
        Assert.False(Shown("Canvas/PauseMenu/Achievements"));
        d.Execute("press P");
        d.Execute("wait 1");
        AssertPaused(false);
    }

    [Fact]
    public void WhilePausedClicksAndKeysDoNothingAndTheResumeButtonResumes()
    {
        // Left click, Q and F are each pressed while paused. Ammo still at 8, the force bar at 150
        // and hero1 at the origin show that none of them acted.
        var d = Run("wait 300", "mouse 3 3", "press Escape", "wait 1", "press Mouse0", "wait 1", "press Q", "wait 1", "press F", "wait 5");
        Assert.Equal("8", GameObject.Find("Canvas/Weapon Icon/Ammo").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(150, LevelInfo.Instance.getForceBar());
        Assert.Equal(Vector3.zero, GameObject.Find("hero1").transform.position);
        Assert.Equal("", d.Execute("click Canvas/PauseMenu/Main/Resume"));
        AssertPaused(false);
    }

    [Fact]
    public void EscapeDuringTheFadeInChangesNothing()
    {
        var d = Run("wait 30", "press Escape");
        Assert.Equal("", d.Execute("wait 5"));
        // During the fade-in the level already reports paused, yet Escape opens no menu. After the
        // fade it unpauses by itself.
        Assert.True(LevelInfo.Instance.getPaused());
        Assert.False(Shown("Canvas/PauseMenu"));
        d.Execute("wait 200");
        AssertPaused(false);
    }

    [Fact]
    public void PausingOnTheUpgradeScreenClosesItFirst()
    {
        var d = Run("wait 300", "press B", "wait 1");
        Assert.True(Shown("Canvas/Assets"));
        d.Execute("press Escape");
        d.Execute("wait 2");
        // The first Escape both closes the upgrade screen and pauses, so a second Escape is needed
        // to resume.
        Assert.False(Shown("Canvas/Assets"));
        AssertPaused(true);
        d.Execute("press Escape");
        d.Execute("wait 1");
        AssertPaused(false);
    }
}
