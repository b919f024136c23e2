/*
 * Turns pointer events on board tiles into edits of the current LevelData. Each click or
 * pointer-down paints the type chosen in EditorTileSelector, and each erase writes type -1. Edits
 * are stored in LevelData.TileInternalTypeCoords keyed by tile coordinate. A single-step undo on
 * LeftShift+Z restores the last changed tile.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts
{
    public class LevelEditor : MonoSingleton<LevelEditor>
    {
        public LevelData LevelData;
        private Tile _lastChangedTile;
        /// <summary>
        /// Type the last changed tile had before the edit, or -1 when it had none.
        /// </summary>
        private int _lastChangeType;
        private bool _isUndoing;
        private void Start()
        {
            TileManager.instance.TileClicked += OnTileClicked;
            TileManager.instance.TileErased += OnTileErased;
            TileManager.instance.TilePointerDown += OnTileClicked;
        }

        private void OnTileErased(Tile tile)
        {
            SetTile(tile, -1, EditorTileSelector.instance.SelectedTileIsLevelTile);
            Debug.Log("On erase");
        }

        private void OnTileClicked(Tile tile)
        {
            SetTile(tile, EditorTileSelector.instance.SelectedTileType, EditorTileSelector.instance.SelectedTileIsLevelTile);
        }

        private void SetTile(Tile tile, int type, bool isLevelTile)
        {
            _lastChangedTile = tile;
            _lastChangeType = tile.Type ?? -1;

            tile.SetType(type, false, isLevelTile);

            // Type -1 means an empty tile, so its coordinate is dropped from the saved data
            // instead of stored.
            if (type == -1)
            {
                LevelData.TileInternalTypeCoords.Remove(tile.Coord);
                return;
            }

            // insertIfDoesntExist: true gives a global type an internal type the first time it is
            // used in this level.
            LevelData.TileInternalTypeCoords[tile.Coord] = LevelData.GetInternalTypeByGlobalType(type, insertIfDoesntExist: true);
        }

        private void Undo()
        {
            _isUndoing = true;
            if (_lastChangedTile == null)
            {
                return;
            }

            // SetTile records the current type first, so a second undo restores the edit again:
            // undo toggles between the last two types of one tile.
            SetTile(_lastChangedTile, _lastChangeType, false);
        }

        private void Update()
        {
            // The latch allows one undo per press: after Shift+Z fires, no further undo happens
            // until LeftShift is released, even if Z is pressed again.
            if (!_isUndoing)
            {
                if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.Z))
                {
                    Undo();
                }
            }

            if (_isUndoing)
            {
                if (!Input.GetKey(KeyCode.LeftShift))
                {
                    _isUndoing = false;
                }
            }
        }

        protected override void InternalInit()
        {
        }

        protected override void InternalOnDestroy()
        {
        }
    }
}
