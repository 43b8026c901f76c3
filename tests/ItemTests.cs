using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Relics in treasure rooms, interactables taken with E or on touch, enemy drops.</summary>
public class ItemTests
{
    static T[] Tagged<T>(string tag) => GameObject.FindGameObjectsWithTag(tag).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

    static ItemManager.RelicType[] AllRelics => (ItemManager.RelicType[])Enum.GetValues(typeof(ItemManager.RelicType));

    /// <summary>
    /// Seed 1 grows a treasure room west of the entry; the player walks into it owning `owned`. Returns
    /// the relic the room dropped (null when none).
    /// </summary>
    static Item WalkIntoTreasureRoom(Driver d, params ItemManager.RelicType[] owned)
    {
        foreach (string line in new[] { "wait 300", "hold W", "wait 5", "release W", "hold A", "wait 120" })
            d.Execute(line);
        PlayerStats.Instance.inventory.AddRange(owned); // set in the corridor: relics that speed the player up carry it only a little further
        foreach (string line in new[] { "wait 40", "release A", "wait 20" })
            d.Execute(line);
        return GameObject.Find("Grid/Treasure E(Clone)").GetComponentInChildren<Item>();
    }

    [Fact]
    public void TreasureRoomRelicIsHighlightedAndTakenWithE()
    {
        var d = Driver.Start("Level1 Dungeon", 1);
        Item relic = WalkIntoTreasureRoom(d);
        Assert.NotNull(relic);
        Assert.Equal(relic.highlightSprite, relic.GetComponent<SpriteRenderer>().sprite);
        GameObject prompt = GameObject.Find("Canvas/Interact Text(Clone)");
        Assert.Equal("Take", prompt.transform.Find("Text").GetComponent<Text>().text);

        d.Execute("press E");
        d.Execute("wait 12");
        Assert.Equal(new[] { relic.relicType }, PlayerStats.Instance.inventory);
        Assert.True(relic == null);
        Assert.False(prompt.activeSelf);
    }

    [Fact]
    public void DroppedRelicIsUnownedAndNeverASecondActiveOne()
    {
        // Owning the Stopwatch (active) and everything but Halo, Dynamite and Spyglass leaves only the Halo.
        var owned = AllRelics.Except(new[] { ItemManager.RelicType.Halo, ItemManager.RelicType.Dynamite, ItemManager.RelicType.Spyglass });
        Assert.Equal(ItemManager.RelicType.Halo, WalkIntoTreasureRoom(Driver.Start("Level1 Dungeon", 1), owned.ToArray()).relicType);

        // With every relic owned the room drops nothing.
        Assert.Null(WalkIntoTreasureRoom(Driver.Start("Level1 Dungeon", 1), AllRelics));
    }

    [Fact]
    public void RelicsTakeTheirInstantEffects()
    {
        // Halo: the second chance, and the Halo icon shows.
        var d = Driver.Start("Level1 Dungeon", 1);
        WalkIntoTreasureRoom(d, AllRelics.Where(r => r != ItemManager.RelicType.Halo).ToArray());
        d.Execute("press E");
        d.Execute("wait 2");
        Assert.True(PlayerStats.Instance.SecondChanceEnabled);
        Assert.Equal(1f, GameObject.Find("Canvas/Halo").GetComponent<Image>().color.a);

        // Heart Container: 2 more health, and healed by 2 (from 5 of 6).
        d = Driver.Start("Level1 Dungeon", 1);
        WalkIntoTreasureRoom(d, AllRelics.Where(r => r != ItemManager.RelicType.HeartContainer).ToArray());
        LevelInfo.Instance.takeDamage();
        d.Execute("press E");
        d.Execute("wait 2");
        Assert.Equal(7, LevelInfo.Instance.getPlayerHealth());

        // An active relic (only inactive ones owned) becomes the weapon ability's icon.
        d = Driver.Start("Level1 Dungeon", 1);
        Item active = WalkIntoTreasureRoom(d, ItemManager.Instance.relics.Where(r => !r.isActive).Select(r => r.relicType).ToArray());
        Assert.True(ItemManager.Instance.getRelic(active.relicType).isActive);
        d.Execute("press E");
        d.Execute("wait 2");
        Assert.Equal(ItemManager.Instance.getRelic(active.relicType).highlightSprite,
            GameObject.Find("Canvas/Ability Icons/Weapon Ability/Icon").GetComponent<Image>().sprite);
    }

    [Fact]
    public void KitsHealRestoreForceAndTheNearestIsTargeted()
    {
        var d = Driver.Start("Level1 Dungeon", 1);
        d.Execute("wait 300");
        LevelInfo level = LevelInfo.Instance;
        level.takeDamage();
        level.useForce(60);
        GameObject health = level.itemDrops[0].dropObject, mana = level.itemDrops[1].dropObject;
        // An enemy's own list rolls each entry: two health kits (0.4 and 0.5 away) and a mana kit.
        level.rollForDrop(GameObject.Find("hero1").transform.position, new[] {
            new LevelInfo.ItemDrop { dropObject = health, dropRate = 1 }, new LevelInfo.ItemDrop { dropObject = health, dropRate = 1 },
            new LevelInfo.ItemDrop { dropObject = mana, dropRate = 1 } });
        d.Execute("wait 12");
        Assert.Empty(Tagged<ManaKit>("Interactable")); // Instant: taken on touch
        Assert.Equal(120f, level.getForceBar());

        HealthKit[] kits = Tagged<HealthKit>("Interactable").OrderBy(k => (k.transform.position - GameObject.Find("hero1").transform.position).magnitude).ToArray();
        Assert.Equal(2, kits.Length);
        Assert.Equal(kits[0].highlightSprite, kits[0].GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(kits[1].defaultSprite, kits[1].GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("Heal", GameObject.Find("Canvas/Interact Text(Clone)/Text").GetComponent<Text>().text);
        d.Execute("press E");
        d.Execute("wait 12");
        Assert.True(kits[0] == null && kits[1] != null);
        Assert.Equal(6, level.getPlayerHealth()); // 5 + 2, capped at the maximum
        Assert.Equal(kits[1].highlightSprite, kits[1].GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void KilledEnemyDropsFromTheLevelListBesideIt()
    {
        var d = Driver.Start("Level1 Dungeon", 1);
        foreach (string line in new[] { "wait 300", "hold W", "wait 5", "release W", "hold D", "wait 175", "release D", "wait 2" })
            d.Execute(line);
        LevelInfo.ItemDrop[] drops = LevelInfo.Instance.itemDrops;
        AHPTrooper ahp = Tagged<AHPTrooper>("Enemy")[0];
        BurstTrooper burst = Tagged<BurstTrooper>("Enemy")[0];

        // No roll succeeds: nothing drops.
        drops[0].dropRate = drops[1].dropRate = 0;
        ahp.getHit(100);
        d.Execute("wait 2");
        Assert.Null(GameObject.Find("New Game Object"));

        // Only the mana kit rolls: it drops just beside the enemy.
        drops[1].dropRate = 1;
        Vector3 at = burst.transform.position;
        burst.getHit(100);
        d.Execute("wait 2");
        Transform drop = GameObject.Find("New Game Object").transform.GetChild(0);
        Assert.Equal("Mana Kit(Clone)", drop.name);
        Assert.InRange((drop.position - at).magnitude, 0.39f, 0.41f);
    }
}
