using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

/// <summary>
/// The LevelEditor scene (build index 1), built in code from the scripts' serialized fields.
/// </summary>
internal static class LevelEditorScene
{
    internal static void Build()
    {
        var metadata = Metadata();
        Add<Camera>(Obj("Main Camera"));
        var board = Obj("Board", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
        Add<Canvas>(board);
        var tiles = Obj("Tiles", board);

        var ui = Obj("UI", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
        Add<Canvas>(ui);
        var toolbar = Obj("Toolbar", ui, 0, -860, 1080, 200);
        var buttons = Obj("Buttons", toolbar);
        var search = Input("Search", toolbar, 0, 120);
        var normal = Button("Normal", toolbar, null, -450, 120);
        var level = Button("Level", toolbar, null, -330, 120);

        var newLevel = Obj("NewLevelMenu", ui, 0, 300, 600, 400);
        var generate = Button("Generate", newLevel, null, 0, -150);
        var newLevelMenu = Add<NewLevelMenu>(newLevel, "_xSize", Input("X", newLevel, -150), "_ySize", Input("Y", newLevel),
            "_zSize", Input("Z", newLevel, 150));
        generate.onClick.AddListener(newLevelMenu.GenerateNewLevel);
        Button("New", ui, () => newLevel.SetActive(true), -450, 880);

        var load = Obj("LoadLevelMenu", ui, 0, 880, 400, 100);
        var loadMenu = Add<LoadLevelMenu>(load, "_levelName", Input("Name", load));
        Button("Load", load, null, 250).onClick.AddListener(loadMenu.LoadByInputField);
        var save = Obj("SaveLevelMenu", ui, 0, 760, 400, 100);
        var saveMenu = Add<SaveLevelMenu>(save, "_levelName", Input("Name", save));
        Button("Save", save, null, 250).onClick.AddListener(saveMenu.Save);

        var layers = Obj("Layers", ui, 450, 0);
        var navigator = Add<LayerNavigator>(layers);
        Button("Up", layers, navigator.NavigateUp, 0, 120);
        Button("Down", layers, navigator.NavigateDown);
        Button("Reset", layers, navigator.ResetNavigation, 0, -120);

        var editor = Obj("Editor");
        Add<TileManager>(editor, "_emptyTile", Sprite("empty"), "_empty2x2Tile", Sprite("empty2x2"), "_tileContainer", tiles.transform,
            "_tilePrefab", GameScene.TilePrefab(Image(Prefab("SubTile", 32, 32), "subtile"), Material("Grayscale")), "_metadata", metadata);
        var selector = Add<EditorTileSelector>(editor, "_tileButtonPrefab", GameScene.TileButtonPrefab(), "_tileButtonContainer", buttons.transform);
        search.onValueChanged.AddListener(selector.OnInputChange);
        normal.onClick.AddListener(selector.CreateNormalTiles);
        level.onClick.AddListener(selector.CreateLevelTiles);
        Add<LevelEditor>(editor);
    }

    private static InputField Input(string name, GameObject parent, float x = 0, float y = 0) =>
        Add<InputField>(Obj(name, parent, x, y, 120, 60));
}
