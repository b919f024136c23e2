/*
 * Creates an empty editor level of a given size: it builds the board through TileManager, gives
 * LevelEditor fresh LevelData of the same size, then hides the menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    /// <summary>
    /// Menu to create a new level on current tile board.
    /// </summary>
    public class NewLevelMenu : MonoSingleton<NewLevelMenu>
    {
        [SerializeField]
        private InputField _xSize;
        [SerializeField]
        private InputField _ySize;
        [SerializeField]
        private InputField _zSize;

        public void GenerateNewLevel(int x, int y, int z)
        {
            var size = new Vector3Int(x, y, z);
            TileManager.instance.GenerateNewLevel(size);
            // Replaces any LevelData being edited; LoadLevelMenu relies on assigning its own data
            // after this call.
            LevelEditor.instance.LevelData = new LevelData(size);
            Debug.Log(string.Format("Generated {0}:{1}:{2} sized level", x, y, z));
            gameObject.SetActive(false);
        }

        //Called by UI button.
        public void GenerateNewLevel()
        {
            // Convert.ToInt32 throws FormatException for empty or non-numeric text.
            var x = Convert.ToInt32(_xSize.text);
            var y = Convert.ToInt32(_ySize.text);
            var z = Convert.ToInt32(_zSize.text);
            GenerateNewLevel(x, y, z);
        }

        protected override void InternalInit()
        {
            // The menu starts hidden once the singleton initializes.
            gameObject.SetActive(false);
        }

        protected override void InternalOnDestroy()
        {
        }
    }
}
