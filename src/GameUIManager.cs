/*
 * Drives the game UI as a small state machine over ScreenStates. SetState records the previous
 * state and applies the lobby buttons, panels and gradient colour for the new state. It then
 * raises GameSceneChanged and, after a short real-time delay, reconciles the toolbar, back button,
 * decorations panel and wallet with CurrentState. Back buttons and the Escape key both go through
 * OnBackClicked, which either returns to the world or restores the state saved before an overlay
 * opened. Level and decoration completion, the no-coins signal and the gallery click arrive as
 * events subscribed in Start and removed on destroy. The bottom colour of a shared gradient
 * material is tweened to mark each mode.
 */
using Assets.Scripts;
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// VIPPopup, Reward and NoPlaysPopup are overlays: closing them through Back returns to the state
/// recorded in _prevState.
/// </summary>
public enum ScreenStates
{
    World,
    Game,
    Decoration,
    VIPPopup,
    Reward,
    NoPlaysPopup
}

public class GameUIManager : MonoSingleton<GameUIManager>
{
    [HeaderAttribute("Friends")]
    [SerializeField]
    private RectTransform _toolbar;
    [SerializeField]
    private Button[] _backButtons;
    [SerializeField]
    private Button _vipButton;
    [SerializeField]
    private GameObject _vipPanel;
    [SerializeField]
    private GameObject _noPlaysPanel;
    [SerializeField]
    private RewardPopup _rewardPanel;
    [SerializeField]
    private UIAppearance _toolbarAppearance;
    [SerializeField]
    private UIAppearance _backButtonAppearance;
    [SerializeField]
    private UIAppearance _vipButtonAppearance;

    [SerializeField]
    private GameObject _levelCompletedStroke;
    [SerializeField]
    private UIAppearance _levelUpTextAppearance;
    [SerializeField]
    private UIAppearance _decorationsPanelAppearance;
    [SerializeField]
    private UIAppearance _mainWalletAppearance;
    [SerializeField]
    private UIAppearance _purchaseCompletedAppearance;
    [SerializeField]
    private UIAppearance _purchaseFailedAppearance;
    [SerializeField]
    private LevelsScroll _levelsGrid;
    [SerializeField]
    private Material _gradient;
    [SerializeField]
    private GameObject _shareButton;

    [HeaderAttribute("Configurations")]

    [SerializeField]
    private float _levelCelebrationDuration = 2.3f;

    [SerializeField]
    private Color _gradientNormal;
    [SerializeField]
    private Color _gradientlevelCompleted;
    [SerializeField]
    private Color _gradientVIP;
    [SerializeField]
    private Color _gradientReward;
    [SerializeField]
    private Color _gradientNoPlays;

    public ScreenStates CurrentState { get;
        private set; }

    private bool _usingWorldGrid = false;

    /// <summary>
    /// Holds the state that was current before the latest SetState call; Back from an overlay
    /// returns here.
    /// </summary>
    private ScreenStates _prevState;

    public event Action<ScreenStates> GameSceneChanged;
    public event Action LevelsGridOpened;
    public static event Action<string> VIPPopupOpened;


    void Start()
    {
        // Panels start hidden. The level-up text is deactivated outright, so it stays off until
        // the celebration turns it on.
        _toolbarAppearance.Show(false, false);
        _backButtonAppearance.Show(false, false);
        _decorationsPanelAppearance.Show(false, false);
        _levelUpTextAppearance.gameObject.SetActive(false);
        // These subscriptions pair with the removals in InternalOnDestroy, and GameLogic.instance
        // must already exist by Start.
        GameLogic.instance.LevelCompleted += OnLevelCompleted;
        GameLogic.instance.DecorationsCompleted += OnDecorationsCompleted;
        TileButton.NoCoins += OnNoCoins;
        LobbyButtons.GalleryClicked += OpenLevelsGrid;
        SetGradientBottomColor(_gradientNormal);
        _vipButton.onClick.AddListener(OnVipButton);
        // Starting at World means an overlay closed before any other state change returns to the
        // world screen.
        _prevState = ScreenStates.World;
    }

    /// <summary>
    /// The popup opens one second after the signal. With the default isPushed it is reported as
    /// pushed, unlike the button and trigger paths.
    /// </summary>
    private void OnNoCoins()
    {
        StartCoroutine(DelayedVIPPopup());
    }

    /// <summary>
    /// OpenVIPPopup's SetState has already stored the no-plays state in _prevState if it was
    /// current. OnBackClicked later rewrites that to World, so closing the VIP popup lands on the
    /// world screen.
    /// </summary>
    public void OpenVIPPopupByTrigger(string triggeredBy)
    {
        OpenVIPPopup(triggeredBy, false);
        _noPlaysPanel.SetActive(false);
    }

    private IEnumerator DelayedVIPPopup()
    {
        yield return new WaitForSeconds(1);
        OpenVIPPopup("Pressed underbudget coin decoration");
    }

    private void OnVipButton()
    {
        OpenVIPPopup("VIP Button", false);
    }

    /// <summary>
    /// SetState has no case for VIPPopup, so the panel, lobby buttons and gradient for this state
    /// are handled here, around the call.
    /// </summary>
    public void OpenVIPPopup(string triggeredBy, bool isPushed = true)
    {
        _vipPanel.SetActive(true);
        SetState(ScreenStates.VIPPopup, false);
        SharedUi.instance.ShowLobbyButtons(false);

        SetGradientBottomColor(_gradientVIP);

        AnalyticsManager.SendPopupOpenedEvent(triggeredBy, isPushed);
    }

    public void ShowRewardPopup(RewardType reward)
    {
        _rewardPanel.Show(reward);
        SetState(ScreenStates.Reward, false);
    }

    /// <summary>
    /// Tweens the material's _ColorDark from its current value to color over one second. The start
    /// colour is read before cancelling, so a change that interrupts another starts from wherever
    /// the earlier tween stopped. Cancelling prevents two update callbacks from writing the colour
    /// at once.
    /// </summary>
    private void SetGradientBottomColor(Color color)
    {
        var currentColor = _gradient.GetColor("_ColorDark");
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, 0, 1, 1).setEaseInOutCubic().setOnUpdate((float val) =>
            {
                _gradient.SetColor("_ColorDark", Color.Lerp(currentColor, color, val));
            }
        );
    }

    /// <summary>
    /// The grid itself is rebuilt on every ShowPanel call; the state does not change here.
    /// </summary>
    private void OpenLevelsGrid()
    {
        _levelsGrid.ShowPanel(true);
        SharedUi.instance.ShowLobbyButtons(false);
        _usingWorldGrid = true;
        LevelsGridOpened.SafeInvoke();
    }

    private void OnBackClicked()
    {
        // Example: VIP opened over no-plays leaves _prevState as NoPlaysPopup. It becomes World
        // here, so Back does not reopen the no-plays popup.
        if (_prevState == ScreenStates.NoPlaysPopup)
        {
            _prevState = ScreenStates.World;
        }
        switch (CurrentState)
        {
            // Leaving a level loads the world. An interstitial is requested only for non-premium
            // players with three or more completed levels, and only if an ad manager exists.
            case ScreenStates.Game:
                _levelCompletedStroke.SetActive(false);
                _decorationsPanelAppearance.Show(false, true);
                GameLogic.instance.LoadWorld();
                if (!GameManager.instance.IsPremium && GameManager.instance.GetCompletedLevelsCount() > 2)
                    IronSourceManager.instance?.ShowInterstitial();
                break;
            case ScreenStates.Decoration:
                _levelCompletedStroke.SetActive(false);
                _decorationsPanelAppearance.Show(false, true);
                GameLogic.instance.LoadWorld();
                if (!GameManager.instance.IsPremium && GameManager.instance.GetCompletedLevelsCount() > 2)
                    IronSourceManager.instance?.ShowInterstitial();
                break;
            // In the world state, Back only closes the levels grid and restores the lobby buttons;
            // CurrentState stays World.
            case ScreenStates.World:
                _levelsGrid.ShowPanel(false);
                SharedUi.instance.ShowLobbyButtons(true);
                break;
            case ScreenStates.VIPPopup:
                _vipPanel.SetActive(false);
                AnalyticsManager.SendPopupClosedEvent();
                // SetState records the overlay as the new _prevState, so a second Back from the
                // restored state follows that state's own case.
                SetState(_prevState, true);
                break;
            case ScreenStates.Reward:
                _rewardPanel.gameObject.SetActive(false);
                SetState(_prevState, true);
                break;
            case ScreenStates.NoPlaysPopup:
                _noPlaysPanel.gameObject.SetActive(false);
                SetState(_prevState, true);
                break;
        }
    }

    public void SetShareButtonVisibility()
    {
        StartCoroutine(DelayedSetShareVisibility());
    }

    /// <summary>
    /// Waits 0.3 s of real time before reading the current level's DidShare. The share button is
    /// then shown only for levels not yet shared.
    /// </summary>
    private IEnumerator DelayedSetShareVisibility()
    {
        yield return new WaitForSecondsRealtime(0.3f);
        _shareButton.SetActive(!GameLogic.instance.CurrentLevelState.DidShare);
        print(" Did share? " + GameLogic.instance.CurrentLevelState.DidShare + " For level " + GameLogic.instance.CurrentLevel);
    }

    public void NotifyPurchase(bool success)
    {
        StartCoroutine(PurchaseNotification(success));
    }

    /// <summary>
    /// Shows the success or failure banner for 2.6 s, plays its hide, and deactivates it a second
    /// later. Real-time waits let this run even when timeScale is zero.
    /// </summary>
    private IEnumerator PurchaseNotification(bool success)
    {
        var appearanceObj = success ? _purchaseCompletedAppearance : _purchaseFailedAppearance;
        appearanceObj.gameObject.SetActive(true);
        appearanceObj.Show(true, true);
        yield return new WaitForSecondsRealtime(2.6f);
        appearanceObj.Show(false, true);
        yield return new WaitForSecondsRealtime(1);
        appearanceObj.gameObject.SetActive(false);
    }

    void Update()
    {
        // Unity maps the Android back key to Escape. It is ignored while the tutorial runs.
        if (Input.GetKeyDown(KeyCode.Escape) && !Tutorial.IsInTutorial)
        {
            OnBackClicked();
        }
    }

    public void SetState(ScreenStates state, bool showTilesToolbar = true)
    {
        bool inGame = false;
        // This is captured before anything changes, so calling SetState with the current state
        // makes _prevState equal to it.
        _prevState = CurrentState;
        switch (state)
        {
            case ScreenStates.World:
                SharedUi.instance.ShowLobbyButtons(true);
                SetGradientBottomColor(_gradientNormal);
                _vipButtonAppearance.Show(!GameManager.instance.IsPremium);
                break;
            case ScreenStates.Decoration:
                ShowDecorationsPanel(true);
                SharedUi.instance.ShowLobbyButtons(false);
                inGame = true;
                SetGradientBottomColor(_gradientNormal);
                _vipButtonAppearance.Show(false);

                SetShareButtonVisibility();

                break;
            case ScreenStates.Game:
                ShowDecorationsPanel(false);
                SharedUi.instance.ShowLobbyButtons(false);
                inGame = true;
                SetGradientBottomColor(_gradientNormal);
                _vipButtonAppearance.Show(false);
                break;
            case ScreenStates.Reward:
                SetGradientBottomColor(_gradientReward);
                inGame = true;
                SharedUi.instance.ShowLobbyButtons(false);
                break;
            case ScreenStates.NoPlaysPopup:
                _noPlaysPanel.SetActive(true);
                SetGradientBottomColor(_gradientNoPlays);
                SharedUi.instance.ShowLobbyButtons(false);
                break;
        }

        // CurrentState is assigned after the switch, so both GameSceneChanged listeners and the
        // delayed reconciliation see the new state.
        CurrentState = state;
        GameSceneChanged.SafeInvoke(state);
        StartCoroutine(DelayedShowGameUI(inGame, showTilesToolbar));
    }

    public void ShowBackButton(bool show)
    {
        _backButtonAppearance.Show(show);
    }

    /// <summary>
    /// After 0.1 s every element is set from CurrentState, not from the state that started this
    /// coroutine, so the latest SetState wins if several run close together. The toolbar shows only
    /// in Game while the level is not yet completed.
    /// </summary>
    private IEnumerator DelayedShowGameUI(bool gameUIvisibility, bool toolbarVisibility)
    {
        yield return new WaitForSecondsRealtime(0.1f);
        _toolbarAppearance.Show(CurrentState == ScreenStates.Game && !GameLogic.instance.LevelWasCompleted);
        _backButtonAppearance.Show(CurrentState != ScreenStates.World);
        _decorationsPanelAppearance.Show(CurrentState == ScreenStates.Decoration);
        _mainWalletAppearance.Show(CurrentState == ScreenStates.World);
        _levelUpTextAppearance.Show(false);
    }

    /// <summary>
    /// The gradient switches and the tile toolbar hides immediately; the celebration coroutine then
    /// moves on to decorations.
    /// </summary>
    private void OnLevelCompleted()
    {
        SetGradientBottomColor(_gradientlevelCompleted);
        _toolbarAppearance.Show(false);
        StartCoroutine(LevelCompletedCelebration());
    }

    public void ShowDecorationsPanel(bool show)
    {
        _decorationsPanelAppearance.Show(show);
    }

    public void ShowToolbarPanel(bool show)
    {
        _toolbarAppearance.Show(show);
    }

    private void OnDecorationsCompleted()
    {
        _decorationsPanelAppearance.Show(false);
    }

    /// <summary>
    /// Shows the level-up text and pops the stroke from 0.8 to full size, then waits
    /// _levelCelebrationDuration in scaled time (2.3 s by default). Only if the player is still in
    /// Game does it switch to Decoration and shrink the stroke away. If they left, for example
    /// through Back, the stroke is simply hidden.
    /// </summary>
    private IEnumerator LevelCompletedCelebration()
    {
        _levelUpTextAppearance.gameObject.SetActive(true);
        _levelUpTextAppearance.Show(true);
        _levelCompletedStroke.transform.localScale = Vector3.one * 0.8f;
        _levelCompletedStroke.SetActive(true);
        LeanTween.scale(_levelCompletedStroke, Vector3.one, 0.4f).setEaseOutCirc();
        yield return new WaitForSeconds(_levelCelebrationDuration);

        if (CurrentState != ScreenStates.Game)
        {
            _levelCompletedStroke.SetActive(false);
            yield break;
        }

        SetState(ScreenStates.Decoration);
        LeanTween.scale(_levelCompletedStroke, Vector3.one * 0.8f, 0.3f).setEaseInCirc();
        yield return new WaitForSeconds(0.4f);
        _levelCompletedStroke.SetActive(false);
    }

    protected override void InternalInit()
    {
        // Every configured back button routes to the same handler as the Escape key.
        foreach (var button in _backButtons)
        {
            button.onClick.AddListener(OnBackClicked);
        }
    }

    protected override void InternalOnDestroy()
    {
        // GameLogic may already be destroyed during teardown, hence the null check. The static
        // events are always unsubscribed because they outlive this object.
        if (GameLogic.instance != null)
        {
            GameLogic.instance.LevelCompleted -= OnLevelCompleted;
            GameLogic.instance.DecorationsCompleted -= OnDecorationsCompleted;
        }
        TileButton.NoCoins -= OnNoCoins;
        LobbyButtons.GalleryClicked -= OpenLevelsGrid;
    }

}
