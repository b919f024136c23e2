/*
 * Loads a saved level from persistentDataPath/<name>.json, the same location SaveLevelMenu writes
 * to, and rebuilds the editor board from it. The board is regenerated at the saved size before the
 * saved LevelData is installed. Tile types are applied later, in a
 * PromiseUtils.WaitForEndOfFrame(1) callback.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Scripts.Utils;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class LoadLevelMenu : MonoSingleton<LoadLevelMenu>
    {
        [SerializeField]
        private InputField _levelName;

        public void LoadByName(string name)
        {
            LoadLevel(name);
        }

        public void LoadByInputField()
        {
            LoadLevel(_levelName.text.Trim());
        }

        private void LoadLevel(string name)
        {
            string fileName = name;

            if (StringUtil.IsNullOrEmpty(fileName))
            {
                return;
            }

            // A name of level1 reads <persistentDataPath>/level1.json; a missing file only logs a
            // warning.
            string path = Application.persistentDataPath + "/" + fileName + ".json";
            if (!File.Exists(path))
            {
                Debug.LogWarning(string.Format("Level file not found: {0}", path));
                return;
            }

            string json = File.ReadAllText(path);
            LevelData levelData = JsonConvert.DeserializeObject<LevelData>(json);

            NewLevelMenu.instance.GenerateNewLevel(levelData.Size.x, levelData.Size.y, levelData.Size.z);
            // Must follow GenerateNewLevel, which installs an empty LevelData of the given size;
            // assigning before it would let that empty data overwrite the loaded data.
            LevelEditor.instance.LevelData = levelData;
            PromiseUtils.WaitForEndOfFrame(1).Done(() =>
            {
                foreach (var tileData in levelData.TileInternalTypeCoords)
                {
                    var tile = TileManager.instance.Tiles.FirstOrDefault(candidate => candidate.Coord == tileData.Key);
                    // Stored values are internal types; the board and metadata use global types,
                    // which also index Metadata.Tiles below.
                    var type = levelData.GetGlobalTypeByInternalType(tileData.Value);
                    tile.SetType(type);

                    var sizeX = TileManager.instance.Metadata.Tiles[type].TileSize.x;
                    var sizeY = TileManager.instance.Metadata.Tiles[type].TileSize.y;

                    tile.Init((int)tile.Coord.x, (int)tile.Coord.y, (int)tile.Coord.z, decorationLevel: 0, sizeX, sizeY);
                }
            });
                
        }

        protected override void InternalInit()
        {
        }

        protected override void InternalOnDestroy()
        {
        }
    }
}
