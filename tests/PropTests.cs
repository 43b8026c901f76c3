/*
 * Drives prop scenes through TypedPlay and judges barrels, explosive barrels and roombas by their
 * effects: objects destroyed or deactivated, soot and debris counts, player health and rigidbody
 * velocities. Count looks only at root objects by exact name, while Debris is counted by tag. Each
 * test starts its own scene. The first test uses the props already in TypedPlay.Room, and the
 * other three place props at coordinates with TypedPlay.Put.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Barrels, explosive barrels and roombas.</summary>
public class PropTests
{
    static int Count(string name) => EngineHost.RootObjects().Count(g => g.name == name);

    [Fact]
    public void ShotsSetOffAnExplosiveBarrelAndBreakABarrelIntoPieces()
    {
        TypedPlay.Start(3, true);
        BattleGround room = TypedPlay.Room;
        GameObject expl = room.GetComponentInChildren<ExplBarrel>().gameObject, barrel = room.GetComponentInChildren<Barrel>().gameObject;
        // Enemy count and health are read before the shot so that the blast's cost to each can be
        // measured.
        int enemies = room.getEnemies().Count, health = LevelInfo.Instance.getPlayerHealth();
        // The two-frame wait after aiming lets the aim settle before the click. Three frames later
        // the barrel is already inactive, and ten more destroy it.
        TypedPlay.Do(TypedPlay.Mouse(TypedPlay.At(expl)) + "|wait 2|press Mouse0|wait 3");
        Assert.False(expl.activeSelf);
        TypedPlay.Do("wait 10");
        Assert.True(expl == null);
        Assert.Equal(1, Count("Soot(Clone)"));
        // The player loses exactly 1 health, so the player stands within the blast.
        Assert.Equal(health - 1, LevelInfo.Instance.getPlayerHealth());
        Assert.True(room.getEnemies().Count < enemies);

        TypedPlay.Do("hold W|wait 20|release W|" + TypedPlay.Mouse(TypedPlay.At(barrel)) + "|wait 2");
        // Six hits break it; each knocks it back, and one shot of the magazine meets the last enemy.
        for (int i = 0; i < 7; i++) TypedPlay.Do("press Mouse0|wait 15");
        TypedPlay.Do("wait 40");
        Assert.True(barrel == null);
        // A broken barrel leaves two Debris pieces, so the impact test below expects 4 for two
        // barrels.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Debris").Length);
    }

    [Fact]
    public void APropSetInAWallVanishesAndARoombaTurnsBackAtWalls()
    {
        TypedPlay.Start(1);
        GameObject inWall = TypedPlay.Put<Barrel>(5.9f, 2.5f), onFloor = TypedPlay.Put<Barrel>(0, -3), roomba = TypedPlay.Put<Roomba>(-3, 2.5f);
        // This starts at 0 while the roomba starts at x = -3, so the minimum records its westmost
        // reach, later checked to two decimals as -5.65.
        float least = 0;
        for (int i = 0; i < 200; i++)
        {
            TypedPlay.Do("wait 1");
            least = Mathf.Min(least, roomba.transform.position.x);
        }
        Assert.True(inWall == null);
        Assert.True(onFloor != null);
        Assert.Equal(-5.65f, least, 2);
        // Being more than half a unit east of that reach shows the roomba turned back instead of
        // stopping at the wall.
        Assert.True(roomba.transform.position.x > least + 0.5f);
    }

    [Fact]
    public void ABlastAFifthOfASecondLaterHurtsPushesThrowsAndChains()
    {
        TypedPlay.Start(1);
        // The crate stands 1.3 above the first barrel and the loose pieces 1.2 below it. An upward
        // velocity on one and a downward velocity on the other show the blast pushes outward.
        GameObject first = TypedPlay.Put<ExplBarrel>(1.2f, -1), second = TypedPlay.Put<ExplBarrel>(2.7f, -1), crate = TypedPlay.Put<Barrel>(1.2f, 0.3f);
        GameObject pieces = UnityEngine.Object.Instantiate(crate.GetComponent<Barrel>().brokenPrefabs[0], new Vector2(1.2f, -2.2f), Quaternion.identity);
        TypedPlay.Do("mouse 1.2 -1|wait 2|press Mouse0");
        for (int i = 0; i < 20 && first.activeSelf; i++) TypedPlay.Do("wait 1");
        Assert.False(first.activeSelf);
        TypedPlay.Do("wait 9");
        Assert.Equal(6, LevelInfo.Instance.getPlayerHealth());
        // Nine frames after the first barrel goes inactive, nothing has been hurt yet. Two frames
        // later health drops by 1 and the second barrel has gone off too.
        Assert.True(second.activeSelf);
        TypedPlay.Do("wait 2");
        Assert.Equal(5, LevelInfo.Instance.getPlayerHealth());
        Assert.False(second.activeSelf);
        Assert.True(crate.GetComponent<Rigidbody2D>().velocity.y > 5);
        Assert.All(pieces.GetComponentsInChildren<Rigidbody2D>(), p => Assert.True(p.velocity.y < -1));
        TypedPlay.Do("wait 12");
        Assert.Equal(2, Count("Soot(Clone)"));

        // The blast left the barrel one shot from breaking.
        TypedPlay.Do("wait 40");
        TypedPlay.Do(TypedPlay.Mouse(TypedPlay.At(crate)) + "|wait 2|press Mouse0|wait 30");
        Assert.True(crate == null);
    }

    [Fact]
    public void FastImpactsBreakABarrelAndSetOffAnExplosiveBarrel()
    {
        TypedPlay.Start(1);
        GameObject thrown = TypedPlay.Put<Barrel>(3, -3), standing = TypedPlay.Put<Barrel>(0, -3), expl = TypedPlay.Put<ExplBarrel>(3, 2);
        // Mouse1 grabs the barrel at (3, -3) and drags it west onto the one at (0, -3). Two broken
        // barrels at two pieces each give 4 Debris.
        TypedPlay.Do("mouse 3 -3|wait 2|hold Mouse1|wait 1|mouse -3 -3|wait 8|release Mouse1");
        Assert.True(thrown == null);
        Assert.True(standing == null);        // the impact shares the speed: both go at 20, both break
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Debris").Length);

        // This drag is never released, so the explosive barrel goes off while still held.
        TypedPlay.Do("mouse 3 2|wait 2|hold Mouse1|wait 1|mouse 9 2|wait 8");
        Assert.False(expl.activeSelf);
    }
}
