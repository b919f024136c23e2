/*
 * Runs play of one level at a time. LoadLevel finds the named JSON text asset and parses it into
 * LevelData, has TileManager build the tiles and GameTileSelector bind the palette, then listens
 * to TileManager's tile events. Play advances row by row: OnTileClicked colours a matching tile,
 * saves it and lowers the count of tiles left in the current row, and TestForRowContent moves on
 * when that count reaches zero. The last row holds decorations; reaching it completes the level,
 * and clearing it raises DecorationsCompleted. _currentLevelState records completion, sharing and
 * owned decorations, and changes to it are saved through GameManager.
 */
using Assets.Core.HyperEngine.Scripts.Meta;
using Newtonsoft.Json;
using NativeShareNamespace;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{

    public class GameLogic : MonoSingleton<GameLogic>
    {
        /// <summary>
        /// The type conversions below read this, so TileManager's lookups through GameLogic depend
        /// on it being set before TileManager.LoadLevel runs.
        /// </summary>
        private LevelData _levelData;
        /// <summary>
        /// Tiles of the current row still to colour, as counted by TileManager.GetRowTileCount,
        /// which leaves decorations out.
        /// </summary>
        private int _currentTiles;
        /// <summary>
        /// Size.y - 1 is the decoration row, and Size.y means past the end.
        /// </summary>
        private int _currentRow;

        /// <summary>
        /// Looked up by asset name in LoadLevel; "world" is the level-select map.
        /// </summary>
        [SerializeField] private TextAsset[] _levels;
        private string _currentLevel;
        public string CurrentLevel => _currentLevel;

        private LevelState _currentLevelState;
        public LevelState CurrentLevelState => _currentLevelState;

        /// <summary>
        /// Set when the level is finished in this session or opened already completed, so
        /// TestForRowContent won't call LevelFinished again.
        /// </summary>
        private bool _levelWasCompleted;
        public bool LevelWasCompleted => _levelWasCompleted;

        [SerializeField] private TileMetadata _metadata;

        public event Action LevelCompleted;
        public event Action DecorationsCompleted;
        public static event Action AnyTileClicked;
        public static event Action<Tile> TileColored;

        private void Start()
        {
            ShareButton.DidShare += DidShare;
        }

        /// <summary>
        /// Handler for ShareButton.DidShare, added in Start and removed in InternalOnDestroy.
        /// </summary>
        public void DidShare()
        {
            _currentLevelState.DidShare = true;
            GameUIManager.instance.SetShareButtonVisibility();
            SaveCurrentLevelState();
        }

        /// <summary>
        /// isLevelTiles loads a level-select map, as LoadWorld does: no palette is bound and
        /// clicking its tiles opens levels. An empty or unknown name leaves the current level as it
        /// was.
        /// </summary>
        public void LoadLevel(string levelName, bool isLevelTiles = false)
        {
            if (StringUtil.IsNullOrEmpty(levelName))
            {
                return;
            }

            _levelWasCompleted = false;
            TextAsset jsonFile = null;
            for (int i = 0; i < _levels.Length; i++)
            {
                if (_levels[i].name == levelName)
                {
                    jsonFile = _levels[i];
                    break;
                }
            }

            if (jsonFile == null)
            {
                Debug.Log("Didn't find level " + levelName);
                return;
            }

            // Check if current level is completed
            var levelState = GameManager.instance.GetLevelState(levelName);

            // The second argument is true only for a game level with no saved state.
            GameUIManager.instance.SetState(isLevelTiles ? ScreenStates.World : ScreenStates.Game, levelState == null && !isLevelTiles);
            _levelData = JsonConvert.DeserializeObject<LevelData>(jsonFile.text);
            _levelData.OrderInternalTypesByHeight();

            // TileManager.LoadLevel clears its own event listeners, so the subscriptions below
            // must come after it and are added anew on each load.
            TileManager.instance.LoadLevel(_levelData, isLevelTiles, levelState);
            // The world map keeps no level state, so row display and decoration handling are
            // skipped for it.
            if (levelName != "world")
            {
                HandleLevelState(levelState);
            }
            if (!isLevelTiles)
            {
                GameTileSelector.instance.Bind(_levelData, levelState);
            }

            TileManager.instance.TilePointerDown += OnTileClicked;
            TileManager.instance.TileClicked += OnTileClicked;

            // Counting restarts at row 0 even after HandleLevelState moved a completed level to
            // its decoration row; for such a level TestForRowContent returns on reaching that row
            // without calling LevelFinished.
            _currentRow = 0;
            _currentTiles = TileManager.instance.GetRowTileCount(0);
            _currentLevel = levelName;
            TestForRowContent();
        }

        public void RefreshDecorationState()
        {
            HandleLevelState(_currentLevelState);
        }

        /// <summary>
        /// A completed state shows all rows, moves play to the decoration row and opens the
        /// Decoration screen; any other state shows row 0 only. A null state, a level never played,
        /// becomes a fresh LevelState so later saves have something to write.
        /// </summary>
        private void HandleLevelState(LevelState levelState)
        {
            if (levelState != null && levelState.IsCompleted)
            {
                TileManager.instance.DisplayAllRows();
                _levelWasCompleted = true;
                _currentLevelState = levelState;
                StartDecoration();

                GameUIManager.instance.SetState(ScreenStates.Decoration, true);
            }
            else
            {
                TileManager.instance.DisplaySingleRow(0);
            }

            _currentLevelState = levelState ?? new LevelState();

            SetDecorationsPanelVisibilityByState();
        }


        public int GetInternalTypeByGlobalType(int type)
        {
            return _levelData.GetInternalTypeByGlobalType(type, false);
        }

        public int GetGlobalTypeByInternalType(int type)
        {
            return _levelData.GetGlobalTypeByInternalType(type);
        }

        /// <summary>
        /// Reached from both TilePointerDown and TileClicked. A level tile opens its level unless
        /// plays are limited, the level isn't completed and the limit is reached, in which case the
        /// no-plays popup is shown.
        /// </summary>
        private void OnTileClicked(Tile tile)
        {
            if (tile.IsLevelTile) // if player clicked on a level tile => load the level
            {
                if (GameManager.instance.LimitPlays && !tile.IsCompletedLevel && GameManager.instance.DidReachPlaysLimit())
                {
                    GameUIManager.instance.SetState(ScreenStates.NoPlaysPopup, true);
                }
                else
                {
                    LoadLevel(TileManager.instance.GetLevelNameByType(tile.Type.Value));
                }
                return;
            }

            // Do nothing if tile is already shown or not of the same type as selected one
            if (tile.IsShown || (_levelData.GetInternalTypeByGlobalType(GameTileSelector.instance.SelectedTileType, false) != tile.Type))
            {
                return;
            }
            // Colouring a decoration counts as owning it: level 1 is the paid one, level 2 the
            // premium one.
            if (tile.DecorationLevel == 1)
            {
                _currentLevelState.DidPaidDecoration = true;
                SaveCurrentLevelState();
            }
            if (tile.DecorationLevel == 2)
            {
                _currentLevelState.DidPremiumDecoration = true;
                SaveCurrentLevelState();
            }
            tile.Show(false, _levelData);
            AnimationUtils.SafeInvoke(AnyTileClicked);
            AnimationUtils.SafeInvoke(TileColored, tile);
            SaveTile(tile);

            _currentTiles--;

            TestForRowContent();
        }

        /// <summary>
        /// When the row is done, the next index is checked: Size.y - 1 finishes the level, Size.y
        /// finishes the decorations, and otherwise the row is shown, counted and tested again, so
        /// rows with nothing left are passed at once. Example with Size.y 4: clearing row 2 gives
        /// row 3, the decoration row, so LevelFinished runs; clearing row 3 gives 4 and
        /// DecorationsFinished.
        /// </summary>
        public void TestForRowContent()
        {
            if (_currentTiles == 0)
            {
                _currentRow++;

                if (_levelData.Size.y - 1 == _currentRow) // end
                {
                    // A level opened completed is already at its decorations.
                    if (!_levelWasCompleted)
                        LevelFinished();
                    return;
                }

                if (_levelData.Size.y == _currentRow) // decoration
                {
                    DecorationsFinished();
                    return;
                }

                // A next row with nothing left to colour is passed at once.
                TileManager.instance.SetRowVisibility(_currentRow, true);
                _currentTiles = TileManager.instance.GetRowTileCount(_currentRow);
                TestForRowContent();
            }
        }

        private void SaveTile(Tile tile)
        {
            GameManager.instance.SaveTileState(_currentLevel, tile);
        }

        /// <summary>
        /// LevelCompleted is raised before StartDecoration moves play to the decoration row;
        /// completion is then recorded and saved.
        /// </summary>
        private void LevelFinished()
        {
            Debug.Log("Level finsihed");
            _levelWasCompleted = true;
            AnimationUtils.SafeInvoke(LevelCompleted);
            StartDecoration();
            _currentLevelState.IsCompleted = true;
            SaveCurrentLevelState();
        }

        /// <summary>
        /// Premium matches DecorationLevel 2 and paid DecorationLevel 1.
        /// </summary>
        public void SaveBoughtDecoration(bool isPremium)
        {
            if (isPremium)
            {
                _currentLevelState.DidPremiumDecoration = true;
            }
            else
            {
                _currentLevelState.DidPaidDecoration = true;
            }
            SaveCurrentLevelState();
        }

        /// <summary>
        /// Editor helper: saves every level file, "world" included, as completed with no
        /// decorations.
        /// </summary>
        [ContextMenu("Solve all levels")]
        public void SolveAllLevels()
        {
            foreach (var level in _levels)
            {
                var state = new LevelState();
                state.IsCompleted = true;
                GameManager.instance.SaveLevelProgression(level.name, state);
            }
        }

        /// <summary>
        /// The panel check runs first so the screen switches as soon as both decorations are owned.
        /// </summary>
        private void SaveCurrentLevelState()
        {
            SetDecorationsPanelVisibilityByState();
            GameManager.instance.SaveLevelProgression(_currentLevel, _currentLevelState);
        }

        /// <summary>
        /// Only when both the paid and premium decorations are owned does this switch to the Game
        /// screen; otherwise the screen is left as it is.
        /// </summary>
        public void SetDecorationsPanelVisibilityByState()
        {
            if (_currentLevelState == null)
            {
                _currentLevelState = new LevelState();
            }

            if (_currentLevelState.DidPaidDecoration && _currentLevelState.DidPremiumDecoration)
            {
                GameUIManager.instance.SetState(ScreenStates.Game, true);
            }
        }

        private void DecorationsFinished()
        {
            Debug.Log("Decorations finsihed");
            AnimationUtils.SafeInvoke(DecorationsCompleted);
        }

        /// <summary>
        /// The decoration row is counted at once, while the row itself appears 3.6 seconds later.
        /// </summary>
        private void StartDecoration()
        {
            _currentRow = _levelData.Size.y - 1;
            StartCoroutine(DelayedRowVisibility(_currentRow, true));
            _currentTiles = TileManager.instance.GetRowTileCount(_currentRow);
        }

        /// <summary>
        /// WaitForSecondsRealtime ignores Time.timeScale.
        /// </summary>
        System.Collections.IEnumerator DelayedRowVisibility(int rowIndex, bool visibility)
        {
            yield return new WaitForSecondsRealtime(3.6f);
            TileManager.instance.SetRowVisibility(rowIndex, visibility);
        }

        /// <summary>
        /// Editor helper that rebuilds the metadata's thumbnail list from every level file except
        /// "world", overwriting _levelData on the way. A decoration priced 0 is stored as premium
        /// and any other as paid; if a level has several of one kind, the last one met is kept.
        /// </summary>
        [ContextMenu("Create thumbnails data")]
        public void CreateThumbnailsData()
        {
            _metadata.LevelThumbnailsData = new List<LevelTileData>();
            foreach (var level in _levels)
            {
                if (level.name == "world")
                {
                    continue;
                }

                _levelData = JsonConvert.DeserializeObject<LevelData>(level.text);
                _levelData.OrderInternalTypesByHeight();

                LevelTileData data = new LevelTileData();
                data.LevelName = level.name;
                foreach (var tileData in _levelData.TileInternalTypeCoords)
                {
                    var type = _levelData.GetGlobalTypeByInternalType(tileData.Value);
                    var tileType = _metadata.Tiles[type];
                    if (tileType.IsDecoration)
                    {
                        if (tileType.price == 0) // premium
                        {
                            data.PremiumDecoration = new DecorationThumbnail();
                            data.PremiumDecoration.Position = new UnityEngine.Vector3Int(tileData.Key.x, tileData.Key.y, tileData.Key.z);
                            data.PremiumDecoration.Thumbnail = tileType.Sprites[0];
                        }
                        else
                        {
                            data.PaidDecoration = new DecorationThumbnail();
                            data.PaidDecoration.Position = new UnityEngine.Vector3Int(tileData.Key.x, tileData.Key.y, tileData.Key.z);
                            data.PaidDecoration.Thumbnail = tileType.Sprites[0];
                        }
                    }
                }

                // The level's thumbnail is the first sprite of the LevelTiles entry whose Name
                // equals the level file name.
                data.LevelThumbnail = _metadata.LevelTiles.FirstOrDefault(c => c.Name == level.name).Sprites[0];

                _metadata.LevelThumbnailsData.Add(data);
            }

            print("Created thumbnails data");
        }

        protected override void InternalInit()
        { }

        public void LoadWorld()
        {
            LoadLevel("world", true);
        }

        protected override void InternalOnDestroy()
        {
            ShareButton.DidShare -= DidShare;
        }
    }
}
