/*
 * Builds and owns the tile grid of the loaded level. LoadLevel destroys the previous rows, creates
 * one row object per y with the last named Decorations, instantiates a Tile per coordinate in
 * LevelData, and sets each tile's type, visibility and saved state. Tile input is relayed through
 * this class's TileClicked, TilePointerDown and TileErased events, which GameLogic listens to and
 * which are cleared on every load. While building, it counts per internal type the tiles still to
 * colour in _requirements; ReduceRequirementOfType lowers those counts and drives the palette
 * buttons. Type lookups go from internal to global through GameLogic and then into the
 * TileMetadata lists.
 */
using Assets.Core.HyperEngine.Scripts.Meta;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class TileManager : MonoSingleton<TileManager>
    {
        [SerializeField] private Sprite _emptyTile;
        [SerializeField] private Sprite _empty2x2Tile;
        [SerializeField] private RectTransform _tileContainer;
        [SerializeField] private Tile _tilePrefab;
        [SerializeField] private TileMetadata _metadata;

        /// <summary>
        /// _tileSize is for game levels and _worldTileSize for the level-select map;
        /// _currentTileSize holds whichever LoadLevel chose.
        /// </summary>
        [SerializeField] private Vector2Int _tileSize = new Vector2Int(128, 128);
        [Header("World")]
        [SerializeField] private Vector2Int _worldTileSize = new Vector2Int(128, 128);
        private Vector2Int _currentTileSize;
        public List<Tile> Tiles { get; } = new List<Tile>();
        public List<Transform> Rows { get; } = new List<Transform>();
        /// <summary>
        /// Internal tile type to the number of its tiles not yet shown.
        /// </summary>
        private Dictionary<int, int> _requirements;

        public event Action<Tile> TileClicked;
        public event Action<Tile> TilePointerDown;
        public event Action<Tile> TileErased;
        public event Action LevelLoaded;

        public Sprite EmptyTile => _emptyTile;
        public Sprite Empty2x2Tile => _empty2x2Tile;
        /// <summary>
        /// Half the tile width and a quarter of its height, so (64, 32) for 128 x 128; the y part
        /// is used below to centre the rows vertically.
        /// </summary>
        public Vector2Int TileDelta => new Vector2Int(_currentTileSize.x / 2, (_currentTileSize.y / 2) / 2);
        public Vector2Int TileSize => _currentTileSize;
        public TileMetadata Metadata => _metadata;
        public Dictionary<int, int> Requirements => _requirements;

        /// <summary>
        /// A null type is an empty cell: size 1 gives the single empty sprite and any other size
        /// the 2x2 one. isLevelType picks a random sprite from LevelTiles instead of Tiles.
        /// </summary>
        public Sprite GetTileSpriteByType(int? type, bool isLevelType = false, int size = 1)
        {
            if (!type.HasValue)
            {
                return size == 1 ? _emptyTile : _empty2x2Tile;
            }

            if (type.Value < 0 || type.Value >= _metadata.Tiles.Count)
            {
                throw new IndexOutOfRangeException($"Tile index {type.Value} is invalid.");
            }

            var sprite = isLevelType ? _metadata.LevelTiles[type.Value].GetRandomSprite() : _metadata.Tiles[type.Value].GetRandomSprite();
            return sprite;
        }

        public float GetHeightOffsetByType(int? type)
        {
            if (!type.HasValue)
            {
                return 0;
            }

            if (type.Value < 0 || type.Value >= _metadata.Tiles.Count)
            {
                throw new IndexOutOfRangeException($"Tile index {type.Value} is invalid.");
            }

            return _metadata.Tiles[type.Value].HeightOffset;
        }

        /// <summary>
        /// Decorations with a positive price give 1 (paid) and with price 0 give 2 (premium);
        /// non-decorations and decorations with a negative price give 0.
        /// </summary>
        public int GetDecorationLevel(int type)
        {
            var data = _metadata.Tiles[type];
            if (data.IsDecoration)
            {
                if (data.price > 0)
                {
                    return 1;
                }

                if (data.price == 0)
                {
                    return 2;
                }
            }

            return 0;
        }

        /// <summary>
        /// CheckForCompletedLevelTile converts types through GameLogic, so GameLogic must already
        /// hold this level's data.
        /// </summary>
        public void LoadLevel(LevelData data, bool isLevelsTiles = false, LevelState levelState = null)
        {
            foreach (var row in Rows)
            {
                Destroy(row.gameObject);
            }

            Tiles.Clear();
            Rows.Clear();
            // Old subscribers are dropped here; ListenToTheTiles is called after the clear, so
            // anything it adds to these events is kept.
            ClearTileListeners();

            GameManager.instance.ListenToTheTiles();

            var size = data.Size;
            _currentTileSize = isLevelsTiles ? _worldTileSize : _tileSize;
            // Centres the grid. Example: 4 columns and 5 rows of 128 x 128 give x = -4 / 2 * 128 +
            // 64 = -192 and y = -(5 - 1) / 2 * 32 = -64.
            _tileContainer.transform.localPosition = new Vector3(-size.x / 2f * _currentTileSize.x + _currentTileSize.x / 2, -(size.y - 1) / 2f * TileDelta.y);

            for (int y = 0; y < size.y; y++)
            {
                var rowName = y == size.y - 1 ? $"Decorations" : $"Row {y + 1}";
                var row = new GameObject(rowName);
                row.transform.SetParent(_tileContainer, false);
                Rows.Add(row.transform);
            }

            _requirements = new Dictionary<int, int>();

            // Tiles are created by ascending x and, within one x, descending z, which sets their
            // child order within each row.
            var orderedTiles = data.TileInternalTypeCoords.OrderBy(pair => pair.Key.x).ThenByDescending(pair => pair.Key.z);
            foreach (var tileData in orderedTiles)
            {
                var type = data.GetGlobalTypeByInternalType(tileData.Value);
                int tileX = 1;
                int tileY = 1;
                int decorationLevel = 0;

                // Level-select tiles stay 1 x 1 with no decoration level, since their types index
                // LevelTiles rather than Tiles.
                if (!isLevelsTiles) // get size of tile by its global type
                {
                    var t = _metadata.Tiles[type];
                    tileX = t.TileSize.x;
                    tileY = t.TileSize.y;
                    decorationLevel = GetDecorationLevel(type);
                }

                var row = Rows[tileData.Key.y];
                var tile = Instantiate(_tilePrefab, row.transform);
                tile.Init(tileData.Key.x, tileData.Key.y, tileData.Key.z, decorationLevel, tileX, tileY);

                // Tiles start hidden unless the level is completed; then only decorations not yet
                // owned stay hidden.
                var isHidden = true;
                if (levelState != null && levelState.IsCompleted)
                {
                    isHidden = false;
                    if (!levelState.DidPaidDecoration && decorationLevel == 1 ||
                        !levelState.DidPremiumDecoration && decorationLevel == 2)
                    {
                        isHidden = true;
                    }
                }
                tile.SetType(tileData.Value, isHidden, isLevelsTiles);
                tile.Clicked += OnClicked;
                tile.PointerDown += OnPointerDown;
                tile.Erased += OnErased;

                Tiles.Add(tile);

                // Tiles whose positions were saved as coloured are shown again.
                if (levelState != null)
                {
                    if (levelState.levelSavedData.Contains(new UnityEngine.Vector3Int(tileData.Key.x, tileData.Key.y, tileData.Key.z)))
                    {
                        tile.Show(false, null);
                    }
                }
                if (isLevelsTiles)
                {
                    CheckForCompletedLevelTile(tile);
                }

                // Every type gets an entry even when all its tiles are shown, so
                // CheckForCompletedRequirements can mark it done at 0.
                if (!_requirements.ContainsKey(tile.Type.Value))
                {
                    _requirements.Add(tile.Type.Value, 0);
                }
                if (!tile.IsShown)
                {
                    _requirements[tile.Type.Value] = _requirements[tile.Type.Value] + 1;
                }
            }

            AnimationUtils.SafeInvoke(LevelLoaded);
        }

        public void CheckForCompletedRequirements()
        {
            foreach (var type in _requirements)
            {
                if (type.Value == 0)
                {
                    GameTileSelector.instance.MarkButtonCompleted(GameLogic.instance.GetGlobalTypeByInternalType(type.Key));
                }
            }
        }

        /// <summary>
        /// Takes an internal type. Reaching exactly 0 selects the next palette button, then marks
        /// this type's button completed; a type with no entry throws KeyNotFoundException.
        /// </summary>
        public void ReduceRequirementOfType(int type)
        {
            _requirements[type]--;
            if (_requirements[type] == 0)
            {
                GameTileSelector.instance.SelectNextButton();
                GameTileSelector.instance.MarkButtonCompleted(GameLogic.instance.GetGlobalTypeByInternalType(type));
            }
        }

        /// <summary>
        /// Finds the level a world tile stands for through its LevelTiles entry and that level's
        /// saved state. Unfinished levels are greyed, finished ones get a sub-tile for each owned
        /// decoration, placed from the data built by GameLogic.CreateThumbnailsData.
        /// </summary>
        private void CheckForCompletedLevelTile(Tile tile)
        {
            var levelName = _metadata.LevelTiles[GameLogic.instance.GetGlobalTypeByInternalType(tile.Type.Value)].Name;

            var levelState = GameManager.instance.GetLevelState(levelName);
            if (levelState == null || !levelState.IsCompleted)
            {
                SetLevelTileUncompleted(tile, levelName);
            }
            else // level is complete
            {
                tile.IsCompletedLevel = true;
                var tileData = _metadata.LevelThumbnailsData.First(c => c.LevelName == levelName);
                if (levelState.DidPaidDecoration)
                {
                    tile.CreateSubTile(tileData.PaidDecoration.Thumbnail, tileData.PaidDecoration.Position);
                }
                if (levelState.DidPremiumDecoration)
                {
                    tile.CreateSubTile(tileData.PremiumDecoration.Thumbnail, tileData.PremiumDecoration.Position);
                }
            }
        }

        private void SetLevelTileUncompleted(Tile tile, string levelName)
        {
            var levelTileData = _metadata.LevelThumbnailsData.FirstOrDefault(c => c.LevelName == levelName);
            tile.SetGrayscale();
            // A premium level stays locked for players without premium.
            if (levelTileData.IsPremium && !GameManager.instance.IsPremium)
            {
                tile.SetLevelLocked();
            }
        }

        public string GetLevelNameByType(int type)
        {
            var tileData = _metadata.LevelTiles[GameLogic.instance.GetGlobalTypeByInternalType(type)];
            print("loading level " + tileData?.Name);
            return tileData == null ? null : tileData.Name;
        }

        /// <summary>
        /// Fills each of size.y rows with size.x by size.z untyped tiles at the game tile size.
        /// Unlike LoadLevel it doesn't clear listeners or fill _requirements, and it centres by the
        /// full width without the half-tile shift.
        /// </summary>
        public void GenerateNewLevel(Vector3Int size)
        {
            foreach (var row in Rows)
            {
                Destroy(row.gameObject);
            }
            Tiles.Clear();
            Rows.Clear();

            _currentTileSize = _tileSize;
            _tileContainer.transform.localPosition = new Vector3(-size.x / 2f * _tileSize.x, -size.y / 2f * TileDelta.y);

            for (int y = 0; y < size.y; y++)
            {
                var rowName = y == size.y - 1 ? $"Decorations" : $"Row {y + 1}";
                var row = new GameObject(rowName);
                row.transform.SetParent(_tileContainer, false);
                Rows.Add(row.transform);

                for (int x = 0; x < size.x; x++)
                {
                    for (int z = size.z - 1; z >= 0; z--)
                    {
                        var tile = Instantiate(_tilePrefab, row.transform);
                        tile.Init(x, y, z, 0, 1, 1);
                        tile.Clicked += OnClicked;
                        tile.Erased += OnErased;
                        tile.PointerDown += OnPointerDown;

                        Tiles.Add(tile);
                    }
                }
            }
        }

        /// <summary>
        /// Pointer-down and click are dropped while panning or pinching, so a drag or zoom gesture
        /// doesn't colour tiles; erasing isn't filtered this way.
        /// </summary>
        private void OnPointerDown(Tile tile)
        {
            if (Panner.IsPanning || PinchZoom.IsPinching)
            {
                return;
            }

            AnimationUtils.SafeInvoke(TilePointerDown, tile);
        }

        private void OnClicked(Tile tile)
        {
            if (Panner.IsPanning || PinchZoom.IsPinching)
            {
                return;
            }

            AnimationUtils.SafeInvoke(TileClicked, tile);
        }

        private void OnErased(Tile tile)
        {
            AnimationUtils.SafeInvoke(TileErased, tile);
        }

        /// <summary>
        /// Empty tiles and level tiles play no sound; others play the sound set of their global
        /// type.
        /// </summary>
        public void PlayTileSound(Tile tile)
        {
            if (!tile.Type.HasValue || tile.IsLevelTile)
            {
                return;
            }
            var globalType = GameLogic.instance.GetGlobalTypeByInternalType(tile.Type.Value);
            SoundPlayer.instance.PlaySoundBySet(_metadata.Tiles[globalType].SoundType);
        }

        public void HighlightTilesByType(int type)
        {
            foreach (var tile in Tiles)
            {
                tile.SetHighlight(type);
            }
        }

        public void DisplayAllRows()
        {
            foreach (var row in Rows)
            {
                row.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Indexes past the last row are ignored, so callers may ask for the row after the
        /// decorations.
        /// </summary>
        public void SetRowVisibility(int rowIndex, bool isVisible)
        {
            if (Rows.Count - 1 < rowIndex)
            {
                return;
            }

            Rows[rowIndex].gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// Counts children of the row that aren't shown and aren't decorations, so a level can
        /// finish without buying decorations. Each child is expected to carry a Tile.
        /// </summary>
        public int GetRowTileCount(int rowIndex)
        {
            int counter = 0;
            foreach (Transform t in Rows[rowIndex].transform)
            {
                var tile = t.GetComponent<Tile>();
                if (!tile.IsShown && tile.DecorationLevel == 0)
                {
                    counter++;
                }
            }

            return counter;
        }

        public void DisplaySingleRow(int rowIndex)
        {
            for (int i = 0; i < Rows.Count; i++)
            {
                var row = Rows[i];
                row.gameObject.SetActive(i == rowIndex);
            }
        }

        /// <summary>
        /// type is taken as internal and converted through GameLogic unless isInternalType is
        /// false.
        /// </summary>
        public TileData GetTileDataByType(int type, bool isInternalType = true)
        {
            int newType = type;
            if (isInternalType)
            {
                newType = GameLogic.instance.GetGlobalTypeByInternalType(type);
            }

            return _metadata.Tiles[newType];
        }

        public string GetTileName(int globalType)
        {
            return _metadata.Tiles[globalType].Name;
        }

        protected override void InternalInit() { }

        protected override void InternalOnDestroy()
        {
            ClearTileListeners();
        }

        /// <summary>
        /// Setting the events to null drops every subscriber at once.
        /// </summary>
        private void ClearTileListeners()
        {
            TileClicked = null;
            TilePointerDown = null;
            TileErased = null;
        }

        public List<Tile> GetHighlightedTiles() => Tiles.FindAll(c => c.IsHighlighted);
    }
}
