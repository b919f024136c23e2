using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the program as its start does, in a data folder of its own, and drives it with the typed
/// commands; what it prints is kept in Log.
/// </summary>
internal sealed class Play : IDisposable
{
    private readonly TextWriter _console = Console.Out;
    private readonly StringWriter _log = new StringWriter();

    internal Play(string scene = "Game")
    {
        Data = Directory.CreateTempSubdirectory("game-tests").FullName;
        Console.SetOut(_log);
        Program.Start(scene, Data);
    }

    internal string Data { get; }
    internal string Log => _log.ToString();

    /// <summary>
    /// The Game scene with the daily reward claimed.
    /// </summary>
    internal static Play Game() => new Play().Run("click UI/RewardPopup/Claim");

    internal Play Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Commands.Run(command);
        }

        return this;
    }

    internal GameObject Find(string path) => Commands.Find(path);
    internal T Get<T>(string path) => Find(path).GetComponent<T>();
    internal string Text(string path) => Get<Text>(path).text;
    internal bool Shown(string path) => Get<UIAppearance>(path).IsShown;
    internal bool Active(string path) => Find(path).activeInHierarchy;

    internal Play Click(Component target)
    {
        Host.Click(target.gameObject);
        Host.Step();
        return this;
    }

    /// <summary>
    /// Quits and starts a new run on the same saves.
    /// </summary>
    internal Play Restart(string scene = "Game")
    {
        Host.Quit();
        Program.Start(scene, Data);
        return this;
    }

    internal Play OpenLevel(int index) => Run($"click Board/Pan/Tiles/Decorations/#{index}", "wait 1");

    /// <summary>
    /// Colours the level's tiles that match, by number: each toolbar button, then its tiles.
    /// </summary>
    internal Play Colour(Func<Tile, bool> which)
    {
        for (bool clicked = true; clicked;)
        {
            clicked = false;
            foreach (var button in Find("UI/Toolbar/Viewport/Buttons").transform.Cast<Transform>().Select(t => t.GetComponent<TileButton>()))
            {
                Click(button);
                foreach (var tile in TileManager.instance.Tiles.Where(t => t.gameObject.activeInHierarchy && !t.IsShown
                    && t.DecorationLevel == 0 && which(t) && t.Type == GameLogic.instance.GetInternalTypeByGlobalType(button.Type)).ToList())
                {
                    Click(tile);
                    clicked |= tile.IsShown;
                }
            }
        }

        return this;
    }

    /// <summary>
    /// Colours every row and waits for the decorations.
    /// </summary>
    internal Play Finish() => Colour(t => true).Run("wait 4");

    public void Dispose()
    {
        Console.SetOut(_console);
    }
}
