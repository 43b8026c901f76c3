/// <summary>
/// "Level1 Miniboss": the fight against the Dualie trooper, run by the MinibossManager.
/// </summary>
public static class MinibossScene
{
    public static void Build()
    {
        Common.BossFight<MinibossManager>(Common.MakeKit(), 0.5f, 2.5f, 12);
    }
}
