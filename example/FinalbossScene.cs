using UnityEngine;

/// <summary>
/// "Level1 Finalboss": the fight against two Dualie troopers, a bar each, run by the FinalbossManager.
/// </summary>
public static class FinalbossScene
{
    public static void Build()
    {
        Common.Kit k = Common.MakeKit();
        FinalbossManager manager = Common.BossFight<FinalbossManager>(k, -3.5f, 2.5f, 8);
        manager.boss2 = Common.Dualie(k, manager.bossRoom.transform, "Dualie Trooper 2", 4.5f, 2.5f);
        manager.bossHealth2 = Common.BossBar(GameObject.Find("Canvas"), "Boss Health 2", 190, 8);
        manager.upgrade = k.rifle;
    }
}
