using System;
using System.Linq;
using Assets.Scripts;
using Assets.Game.Scripts.Logic;
using Assets.Game.Scripts.UI;
using Assets.Scripts.UI;
using QuadeVo.AtoB;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

/// <summary>
/// The Game scene (build index 0), built in code from the scripts' serialized fields.
/// </summary>
internal static class GameScene
{
    /// <summary>
    /// The live scene's continue screen, hidden by the example, its caller, on an answer.
    /// </summary>
    private static GameObject _continueScreen;

    internal static void Build()
    {
        var metadata = Metadata();
        var grayscale = Material("Grayscale");
        var subTilePrefab = Image(Prefab("SubTile", 32, 32), "subtile");

        var mainCamera = Add<Camera>(Obj("Main Camera"));
        var photoCamera = Add<Camera>(Obj("Photo Camera"));

        var board = Obj("Board", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
        var boardCanvas = Add<Canvas>(board);
        var background = Image("Background", board, null, Color.clear, 0, 0, Screen.width, Screen.height);
        var pan = Obj("Pan", board);
        var tiles = Obj("Tiles", pan);
        var panner = Add<Panner>(background.gameObject, "_canvas", boardCanvas, "_target", pan.transform);
        Add<PinchZoom>(board, "canvas", boardCanvas, "_panner", panner);

        var ui = Obj("UI", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
        var canvas = Add<Canvas>(ui);
        var toolbar = Obj("Toolbar", ui, 0, -860, 1080, 200);
        var viewport = Obj("Viewport", toolbar, 0, 0, 1000, 180);
        var toolbarButtons = Obj("Buttons", viewport);
        var decorations = Obj("Decorations", ui, 0, -700, 1080, 200);
        var decorationButtons = Obj("Buttons", decorations);
        var share = Button("Share", decorations, null, 400);
        var wallet = Obj("Wallet", ui, 350, 880, 300, 100);
        var coin = Image("Coin", wallet, "coin", null, -100, 0, 80, 80);
        var gem = Image("Gem", wallet, "gem", null, -100, -60, 40, 40);
        var balance = Label("Balance", wallet, "0", 40);
        var back = Button("Back", ui, null, -450, 880);
        var vip = Button("VIP", ui, null, -450, 700);
        var levelUp = Label("LevelUp", ui, "LEVEL COMPLETED!", 0, 500);
        var stroke = Image("Stroke", ui, "stroke", null, 0, 500, 800, 150, false);
        var purchaseCompleted = Label("PurchaseCompleted", ui, "Purchase completed", 0, 300, false);
        var purchaseFailed = Label("PurchaseFailed", ui, "Purchase failed", 0, 300, false);

        var menu = Obj("Menu", ui);
        var lobby = Obj("Lobby", menu, 0, -850, 1080, 200);
        var sound = Button("Sound", lobby, null, -400);
        var rateUs = Button("RateUs", lobby, null, -200);
        var galleryButton = Button("Gallery", lobby);
        Add<LinkButton>(Button("Link", lobby, null, 200).gameObject, "_link", "https://example.com/tile-dioramas");
        var lobbyButtons = Add<LobbyButtons>(menu, "_soundBtnStates", new[] { Sprite("sound_off"), Sprite("sound_on") },
            "_buttonImage", sound.GetComponent<Image>(), "_facebookPageURL", "https://www.facebook.com/", "_rateUsButton", rateUs,
            "_collectionButton", galleryButton);
        sound.onClick.AddListener(lobbyButtons.ToggleSound);
        var gift = Button("Gift", ui, null, 450, 300);
        gift.onClick.AddListener(Add<GiftAnimation>(gift.gameObject, "_target", wallet.transform).OpenGift);

        var gallery = Obj("Levels", ui);
        var galleryPanel = Obj("Panel", gallery, active: false);
        var grid = Obj("Grid", galleryPanel);
        var galleryClose = Button("Close", galleryPanel, null, 450, 850);
        var levelsScroll = Add<LevelsScroll>(gallery, "_levelButtonPrefab", LevelButtonPrefab(subTilePrefab, grayscale),
            "_panel", galleryPanel, "_metadata", metadata, "_gridContainer", grid.transform);

        var reward = Obj("RewardPopup", ui, w: 800, h: 800, active: false);
        var claim = Button("Claim", reward, null, 0, -200);
        var rewardClose = Button("Close", reward, null, 300, 300);
        var rewardPopup = Add<RewardPopup>(reward, "_claimButton", claim, "_title", Label("Title", reward, "", 0, 200),
            "_subtitle", Label("Subtitle", reward), "_levelUpTitle", "Level up!", "_dailyBonusTitle", "Daily bonus",
            "_levelUpSubtitle", "You got {0} coins", "_dailyBonusSubtitle", "Your daily gift:{0}{1} coins",
            "_doubleDailySubtitle", "VIP double gift:{0}{1} coins");
        var vipPanel = Obj("VIPPopup", ui, w: 800, h: 800, active: false);
        Label("Title", vipPanel, "Become a VIP", 0, 200);
        var vipClose = Button("Close", vipPanel, null, 300, 300);
        var buy = Button("Buy", vipPanel, null, 0, -200);
        var noPlays = Obj("NoPlaysPopup", ui, w: 800, h: 800, active: false);
        Label("Title", noPlays, "No more plays today", 0, 200);
        var countdown = Label("Countdown", noPlays);
        Add<TimeTextToNextDay>(countdown.gameObject, "_adapter", countdown);
        var noPlaysClose = Button("Close", noPlays, null, 300, 300);
        var noPlaysVip = Button("VIP", noPlays, null, 0, -200);

        var debug = Obj("Debug", ui, 450, 500);
        var debugPanel = Obj("Panel", debug, active: false);
        var ads = Button("Ads", debugPanel, null, 0, -120);
        var deleteProgress = Button("DeleteProgress", debugPanel, null, 0, -240);
        var debugToggle = Button("Toggle", debug);
        var debugComponent = Add<DebugPanel>(debug, "_panel", debugPanel, "_toggleButton", debugToggle, "_adsButton", ads,
            "_adsBtnText", Label("Text", ads.gameObject));
        deleteProgress.onClick.AddListener(debugComponent.DeletePlayerProgression);
        var hitScaler = Add<HitScaler>(debugToggle.gameObject);
        debugToggle.onClick.AddListener(() => hitScaler.Hit());
        Flights(mainCamera, canvas, wallet, coin.gameObject, gem.gameObject, claim, debugPanel);
        UiPieces(ui);

        var game = Obj("Game");
        var photoshoot = Add<PhotoshootHelper>(game, "_objectContainer", tiles.transform, "_camera", photoCamera);
        Add<ShareButton>(share.gameObject, "_iconImage", share.GetComponent<Image>(), "_photoshootHelper", photoshoot,
            "_iOSBtnSprite", Sprite("share_ios"), "_androidBtnSprite", Sprite("share_android"), "_shareTitle", "My diorama",
            "_priceText", Label("Price", share.gameObject), "_prefedText", "Look what I built!");
        Add<TileManager>(game, "_emptyTile", Sprite("empty"), "_empty2x2Tile", Sprite("empty2x2"), "_tileContainer", tiles.transform,
            "_tilePrefab", TilePrefab(subTilePrefab, grayscale), "_metadata", metadata);
        Add<GameLogic>(game, "_levels", Levels(), "_metadata", metadata);
        Add<GameTileSelector>(game, "_tileButtonPrefab", TileButtonPrefab(), "_tileButtonContainer", toolbarButtons.transform,
            "_decorationsTileButtonContainer", decorationButtons.transform, "_scrollViewport", viewport.transform, "_balanceText", balance);
        var uiManager = Add<GameUIManager>(game, "_toolbar", toolbar.transform,
            "_backButtons", new[] { back, rewardClose, claim, vipClose, noPlaysClose, galleryClose }, "_vipButton", vip,
            "_vipPanel", vipPanel, "_noPlaysPanel", noPlays, "_rewardPanel", rewardPopup,
            "_toolbarAppearance", Appearance(toolbar, 0.5f, 1.5f), "_backButtonAppearance", Appearance(back.gameObject, 1.5f, 0.5f),
            "_vipButtonAppearance", Appearance(vip.gameObject, 1.5f, 0.5f), "_levelCompletedStroke", stroke.gameObject,
            "_levelUpTextAppearance", Appearance(levelUp.gameObject, 0.5f, -3), "_decorationsPanelAppearance", Appearance(decorations, 0.5f, 1.5f),
            "_mainWalletAppearance", Appearance(wallet, 0.5f, -0.5f), "_purchaseCompletedAppearance", Appearance(purchaseCompleted.gameObject, 0.5f, -3, true),
            "_purchaseFailedAppearance", Appearance(purchaseFailed.gameObject, 0.5f, -3, true), "_levelsGrid", levelsScroll,
            "_gradient", Material("Gradient"), "_shareButton", share.gameObject, "_gradientNormal", new Color(0.3f, 0.5f, 0.9f),
            "_gradientlevelCompleted", new Color(1, 0.8f, 0.2f), "_gradientVIP", new Color(0.6f, 0.3f, 0.9f),
            "_gradientReward", new Color(0.3f, 0.9f, 0.5f), "_gradientNoPlays", new Color(0.9f, 0.3f, 0.3f));
        noPlaysVip.onClick.AddListener(() => uiManager.OpenVIPPopupByTrigger("No plays popup"));
        buy.onClick.AddListener(() =>
        {
            var paid = Billing.Buy("VIP");
            if (paid)
            {
                GameManager.instance.IsPremium = true;
            }

            uiManager.NotifyPurchase(paid);
        });
        Add<SharedUi>(game, "_lobbyButtons", lobby, "_collection", levelsScroll);
        var sets = Enum.GetValues<SoundSubject>().Select(s => new SoundSet { Subject = s, Clips = new[] { Clip(s + "1"), Clip(s + "2") } }).ToArray();
        Add<SoundPlayer>(game, "_sets", sets, "_audioSource", Add<AudioSource>(game));
        Add<GameConfiguration>(game, "_debugMode", true);
        Add<IronSourceManager>(game);
        Add<RateGame>(game);
        Add<GameManager>(game, "LimitPlays", true, "_playsPerDay", 2);
    }

    /// <summary>
    /// Coin and gem flights: the controller, the receiver at the wallet, a sender of coins on the
    /// reward's claim button and QuadeVo's Example (gems) on a debug button.
    /// </summary>
    private static void Flights(Camera camera, Canvas canvas, GameObject wallet, GameObject coin, GameObject gem, Button claim, GameObject debugPanel)
    {
        BesierPointInput Point(GameObject go) => new BesierPointInput { Point = go.transform, Canvas = canvas };
        var item = Prefab("Item", 50, 50);
        var rotationOffset = Obj("RotationOffset", item);
        var bodyHolder = Obj("BodyHolder", rotationOffset);
        var bodies = Set(new ItemsBodies(), "Bodies", new System.Collections.Generic.List<ItemsBody>
        {
            new ItemsBody { Name = "Coins", Body = Image(Prefab("Coin", 40, 40), "coin").gameObject },
            new ItemsBody { Name = "Gems", Body = Image(Prefab("Gem", 40, 40), "gem").gameObject }
        });
        Add<AtoBFxController>(Obj("AtoB"), "_mainCamera", camera, "_bodies", bodies,
            "_itemBasePrefab", Add<AtoBItem>(item, "RotationOffset", rotationOffset.transform, "BodyHolder", bodyHolder.transform));
        Add<AtoBReceiver>(wallet, "CoinsInput", Point(coin), "StarsInput", Point(gem));
        var preset = ScriptableObject.CreateInstance<MotionPresetScriptable>();
        preset.Data = new MotionData { Duration = 1, StartDelay = 0.1f };
        claim.onClick.AddListener(Add<AtoBSender>(claim.gameObject, "_type", BodyType.Coins, "Count", 5, "_motionPreset", preset,
            "_inputPointA", Point(claim.gameObject)).StartFx);
        var fx = Button("Fx", debugPanel, null, 0, -360);
        fx.onClick.AddListener(Add<Example>(fx.gameObject, "_type", BodyType.Gems, "Count", 3, "_motionPreset", preset,
            "_inputPointA", Point(fx.gameObject), "_inputPointB", Point(gem), "_anim", Add<Animator>(wallet), "_trigger", "Bump").StartFx);
    }

    /// <summary>
    /// The continue and game-over screens, hidden until a caller shows them, and the small UI
    /// pieces.
    /// </summary>
    private static void UiPieces(GameObject ui)
    {
        var continueScreen = Obj("ContinueScreen", ui, w: 800, h: 800, active: false);
        Add<ContinueScreen>(continueScreen, "RVButton", Button("RV", continueScreen, null, 0, -100),
            "SkipButton", Button("Skip", continueScreen, null, 0, -250), "_scoreText", Label("Score", continueScreen, "", 0, 200),
            "_highScoreText", Label("HighScore", continueScreen, "", 0, 120), "fillBack", Image("FillBack", continueScreen, "bar", null, 0, 50, 400, 20),
            "fillFront", Image("FillFront", continueScreen, "bar", null, 0, 50, 400, 20));
        _continueScreen = continueScreen;
        ContinueScreen.Continue -= OnContinue;
        ContinueScreen.Continue += OnContinue;
        var gameOver = Obj("GameOverScreen", ui, w: 800, h: 800, active: false);
        var gameOverScreen = Add<GameOverScreen>(gameOver, "_scoreText", Label("Score", gameOver, "", 0, 200),
            "_highScoreText", Label("HighScore", gameOver, "", 0, 120));
        Button("PlayAgain", gameOver, gameOverScreen.OnClickedPlayAgain, 0, -100);
        Button("Box", gameOver, gameOverScreen.OnClickedBox, 0, -220);
        Button("Lobby", gameOver, gameOverScreen.OnClickedBackToLobby, 0, -340);

        Add<ScrollBar>(Image("ScrollBar", ui, "bar", null, 0, 780, 400, 20).gameObject);
        Add<SinRot>(Image("Spinner", ui, "spinner", null, 450, 700, 60, 60).gameObject);
        Add<MultiplatformUIState>(Obj("Platform", ui));
    }

    private static void OnContinue(bool answer)
    {
        Debug.Log("Continue: " + answer);
        _continueScreen.SetActive(false);
    }

    internal static Tile TilePrefab(Image subTilePrefab, Material grayscale)
    {
        var root = Prefab("Tile", 128, 128);
        var image = Image("Image", root, null, null, 0, 0, 128, 128);
        var lockImage = Image("Lock", root, "lock", null, 0, 0, 64, 64, false);
        return Add<Tile>(root, "_tileImage", image, "_text", Label("Number", root), "_levelFrame", Image("Frame", root, "frame", null, 0, 0, 128, 128, false).gameObject,
            "_uncoloredMaterial", grayscale, "_subTilePrefab", subTilePrefab, "_aspectRatioFitter", Add<AspectRatioFitter>(image.gameObject),
            "_levelLock", lockImage, "_movementCurve", AnimationCurve.Linear(0, 0, 1, 1));
    }

    internal static TileButton TileButtonPrefab()
    {
        var root = Prefab("TileButton", 120, 140);
        return Add<TileButton>(root, "_selectedFrame", Image("Frame", root, "frame"), "_backBody", Image("Back", root, "price_back", null, 0, -60, 100, 30),
            "_tileImage", Image("Tile", root, null, null, 0, 10, 90, 90), "_textAdapter", Label("Number", root, "", 0, 10),
            "_infoCircle", Image("Info", root, "info", null, 40, 50, 30, 30), "_priceText", Label("Price", root, "", 0, -60),
            "_coinIcon", Image("Coin", root, "coin", null, -40, -60, 24, 24, false).gameObject,
            "_premiumLocker", Image("Locker", root, "locker", null, 0, 10, 48, 48, false).gameObject,
            "_checkMark", Image("Check", root, "check", null, 40, 50, 30, 30, false).gameObject, "_removeTileSprite", Sprite("eraser"),
            "_selectedColor", Color.yellow, "_unselectedColor", Color.white, "_coinsColor", Color.white,
            "_noCoinsColor", new Color(1, 0.3f, 0.3f), "_premiumColor", new Color(1, 0.8f, 0.2f), "_normalColor", Color.white,
            "_completedColor", Color.green);
    }

    private static LevelButton LevelButtonPrefab(Image subTilePrefab, Material grayscale)
    {
        var root = Prefab("LevelButton", 200, 200);
        return Add<LevelButton>(root, "_button", Add<Button>(root), "_thumbnail", Image("Thumbnail", root, null, null, 0, 0, 180, 180),
            "_subTilePrefab", subTilePrefab, "_lock", Image("Lock", root, "lock", null, 0, 0, 64, 64, false).gameObject,
            "_uncoloredMaterial", grayscale);
    }
}
