/*
 * Builds the in-game tile toolbar for a level and tracks which button the player is expected to
 * use next. Bind creates one button per entry of the level's type mapping and puts types with a
 * decoration level above zero into a separate container. _buttonIndex walks the buttons in that
 * order: GetRequiredButton reports the current target, and SelectNextButton advances it and
 * announces the step through the static NextButton event. Clicking a button selects its global
 * type, highlights matching tiles on the board and scrolls the main toolbar when needed. The coin
 * label follows GameManager.CoinBalanceChanged from Start until InternalOnDestroy unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Scripts.Core;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class GameTileSelector : MonoSingleton<GameTileSelector>
    {
        public int SelectedTileType { get; private set; }
        public bool SelectedTileIsLevelTile { get; private set; }

        [SerializeField] private TileButton _tileButtonPrefab;
        [SerializeField] private RectTransform _tileButtonContainer;
        [SerializeField] private RectTransform _decorationsTileButtonContainer;
        [SerializeField] private RectTransform _scrollViewport;
        [SerializeField] private TextAdapter _balanceText;

        private List<TileButton> _buttons = new List<TileButton>();
        private TileButton _previousButton;

        /// <summary>
        /// Position in _buttons of the button the player is guided to; it can run past the end,
        /// which GetRequiredButton and SelectNextButton treat as no more buttons.
        /// </summary>
        private int _buttonIndex;

        public static event Action NextButton;
        
        private void Start()
        {
            GameManager.CoinBalanceChanged += OnCoinBalanceChanged;
            // N0 formats with group separators and no decimals, so 12345 shows as 12,345 in an
            // English culture.
            _balanceText.text = GameManager.instance.GetWalletCoins().ToString("N0");
        }

        private void OnCoinBalanceChanged(int balance)
        {
            _balanceText.text = balance.ToString("N0");
        }

        private void ClearTiles()
        {
            foreach (Transform childs in _tileButtonContainer)
            {
                Destroy(childs.gameObject);
            }
            
            foreach (Transform childs in _decorationsTileButtonContainer)
            {
                Destroy(childs.gameObject);
            }

            _buttons = new List<TileButton>();
            _buttonIndex = 0;
            // Undoes any horizontal scroll tweens so a new level's toolbar starts at its origin.
            _tileButtonContainer.localPosition = Vector3.zero;
        }

        public void Bind(LevelData data, LevelState levelState)
        {
            ClearTiles();

            foreach (var globalType in data.InternalTypeToGlobalTypeMapping)
            {
                RectTransform container = _tileButtonContainer;
                if (TileManager.instance.GetDecorationLevel(globalType) > 0)
                {
                    container = _decorationsTileButtonContainer;
                }

                var tileButton = Instantiate(_tileButtonPrefab, container);
                // The button's type is the global type; the level-specific internal type is passed
                // alongside it.
                tileButton.Bind(globalType, data.GetInternalTypeByGlobalType(globalType), isLevelTile: false);
                _buttons.Add(tileButton);
                tileButton.Clicked += OnClickedTileButton;
            }

            {
                // Only the first button (index 0 after ClearTiles) is recorded as previous, and it
                // is not marked selected. An empty mapping returns here and skips the requirements
                // check.
                if (_buttonIndex > _buttons.Count - 1)
                {
                    return;
                }
                
                _previousButton = _buttons[_buttonIndex];
                TileManager.instance.CheckForCompletedRequirements();
            }
        }

        public void MarkButtonCompleted(int type)
        {
            // Matches by global type; when no button has that type, nothing happens.
            var button = _buttons.FirstOrDefault(c => c.Type == type);
            if (button != null)
            {
                button.SetCompleted();
            }
        }

        public TileButton GetRequiredButton()
        {
            if (_buttonIndex > _buttons.Count - 1)
            {
                return null;
            }
            
            // When the current target is already done, the first unfinished button in the main
            // container is returned instead; if none is left, the completed current button is
            // still returned.
            if (_buttons[_buttonIndex].IsCompleted)
            {
                foreach (var tileButton in _buttons)
                {
                    if (!tileButton.IsCompleted && tileButton.transform.parent != _decorationsTileButtonContainer)
                    {
                        return tileButton;
                    }
                }
            }

            return _buttons[_buttonIndex]; 
        }
        
        public void SelectNextButton()
        {
            _buttonIndex++;
            
            // With 3 buttons, going from index 2 to 3 ends here without raising NextButton.
            if (_buttonIndex > _buttons.Count - 1)
            {
                return;
            }
            
            var globalType = _buttons[_buttonIndex].Type;
            // Decoration level 1 still raises NextButton; only levels above 1 skip it.
            if (TileManager.instance.GetDecorationLevel(globalType) > 1)
            {
                return;
            }
            
            AnimationUtils.SafeInvoke(NextButton);
        }
        
        public void MoveScrollerIfButtonOutOfScreen(TileButton tileButton)
        {
            // Decoration buttons live in their own container, which this scroll never moves.
            if (tileButton.transform.parent != _decorationsTileButtonContainer)
            {
                var rect = tileButton.GetComponent<RectTransform>();
                if (rect.transform.position.x > Screen.width)
                {
                    LeanTween.moveLocalX(_tileButtonContainer.gameObject, _tileButtonContainer.transform.localPosition.x - rect.sizeDelta.x * 1.2f, 0.3f).setEaseOutBack();
                }
            }
        }

        private void SelectTileButton(TileButton tileButton)
        {
            SelectedTileType = tileButton.Type;
            SelectedTileIsLevelTile = tileButton.IsLevelTile;
            tileButton.SetSelected(true);
            
            // SelectedTileType is global, so it is converted back to this level's internal type
            // before highlighting.
            TileManager.instance.HighlightTilesByType(GameLogic.instance.GetInternalTypeByGlobalType(SelectedTileType));

            if (_previousButton != tileButton)
            {
                if (_previousButton != null)
                {
                    _previousButton.SetSelected(false);
                }

                _previousButton = tileButton;
            }
            
            MoveScrollerIfButtonOutOfScreen(tileButton);
        }

        private void OnClickedTileButton(TileButton tileButton)
        {
            SelectTileButton(tileButton);
        }
        
        protected override void InternalInit()
        {
        }

        protected override void InternalOnDestroy()
        {
            GameManager.CoinBalanceChanged -= OnCoinBalanceChanged;
        }
    }
}
