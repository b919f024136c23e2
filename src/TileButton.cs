/*
 * Drives a palette button that selects a tile type and, for decoration types, sells it for coins
 * or locks it behind a premium membership. Bind sets the sprite and number label, and for
 * decorations UpdateDecorationUI chooses the coin, VIP or completed state. UpdateCurrencyStatus is
 * subscribed to GameManager.CoinBalanceChanged in Start and removed in OnDestroy; it keeps the
 * price colour and the enabled flags in step with the wallet. OnPointerClick reads those flags to
 * raise NoCoins, open the VIP popup, or raise Clicked followed by a one-time purchase.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections;
using Assets.Scripts;
using Assets.Scripts.UI;

public class TileButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Image _tileImage;
    [SerializeField] private Sprite _removeTileSprite;
    [SerializeField] private Image _selectedFrame;
    [SerializeField] private Image _backBody;

    [SerializeField] private Color _selectedColor;
    [SerializeField] private Color _unselectedColor;

    [SerializeField] private Color _coinsColor;
    [SerializeField] private Color _noCoinsColor;
    [SerializeField] private Color _premiumColor;

    [SerializeField] private TextAdapter _textAdapter;
    [SerializeField] private TextAdapter _priceText;
    [SerializeField] private GameObject _coinIcon;

    [SerializeField] private GameObject _premiumLocker;
    [SerializeField] private GameObject _checkMark;

    [SerializeField] private Image _infoCircle;

    [SerializeField] private Color _normalColor;
    [SerializeField] private Color _completedColor;

    /// <summary>
    /// Set together with isEnabled false when the balance is below the price, so the next click
    /// raises NoCoins instead of selecting.
    /// </summary>
    private bool noCoins = false;
    /// <summary>
    /// True only for an unbought coin-priced decoration. Clearing it on purchase stops balance
    /// updates from changing this button.
    /// </summary>
    private bool isCostCoins = false;
    private int _price;

    private bool isEnabled = true;
    private void Start()
    {
        GameManager.CoinBalanceChanged += UpdateCurrencyStatus;
    }

    public event Action<TileButton> Clicked;

    /// <summary>
    /// Static, so one listener hears purchases from every button. The argument is the price in
    /// coins.
    /// </summary>
    public static event Action<int> DecorationPurchased;

    public int Type { get; private set; }
    public bool IsLevelTile { get; private set; }
    public bool IsPremium { get; private set; }
    public bool IsCompleted { get; private set; }

    /// <summary>
    /// Type −1 is the eraser button. Other types get their sprite and, when internalType isn't −1,
    /// the label internalType + 1, matching the numbers on board tiles.
    /// </summary>
    public void Bind(int type, int internalType, bool isLevelTile = false)
    {
        Type = type;
        IsLevelTile = isLevelTile;
        if (type == -1)
        {
            _tileImage.sprite = _removeTileSprite;
        }
        else
        {
            _tileImage.sprite = TileManager.instance.GetTileSpriteByType(type, isLevelTile);
            TileData tileData = TileManager.instance.GetTileDataByType(type, false);
            if (tileData.IsDecoration)
            {
                UpdateDecorationUI(tileData);
            }
            else
            {
                _priceText.gameObject.SetActive(false);
                _backBody.gameObject.SetActive(false);
                _premiumLocker.gameObject.SetActive(false);
            }

            if (internalType != -1)
            {
                _textAdapter.text = (internalType + 1).ToString();
            }
        }
    }

    public static event Action NoCoins;

    private void UpdateCurrencyStatus(int balance)
    {
        // Premium decorations are gated by membership, not coins, and a bought or plain tile costs
        // nothing, so balance changes don't touch them.
        if (IsPremium || !isCostCoins)
        {
            return;
        }

        // For example, a price of 500 with a balance of 499 shows the price in _noCoinsColor and
        // routes the next click to NoCoins; a balance of 500 enables the button.
        if (balance < _price)
        {
            _priceText.color = _noCoinsColor;
            isEnabled = false;
            noCoins = true;
        }
        else
        {
            _priceText.color = _coinsColor;
            isEnabled = true;
            noCoins = false;
        }
    }

    private void UpdateDecorationUI(TileData tileData)
    {
        // A price of 0 marks a premium decoration. Without a GameLogic the method stops here and
        // the price UI keeps its prefab state.
        IsPremium = tileData.price == 0;

        if (GameLogic.instance == null)
        {
            return;
        }

        _backBody.gameObject.SetActive(true);
        _priceText.gameObject.SetActive(true);
        if (IsPremium)
        {
            // A premium decoration already recorded for the current level shows as completed and
            // stays enabled.
            if (GameLogic.instance.CurrentLevelState.DidPremiumDecoration)
            {
                SetCompleted();
                return;

            }

            _priceText.color = _premiumColor;
            _priceText.text = "V.I.P";
            _coinIcon.gameObject.SetActive(false);
            // Clickable only for premium members; otherwise the locker is shown and clicks open
            // the VIP popup.
            isEnabled = GameManager.instance.IsPremium;

            _premiumLocker.gameObject.SetActive(!isEnabled);
        }
        else
        {
            if (GameLogic.instance.CurrentLevelState.DidPaidDecoration)
            {
                _priceText.gameObject.SetActive(false);
                SetCompleted();
                _textAdapter.gameObject.SetActive(false);
                return;
            }

            isCostCoins = true;
            _coinIcon.gameObject.SetActive(true);
            _premiumLocker.gameObject.SetActive(false);

            _price = tileData.price;
            // N0 formats with group separators and no decimals, such as 12,500 under an English
            // culture.
            _priceText.text = _price.ToString("N0");
            // Checks the current wallet at once so the state is right before any balance change
            // arrives.
            UpdateCurrencyStatus(GameManager.instance.GetWalletCoins());
        }
    }

    public void SetSelected(bool selected)
    {
        _selectedFrame.color = selected ? _selectedColor : _unselectedColor;
    }

    /// <summary>
    /// Shows the check mark, hides the label and recolours the info circle. It does not change
    /// isEnabled.
    /// </summary>
    public void SetCompleted()
    {
        _checkMark.SetActive(true);
        _textAdapter.gameObject.SetActive(false);
        _infoCircle.color = _completedColor;
        IsCompleted = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The no-coins prompt fires at most once per second; the flag is cleared, then restored
        // after a second if the balance is still short.
        if (noCoins)
        {
            NoCoins?.Invoke();
            noCoins = false;
            StartCoroutine(DelayedReEnableNoCoinsButton());
            return;
        }

        if (!isEnabled)
        {
            if (IsPremium)
            {
                MonoSingleton<GameUIManager>.instance.OpenVIPPopup("Pressed premium decoration");
            }

            return;
        }

        Clicked?.Invoke(this);
        // The first enabled click on a coin item buys it. The flag is cleared first so later
        // clicks only select, then the price is announced and GameLogic saves the purchase.
        if (isCostCoins)
        {
            isCostCoins = false; 
            DecorationPurchased?.Invoke(_price);
            GameLogic.instance.SaveBoughtDecoration(false);
            _priceText.gameObject.SetActive(false);
        }
    }

    private IEnumerator DelayedReEnableNoCoinsButton()
    {
        yield return new WaitForSecondsRealtime(1f);
        // After a second the prompt flag is restored from isEnabled, which a balance change may
        // have set in the meantime.
        noCoins = !isEnabled;
    }

    private void OnDestroy()
    {
        Clicked = null;
        // The balance event is static, so without this GameManager would keep calling into the
        // destroyed button.
        GameManager.CoinBalanceChanged -= UpdateCurrencyStatus;
    }
}
