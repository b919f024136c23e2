/*
 * Fills an editor toolbar with one button per tile type and tracks which type the user last
 * clicked. CreateNormalTiles, CreateLevelTiles and the search path through OnInputChange each
 * clear the container, rebuild the buttons from TileManager metadata and then visually preselect
 * one button. Each button's Clicked event goes to OnClickedTileButton, which publishes the choice
 * through SelectedTileType and SelectedTileIsLevelTile and moves the highlight from
 * _previousButton to the clicked button.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    public class EditorTileSelector : MonoSingleton<EditorTileSelector>
    {
        [SerializeField]
        private TileButton _tileButtonPrefab;
        [SerializeField]
        private RectTransform _tileButtonContainer;

        /// <summary>
        /// Changes only in OnClickedTileButton; rebuilding the toolbar moves the highlight but
        /// leaves this value as it was.
        /// </summary>
        public int SelectedTileType { get; private set; }
        public bool SelectedTileIsLevelTile { get; private set; }

        private TileButton _previousButton;
        private List<TileButton> _buttons = new List<TileButton>();

        private void Start()
        {
            CreateNormalTiles();
        }

        private void ClearTiles()
        {
            // Destroy takes effect at the end of the frame, so the old buttons stay children until
            // then; the list is replaced so they are no longer tracked here.
            foreach (Transform childs in _tileButtonContainer)
            {
                Destroy(childs.gameObject);
            }

            _buttons = new List<TileButton>();
        }

        /// <summary>
        /// Creates normal tiles toolbar.
        /// </summary>
        public void CreateNormalTiles()
        {
            CreateTilesToolbar(TileManager.instance.Metadata.Tiles);
        }

        /// <summary>
        /// Creates level tiles toolbar.
        /// </summary>
        public void CreateLevelTiles()
        {
            CreateTilesToolbar(TileManager.instance.Metadata.LevelTiles, true);
        }

        /// <summary>
        /// Creates tiles toolbar.
        /// </summary>
        /// <param name="data">Tiles data to create.</param>
        /// <param name="isLevelTile">If <c>true</c> creates level tiles.</param>
        public void CreateTilesToolbar(List<TileData> data, bool isLevelTile = false)
        {
            ClearTiles();

            // Starting at -1 adds a leading button bound to type -1, the type LevelEditor treats
            // as clearing a tile, so N entries give N + 1 buttons.
            for (int i = -1; i < data.Count; i++)
            {
                var tileButton = Instantiate(_tileButtonPrefab, _tileButtonContainer);
                tileButton.Bind(type: i, internalType: -1, isLevelTile: isLevelTile);
                _buttons.Add(tileButton);
                tileButton.Clicked += OnClickedTileButton;
            }

            // Index 1 is the button for type 0, the first real entry, so data needs at least one
            // element; the -1 button at index 0 is not preselected.
            _buttons[1].SetSelected(true);
            _previousButton = _buttons[1];
        }
        private void OnClickedTileButton(TileButton tileButton)
        {
            SelectedTileType = tileButton.Type;
            SelectedTileIsLevelTile = tileButton.IsLevelTile;
            tileButton.SetSelected(true);

            if (_previousButton != tileButton)
            {
                if (_previousButton != null)
                {
                    _previousButton.SetSelected(false);
                }

                _previousButton = tileButton;
            }
        }

        private void FindTilesByString(string text)
        {
            ClearTiles();

            List<TileData> tiles = TileManager.instance.Metadata.Tiles;
            for (int i = 0; i < tiles.Count; i++)
            {
                // Case-insensitive substring match; each button keeps the tile's index in
                // Metadata.Tiles as its type, so a search matching only entry 5 yields one button
                // of type 5.
                if (!tiles[i].Name.ToLower().Contains(text.ToLower()))
                {
                    continue;
                }

                TileButton tileButton = Instantiate(_tileButtonPrefab, _tileButtonContainer);
                tileButton.Bind(type: i, internalType: -1, isLevelTile: false);
                _buttons.Add(tileButton);
                tileButton.Clicked += OnClickedTileButton;
            }

            // With no match, nothing is preselected.
            if (_buttons.Count == 0)
            {
                return;
            }

            // Search results have no leading -1 button, so index 0 is the first match here.
            _buttons[0].SetSelected(true);
            _previousButton = _buttons[0];
        }

        public void OnInputChange(string inputText)
        {
            if (StringUtil.IsNullOrEmpty(inputText))
            {
                CreateNormalTiles();
            }
            else
            {
                FindTilesByString(inputText);
            }
        }

        public void MoveScrollerIfButtonOutOfScreen(TileButton tileButton)
        {
            var rect = tileButton.GetComponent<RectTransform>();
            if (rect.transform.position.x > Screen.width)
            {
                // Slides the container left by 1.2 times the button's width over 0.3 s; a
                // 100-unit-wide button shifts it by 120 units.
                LeanTween.moveLocalX(_tileButtonContainer.gameObject, _tileButtonContainer.transform.localPosition.x - rect.sizeDelta.x * 1.2f, 0.3f).setEaseOutBack();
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
