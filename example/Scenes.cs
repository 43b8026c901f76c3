using UnityEngine;

/// <summary>
/// The scenes in build-index order, each with the builder that does the engine's part of loading it.
/// </summary>
public static class Scenes
{
    public static void RegisterAll()
    {
        EngineHost.RegisterScene("Tutorial", TutorialScene.Build);
        EngineHost.RegisterScene("Level1 Dungeon", DungeonScene.Build);
        EngineHost.RegisterScene("Level1 Miniboss", MinibossScene.Build);
        EngineHost.RegisterScene("Level1 Finalboss", FinalbossScene.Build);
        // Nothing in the Death scene is looked up by the scripts.
        EngineHost.RegisterScene("Death", () => { });
    }
}
