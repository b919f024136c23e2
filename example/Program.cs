using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host: registers the scenes, loads the one named on the command line and runs the typed
/// commands, a frame after each.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "Game", Environment.GetEnvironmentVariable("GAME_DATA") ?? "saves");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Commands.Run(line);
        }

        Host.Quit();
    }

    /// <summary>
    /// Saves (PlayerPrefs, level files, icons) go to the data folder.
    /// </summary>
    public static void Start(string scene, string dataFolder)
    {
        Host.Reset(Path.GetFullPath(dataFolder));
        Host.SetScreen(1080, 1920);
        Host.Platform = RuntimePlatform.Android;
        Host.RegisterScene("Game", 0, GameScene.Build);
        Host.RegisterScene("LevelEditor", 1, LevelEditorScene.Build);
        SceneManager.LoadScene(scene);
        Host.Step();
    }
}
