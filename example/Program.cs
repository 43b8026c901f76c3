using System;

/// <summary>
/// The start: `dotnet run --project example -- "SCENE" [SEED]`, then one command a line on standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "Level1 Dungeon";
        int seed = args.Length > 1 ? int.Parse(args[1]) : 1;
        Driver driver = Driver.Start(scene, seed);
        string line;
        while (!UnityEngine.EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            string answer = driver.Execute(line);
            if (answer.Length > 0) Console.WriteLine(answer);
        }
    }
}
