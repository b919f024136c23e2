/*
 * Drives the LevelEditor scene through typed UI commands, then checks the board, the LevelData and
 * the log. Every test starts from NewLevel, which types 3, 2 and 2 into the new-level menu, so the
 * board holds 3 × 2 × 2 = 12 tiles. The helpers read the live singletons that the commands change.
 * The restored toolbar lists types -1 to 9, so button #n has type n - 1 and #0 is the eraser.
 */
using System.IO;
using System.Linq;
using Assets.Scripts;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Vector3Int = Assets.Scripts.Vector3Int;

/// <summary>
/// The LevelEditor scene's jobs, on a new 3 by 2 by 2 level. The toolbar's first button is the
/// eraser, then one button a tile type: grass 1, sand 2, … house 6.
/// </summary>
public class EditorTests
{
    /// <summary>
    /// Read again on each use, so after a load it returns whatever LevelData the editor holds at
    /// that moment.
    /// </summary>
    private static LevelData Data => LevelEditor.instance.LevelData;

    private static Play NewLevel() => new Play("LevelEditor").Run("click UI/New", "type UI/NewLevelMenu/X 3",
        "type UI/NewLevelMenu/Y 2", "type UI/NewLevelMenu/Z 2", "click UI/NewLevelMenu/Generate");

    private static string Sprite(int tile) => TileManager.instance.Tiles[tile].GetComponentInChildren<Image>().sprite.name;

    /// <summary>
    /// Returns button types in child order, so it reflects whatever the last search or toolbar
    /// switch built.
    /// </summary>
    private static int[] ButtonTypes(Play play) =>
        play.Find("UI/Toolbar/Buttons").transform.Cast<Transform>().Select(t => t.GetComponent<TileButton>().Type).ToArray();

    [Fact]
    public void NewLevel_BuildsAnEmptyBoardOfTheTypedSize()
    {
        using var play = NewLevel();

        Assert.Equal(12, TileManager.instance.Tiles.Count);
        Assert.Equal(new Vector3Int(3, 2, 2), Data.Size);
        Assert.Empty(Data.TileInternalTypeCoords);
        Assert.False(play.Active("UI/NewLevelMenu"));
    }

    [Fact]
    public void Painting_ByClickAndBySweepingWithTheMouseHeld()
    {
        // After sand is picked, entering #0/#1 without a held button leaves it empty, while #0/#2
        // and #0/#3 are painted under Mouse0. Sand is the second type used, so the mapping is
        // global 0 then 1, and #0/#3, at (1, 0, 0), holds internal 1.
        using var play = NewLevel().Run("click Board/Tiles/#0/#0", "click UI/Toolbar/Buttons/#2", "enter Board/Tiles/#0/#1",
            "hold Mouse0", "enter Board/Tiles/#0/#2", "enter Board/Tiles/#0/#3");

        Assert.Equal(new[] { "grass", "empty", "sand", "sand" }, Enumerable.Range(0, 4).Select(Sprite));
        Assert.Equal(new[] { 0, 1 }, Data.InternalTypeToGlobalTypeMapping);
        Assert.Equal(1, Data.TileInternalTypeCoords[new Vector3Int(1, 0, 0)]);
    }

    [Fact]
    public void Erasing_ByTheEraserAndARightClickRemovesTheCoords()
    {
        // #0/#0 is cleared by a right click and #0/#1 by the eraser; either way the coord leaves
        // the map and Type returns to null.
        using var play = NewLevel().Run("click Board/Tiles/#0/#0", "click Board/Tiles/#0/#1", "rclick Board/Tiles/#0/#0",
            "click UI/Toolbar/Buttons/#0", "click Board/Tiles/#0/#1");

        Assert.Empty(Data.TileInternalTypeCoords);
        Assert.Equal("empty", Sprite(0));
        Assert.Null(TileManager.instance.Tiles[1].Type);
    }

    [Fact]
    public void Search_ListsTilesByNameAndEmptyTextRestoresTheToolbar()
    {
        // Typing O keeps only the matching buttons, types 3, 5, 6 and 8; empty text brings back
        // all eleven.
        using var play = NewLevel().Run("type UI/Toolbar/Search O");
        Assert.Equal(new[] { 3, 5, 6, 8 }, ButtonTypes(play));

        play.Run("type UI/Toolbar/Search");
        Assert.Equal(Enumerable.Range(-1, 11), ButtonTypes(play));
    }

    [Fact]
    public void LevelTilesToolbar_PaintsLevelTiles()
    {
        // Button #1, type 0, of the level toolbar marks tile 0 as a level tile.
        using var play = NewLevel().Run("click UI/Toolbar/Level", "click UI/Toolbar/Buttons/#1", "click Board/Tiles/#0/#0");

        Assert.Equal(new[] { -1, 0, 1, 2 }, ButtonTypes(play));
        Assert.True(TileManager.instance.Tiles[0].IsLevelTile);
        Assert.Equal("level1", Sprite(0));
    }

    [Fact]
    public void Undo_RestoresThePreviousTypeAndASecondUndoRedoes()
    {
        // One undo clears the first paint. Then grass and sand go on the same tile, and an undo
        // returns Type 0; pressing shift and Z again gives 1 back.
        using var play = NewLevel().Run("click Board/Tiles/#0/#0", "hold LeftShift", "key Z", "release LeftShift");
        Assert.Null(TileManager.instance.Tiles[0].Type);
        Assert.Empty(Data.TileInternalTypeCoords);

        play.Run("click Board/Tiles/#0/#0", "click UI/Toolbar/Buttons/#2", "click Board/Tiles/#0/#0", "hold LeftShift", "key Z", "release LeftShift");
        Assert.Equal(0, TileManager.instance.Tiles[0].Type);

        play.Run("hold LeftShift", "key Z");
        Assert.Equal(1, TileManager.instance.Tiles[0].Type);
    }

    [Fact]
    public void Layers_ShowOneRowUpOrDownAndResetShowsAll()
    {
        // With two rows, one Up shows row #0 only and two more show row #1 only; Down goes back
        // and Reset shows both.
        using var play = NewLevel().Run("click UI/Layers/Up");
        Assert.True(play.Active("Board/Tiles/#0") && !play.Active("Board/Tiles/#1"));

        play.Run("click UI/Layers/Up", "click UI/Layers/Up");
        Assert.True(!play.Active("Board/Tiles/#0") && play.Active("Board/Tiles/#1"));

        play.Run("click UI/Layers/Down");
        Assert.True(play.Active("Board/Tiles/#0") && !play.Active("Board/Tiles/#1"));

        play.Run("click UI/Layers/Reset");
        Assert.True(play.Active("Board/Tiles/#0") && play.Active("Board/Tiles/#1"));
    }

    [Fact]
    public void Save_WritesTheLevelUnderItsTypedName()
    {
        // An empty name writes no file; after typing mine, the file holds exactly the serialized
        // LevelData.
        using var play = NewLevel().Run("click Board/Tiles/#0/#0", "click UI/SaveLevelMenu/Save");
        Assert.Empty(Directory.GetFiles(play.Data, "*.json"));

        play.Run("type UI/SaveLevelMenu/Name mine", "click UI/SaveLevelMenu/Save");
        var path = Path.Combine(play.Data, "mine.json");
        Assert.Equal(JsonConvert.SerializeObject(Data), File.ReadAllText(path));
        Assert.Contains("saved to " + path, play.Log);
    }

    [Fact]
    public void Load_RebuildsTheSavedLevelAndAMissingNameChangesNothing()
    {
        using var play = NewLevel().Run("click UI/Toolbar/Buttons/#6", "click Board/Tiles/#0/#0", "type UI/SaveLevelMenu/Name mine",
            "click UI/SaveLevelMenu/Save");
        var saved = JsonConvert.SerializeObject(Data);

        // The restart reuses the data folder, and the wait lets the load rebuild the board before
        // it is checked.
        play.Restart("LevelEditor").Run("type UI/LoadLevelMenu/Name mine", "click UI/LoadLevelMenu/Load", "wait 0.1");
        Assert.Equal(saved, JsonConvert.SerializeObject(Data));
        Assert.Equal("house", Sprite(0));
        Assert.Equal(256, ((RectTransform)TileManager.instance.Tiles[0].transform).sizeDelta.x);

        var loaded = Data;
        // A missing name only logs a warning, keeping the same LevelData instance and its 12
        // tiles.
        play.Run("type UI/LoadLevelMenu/Name missing", "click UI/LoadLevelMenu/Load");
        Assert.Contains("Warning: Level file not found", play.Log);
        Assert.Same(loaded, Data);
        Assert.Equal(12, TileManager.instance.Tiles.Count);
    }

    [Fact]
    public void PrintCoords_LogsTheTilesCoord()
    {
        using var play = NewLevel().Run("menu Board/Tiles/#0/#3 Print coords");
        Assert.Contains("(1, 0, 0)", play.Log);
    }
}
