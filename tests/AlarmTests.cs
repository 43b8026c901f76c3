using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Xunit;

/// <summary>
/// The alarm of "Level1 Dungeon", and the rules it rests on.
/// </summary>
public class AlarmTests
{
    [Fact]
    public void AnAlarmRolledOnEntrySendsWavesUntilTheRoomIsCleared()
    {
        var d = Driver.Start("Level1 Dungeon", 2);
        LightManager alarm = LightManager.LightInstance;
        Common.Set(alarm, "AlarmActivationChance", 0.95f);
        float barrels = LevelInfo.Instance.lightBarrelSpawnFactor;
        BattleGround room = Arena.Enter(d);
        LevelInfo.Instance.setGodMode();

        // The roll comes up: the room's lights and the global light take the alarm colour, Alarm
        // Text and the PlayerLight show, the next alarm gets likelier, and the light flashes with
        // its sound.
        Assert.True(alarm.AlarmStateActive);
        Assert.Equal(1, alarm.AlarmActivationChance);
        List<Light2D> lights = Arena.Manager(room).transform.Cast<Transform>().Where(t => t.CompareTag("Light")).Select(t => t.GetComponent<Light2D>()).ToList();
        Assert.All(lights, l => Assert.Equal(alarm.AlarmColor, l.color));
        Assert.Equal(alarm.AlarmColor, alarm.GetComponent<Light2D>().color);
        Assert.True(GameObject.Find("Canvas/Alarm Text").activeSelf && GameObject.Find("hero1/PlayerLight").activeSelf);
        Animator flash = alarm.GetComponent<Animator>();
        AudioSource sounds = GameObject.Find("SoundManager/Sounds").GetComponent<AudioSource>();
        var seen = new HashSet<string>();
        for (int i = 0; i < 70; i++)
        {
            d.Execute("wait 1");
            seen.Add(flash.state);
            if (flash.state == "turnOn") seen.Add(sounds.lastOneShot.name);
        }
        Assert.Superset(new HashSet<string> { "turnOn", "turnOff", "alarm" }, seen);

        // A wave fades in, held still, and then goes for the player.
        List<GameObject> first = room.getEnemies().ToList();
        for (int i = 0; i < 60 && room.getEnemies().Count == first.Count; i++) d.Execute("wait 10");
        Enemy wave = room.getEnemies().Except(first).First().GetComponent<Enemy>();
        Assert.Equal(0, wave.GetComponent<SpriteRenderer>().color.a);
        Assert.False(Arena.Get<bool>(wave, "mobile"));
        d.Execute("wait 30");
        Assert.Equal(1, wave.GetComponent<SpriteRenderer>().color.a);
        d.Execute("wait 25");
        Assert.NotEqual("PATROL", Arena.Get<string>(wave, "state"));

        // Clearing the room turns the alarm off.
        while (Arena.Get<bool>(room, "spawningWave")) d.Execute("wait 5");
        Arena.KillAll(room);
        d.Execute("wait 60");
        Assert.False(alarm.AlarmStateActive);
        Assert.All(lights, l => Assert.Equal(alarm.DefaultColor, l.color));
        Assert.False(GameObject.Find("Canvas").transform.Find("Alarm Text").gameObject.activeSelf);
        Assert.False(GameObject.Find("hero1").transform.Find("PlayerLight").gameObject.activeSelf);
        Assert.Equal("idle", flash.state);
        Assert.Equal(barrels, LevelInfo.Instance.lightBarrelSpawnFactor);
    }
}
