/*
 * Runs the Game scene through Play and typed commands, then reads state from the scene objects,
 * the singletons, PlayerPrefs, the data folder and the captured log. Most tests start from
 * Play.Game, where the claimed daily reward has raised the wallet to 120 coins. Progress, play
 * counts and reward dates persist across Restart. Some tests therefore move a stored date to an
 * earlier day to start a new day. Levels are opened by index on the world map: #0 is level1, #1
 * level2, and #2 is behind a lock.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Game scene's jobs, through the scene as the program builds it and the typed commands.
/// Level 1 numbers its tiles grass 1, sand 2, tree 3, rock 4, water 5 (rows 1 to 3), then the
/// fountain 6 (100 coins) and the statue 7 (VIP); the wallet starts at 100 coins.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Path of the world map's level tiles, each child standing for one level.
    /// </summary>
    private const string Map = "Board/Pan/Tiles/Decorations/";

    [Fact]
    public void Start_ShowsTheWorldMapAndGivesTheDailyReward()
    {
        // A bare Play leaves the reward popup open, so the wallet shows 100 plus the 20-coin daily
        // gift.
        using var play = new Play();

        Assert.Equal("Grayscale", play.Get<Image>(Map + "#0/Image").material.name);
        Assert.False(play.Active(Map + "#0/Lock"));
        Assert.True(play.Active(Map + "#2/Lock"));
        Assert.Equal("Daily bonus", play.Text("UI/RewardPopup/Title"));
        Assert.Equal("Your daily gift:\r\n20 coins", play.Text("UI/RewardPopup/Subtitle"));
        Assert.Equal("120", play.Text("UI/Wallet/Balance"));
    }

    [Fact]
    public void LevelTile_OpensItsLevelAndAPremiumLevelAsksForVip()
    {
        using var play = Play.Game().OpenLevel(0);

        Assert.Equal("level1", GameLogic.instance.CurrentLevel);
        Assert.Equal(ScreenStates.Game, GameUIManager.instance.CurrentState);
        // Five toolbar buttons, one for each numbered tile type of level 1; the fountain and
        // statue get none.
        Assert.Equal(5, play.Find("UI/Toolbar/Viewport/Buttons").transform.childCount);
        Assert.True(play.Shown("UI/Toolbar"));

        // Level #2 is premium, so for a non-VIP player the popup opens and the current level stays
        // world.
        play.Run("click UI/Back", "wait 1").OpenLevel(2);

        Assert.True(play.Active("UI/VIPPopup"));
        Assert.Equal("world", GameLogic.instance.CurrentLevel);
    }

    [Fact]
    public void PlaysLimit_CountsEachBegunLevelOnceADayAndLeavesCompletedLevelsOpen()
    {
        // Level1 is finished, level2 is begun by colouring its x = 0 column, and level1 opens
        // again because completed levels stay open.
        using var play = Play.Game().OpenLevel(0).Finish().Run("click UI/Back", "wait 1").OpenLevel(1)
            .Colour(t => t.Coord.x == 0).Run("click UI/Back", "wait 1").OpenLevel(0);
        Assert.Equal("level1", GameLogic.instance.CurrentLevel);

        // Level2 was already begun today, yet reopening it now shows the no-plays popup.
        play.Run("click UI/Back", "wait 1").OpenLevel(1);
        Assert.True(play.Active("UI/NoPlaysPopup"));

        // Moving PlaysDate to an earlier day starts a new count, so level2 opens.
        PlayerPrefs.SetString("PlaysDate", "2000-01-01");
        play.Run("click UI/NoPlaysPopup/Close").OpenLevel(1);
        Assert.Equal("level2", GameLogic.instance.CurrentLevel);
    }

    [Fact]
    public void Toolbar_ColoursTilesByNumberRowByRowAndProgressLastsToTheNextRun()
    {
        using var play = Play.Game().OpenLevel(0);
        var tiles = TileManager.instance.Tiles;

        // With button #0 selected, the tiles of that number turn yellow; #0/#3 is of another
        // number, stays white and is not coloured.
        play.Run("click UI/Toolbar/Viewport/Buttons/#0", "click Board/Pan/Tiles/#0/#3");
        Assert.Equal(Color.yellow, play.Get<Image>("Board/Pan/Tiles/#0/#0/Image").color);
        Assert.Equal(Color.white, play.Get<Image>("Board/Pan/Tiles/#0/#3/Image").color);
        Assert.False(tiles[3].IsShown);

        play.Run("click Board/Pan/Tiles/#0/#0");
        Assert.True(tiles[0].IsShown);
        Assert.Equal(4, TileManager.instance.Requirements[0]);
        // Row #1 stays hidden until every tile of row 0 is coloured; then both row-0 buttons show
        // their check.
        Assert.False(play.Active("Board/Pan/Tiles/#1"));

        play.Colour(t => t.Coord.y == 0);
        Assert.True(play.Active("UI/Toolbar/Viewport/Buttons/#0/Check"));
        Assert.True(play.Active("UI/Toolbar/Viewport/Buttons/#1/Check"));
        Assert.True(play.Active("Board/Pan/Tiles/#1"));

        // After a restart the coloured row, the open row #1 and the check all come back from saved
        // progress.
        play.Restart().OpenLevel(0);
        Assert.True(TileManager.instance.Tiles.Where(t => t.Coord.y == 0).All(t => t.IsShown));
        Assert.True(play.Active("Board/Pan/Tiles/#1"));
        Assert.True(play.Active("UI/Toolbar/Viewport/Buttons/#1/Check"));
    }

    [Fact]
    public void ResumedLevel_GoesOnAtItsFirstRowWithTilesLeft()
    {
        // Rows 0 and 1 are saved as coloured, so the reopened level shows row #2; colouring the
        // rest completes it.
        using var play = Play.Game().OpenLevel(0).Colour(t => t.Coord.y < 2).Restart().OpenLevel(0);

        Assert.True(play.Active("Board/Pan/Tiles/#2"));
        play.Colour(t => true);
        Assert.True(GameManager.instance.GetLevelState("level1").IsCompleted);
    }

    [Fact]
    public void FinishedLevel_IsCelebratedSavedCompletedAndColouredOnTheMap()
    {
        using var play = Play.Game().OpenLevel(0).Colour(t => true);

        Assert.True(play.Active("UI/Stroke"));
        Assert.True(play.Shown("UI/LevelUp"));
        Assert.True(GameManager.instance.GetLevelState("level1").IsCompleted);

        // Four seconds cover the celebration, after which the screen moves to Decoration and the
        // map decorations show.
        play.Run("wait 4");
        Assert.Equal(ScreenStates.Decoration, GameUIManager.instance.CurrentState);
        Assert.True(play.Shown("UI/Decorations"));
        Assert.True(play.Active("Board/Pan/Tiles/Decorations"));

        play.Restart();
        // On a fresh run the finished level's map tile has no grayscale material.
        Assert.Null(play.Get<Image>(Map + "#0/Image").material);
    }

    [Fact]
    public void CompletedLevel_OpensAtItsDecorationsWithoutASecondCelebration()
    {
        using var play = Play.Game().OpenLevel(0).Finish().Run("click UI/Back", "wait 1").OpenLevel(0).Run("wait 4");

        // Two openings of the finished level log the finish only once; the pattern matches the
        // logged text as written.
        Assert.Single(Regex.Matches(play.Log, "Level finsihed"));
        Assert.Equal(ScreenStates.Decoration, GameUIManager.instance.CurrentState);
        Assert.True(play.Active("Board/Pan/Tiles/Decorations"));
    }

    [Fact]
    public void PaidDecoration_TakesItsPriceOncePerLevelAndWithTooFewCoinsAsksForVip()
    {
        // Button #0 is the 100-coin fountain: 120 - 100 leaves 20. A second press in the same
        // level charges nothing and raises no VIP popup.
        using var play = Play.Game().OpenLevel(0).Finish().Run("click UI/Decorations/Buttons/#0");
        Assert.Equal("20", play.Text("UI/Wallet/Balance"));
        play.Run("click UI/Decorations/Buttons/#0", "wait 1.5");
        Assert.False(play.Active("UI/VIPPopup"));

        // The fountain is the one tile with DecorationLevel 1; clicking it places it and records
        // the paid decoration.
        var fountain = TileManager.instance.Tiles.Single(t => t.DecorationLevel == 1);
        play.Click(fountain);
        Assert.True(fountain.IsShown);
        Assert.True(GameManager.instance.GetLevelState("level1").DidPaidDecoration);

        play.Run("click UI/Back", "wait 1").OpenLevel(1).Colour(t => t.Coord.x == 0)
            .Run("click UI/Back", "wait 1").OpenLevel(0).Run("click UI/Back", "wait 1");
        PlayerPrefs.SetString("PlaysDate", "2000-01-01");
        // On level2 the fountain again costs 100, but only 20 coins are left, so the VIP popup
        // opens and the wallet stays at 20.
        play.OpenLevel(1).Finish().Run("click UI/Decorations/Buttons/#0", "wait 1.5");
        Assert.True(play.Active("UI/VIPPopup"));
        Assert.Equal(20, GameManager.instance.GetWalletCoins());
    }

    [Fact]
    public void PremiumDecoration_IsPlacedOnlyByAVipPlayer()
    {
        // Button #1 is the statue; for a non-VIP player it opens the VIP popup.
        using var play = Play.Game().OpenLevel(0).Finish().Run("click UI/Decorations/Buttons/#1");
        Assert.True(play.Active("UI/VIPPopup"));

        play.Run("click UI/VIPPopup/Close", "click UI/Back", "wait 1");
        // Once IsPremium is set, the reopened completed level goes to its decorations, and the
        // statue tile, DecorationLevel 2, can be placed.
        GameManager.instance.IsPremium = true;
        play.OpenLevel(0).Run("wait 4", "click UI/Decorations/Buttons/#1");
        play.Click(TileManager.instance.Tiles.Single(t => t.DecorationLevel == 2));
        Assert.True(GameManager.instance.GetLevelState("level1").DidPremiumDecoration);
    }

    [Fact]
    public void Gallery_ShowsOnlyCompletedLevelsColouredAndOpensThem()
    {
        using var play = Play.Game().OpenLevel(0).Finish().Run("click UI/Back", "wait 1").OpenLevel(1)
            .Colour(t => t.Coord.x == 0).Run("click UI/Back", "wait 1", "click UI/Menu/Lobby/Gallery", "wait 1");

        // Completed level1 has no grayscale, begun level2 is grayscale, and level3 is locked.
        Assert.Null(play.Get<Image>("UI/Levels/Panel/Grid/#0/Thumbnail").material);
        Assert.Equal("Grayscale", play.Get<Image>("UI/Levels/Panel/Grid/#1/Thumbnail").material.name);
        Assert.True(play.Active("UI/Levels/Panel/Grid/#2/Lock"));

        play.Run("click UI/Levels/Panel/Grid/#1");
        Assert.True(play.Active("UI/NoPlaysPopup"));

        play.Run("click UI/NoPlaysPopup/Close", "click UI/Levels/Panel/Grid/#0", "wait 1");
        Assert.Equal("level1", GameLogic.instance.CurrentLevel);
        Assert.False(play.Active("UI/Levels/Panel"));

        // Escape closes the gallery and ShowPanel reopens it; the grid still has three entries,
        // not a second set.
        play.Run("click UI/Back", "wait 1", "click UI/Menu/Lobby/Gallery", "key Escape", "call UI/Levels LevelsScroll.ShowPanel true", "wait 1");
        Assert.Equal(3, play.Find("UI/Levels/Panel/Grid").transform.childCount);
    }

    [Fact]
    public void BackAndEscape_LeaveEveryStateWithAnInterstitialPastTwoLevels()
    {
        // Escape closes the reward popup on the World screen; later it also closes the VIP popup
        // and the gallery.
        using var play = new Play().Run("key Escape");
        Assert.False(play.Active("UI/RewardPopup"));
        Assert.Equal(ScreenStates.World, GameUIManager.instance.CurrentState);

        play.Run("click UI/VIP", "key Escape", "click UI/Menu/Lobby/Gallery", "key Escape");
        Assert.False(play.Active("UI/VIPPopup"));
        Assert.False(play.Active("UI/Levels/Panel"));

        play.OpenLevel(0).Run("key Escape", "wait 1");
        Assert.Equal("world", GameLogic.instance.CurrentLevel);
        Assert.DoesNotContain("interstitial", play.Log);

        // After Solve all levels, leaving a level logs an interstitial ad, which did not happen
        // with fewer levels done.
        play.Run("menu Game Solve all levels").OpenLevel(0).Run("wait 3", "click UI/Back");
        Assert.Contains("Ad: interstitial shown", play.Log);
    }

    [Fact]
    public void VipButton_OpensThePopupWithAnalytics()
    {
        using var play = Play.Game().Run("click UI/VIP");
        Assert.True(play.Active("UI/VIPPopup"));
        Assert.Contains("Analytics: popup opened by 'VIP Button', pushed False", play.Log);

        play.Run("click UI/VIPPopup/Close");
        Assert.False(play.Active("UI/VIPPopup"));
        Assert.Contains("Analytics: popup closed", play.Log);
    }

    [Fact]
    public void Rewards_DailyOnceADayAndLevelUpFromTheGift()
    {
        // The gift shows Level up! and brings 120 to 170. A restart on the same day shows no daily
        // popup. An earlier DailyRewardDate brings it back, adding 20 to reach 190.
        using var play = Play.Game().Run("click UI/Gift", "wait 2.5");
        Assert.Equal("Level up!", play.Text("UI/RewardPopup/Title"));
        Assert.Equal(170, GameManager.instance.GetWalletCoins());

        play.Run("click UI/RewardPopup/Claim").Restart();
        Assert.False(play.Active("UI/RewardPopup"));

        PlayerPrefs.SetString("DailyRewardDate", "2000-01-01");
        play.Restart();
        Assert.True(play.Active("UI/RewardPopup"));
        Assert.Equal(190, GameManager.instance.GetWalletCoins());
    }

    [Fact]
    public void Share_PaysOncePerLevel()
    {
        // Sharing logs the subject and title, writes Icons/share.png and adds 100 to reach 220.
        // The button stays hidden for this level, even after it is reopened.
        using var play = Play.Game().OpenLevel(0).Finish().Run("click UI/Decorations/Share", "wait 1");

        Assert.Contains("Share: subject 'Game', title 'My diorama'", play.Log);
        Assert.True(File.Exists(Path.Combine(play.Data, "Icons", "share.png")));
        Assert.Equal(220, GameManager.instance.GetWalletCoins());
        Assert.False(play.Active("UI/Decorations/Share"));

        play.Run("click UI/Back", "wait 1").OpenLevel(0).Run("wait 1");
        Assert.False(play.Active("UI/Decorations/Share"));
    }

    [Fact]
    public void LobbyButtons_KeepTheSoundSettingRateAndOpenTheLink()
    {
        // Muting sets the listener volume to 0, and after a restart the sound button still shows
        // the off sprite.
        using var play = Play.Game().Run("click UI/Menu/Lobby/Sound");
        Assert.Equal(0, AudioListener.volume);

        play.Restart().Run("click UI/Menu/Lobby/RateUs", "click UI/Menu/Lobby/Link");
        Assert.Equal("sound_off", play.Get<Image>("UI/Menu/Lobby/Sound").sprite.name);
        Assert.Contains("RateGame: rating prompt, forced True", play.Log);
        Assert.Contains("OpenURL: https://example.com/tile-dioramas", play.Log);
    }

    [Fact]
    public void Board_PansByDragAndZoomsByPinch()
    {
        // Dragging the background moves Board/Pan by the drag, here (30, 40).
        using var play = Play.Game().Run("drag Board/Background 30 40");
        Assert.Equal(new Vector3(30, 40), play.Find("Board/Pan").transform.localPosition);

        // Two touches moving apart zoom in, and the canvas scale factor reaches 1.59 to two
        // decimals.
        play.Run("touch 100 100 -10 -10 300 300 10 10");
        Assert.Equal(1.59f, play.Get<Canvas>("Board").scaleFactor, 2);
    }

    [Fact]
    public void DebugPanel_TurnsAdsOffAndDeletesProgress()
    {
        // Row 0 of level1 is coloured first, so there is progress for DeleteProgress to clear.
        using var play = Play.Game().OpenLevel(0).Colour(t => t.Coord.y == 0)
            .Run("click UI/Back", "wait 1", "click UI/Debug/Toggle", "click UI/Debug/Panel/Ads");
        Assert.Equal("Ads Off", play.Text("UI/Debug/Panel/Ads/Text"));
        Assert.False(IronSourceManager.instance.Deliver);

        play.Run("click UI/Debug/Panel/DeleteProgress");
        Assert.Empty(PlayerProgression.GetPlayerProgress(false).LevelsProgression);
    }

    [Fact]
    public void Photoshoot_SavesTheLevelIconInsideIconsCroppedToItsColumns()
    {
        // Key S saves the open level's icon as Icons/level1.png.
        using var play = Play.Game().OpenLevel(0).Run("wait 1", "key S");
        var png = File.ReadAllBytes(Path.Combine(play.Data, "Icons", "level1.png"));

        // Renders camera #1 into a texture and collects every column with any visible pixel; their
        // span is the expected icon width.
        var camera = play.Get<Camera>("#1");
        var texture = new Texture2D(camera.pixelWidth, camera.pixelHeight);
        RenderTexture.active = camera.targetTexture = new RenderTexture(texture.width, texture.height, 32);
        camera.Render();
        texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        var columns = Enumerable.Range(0, texture.width).Where(x => Enumerable.Range(0, texture.height).Any(y => texture.GetPixel(x, y).a > 0)).ToList();
        // A PNG keeps its width big-endian in bytes 16 to 19 after the signature and the IHDR
        // header; bytes 18 and 19 hold it for widths below 65536.
        Assert.Equal(columns.Max() - columns.Min() + 1, (png[18] << 8) | png[19]);
    }

    [Fact]
    public void NoPlaysPopup_CountsDownToMidnight()
    {
        using var play = Play.Game().Run("call Game GameUIManager.SetState NoPlaysPopup True");

        // Two looks half a second apart: the count is the remaining time counted up to whole seconds.
        foreach (var pause in new[] { 0, 500 })
        {
            System.Threading.Thread.Sleep(pause);
            var text = play.Run("wait 0").Text("UI/NoPlaysPopup/Countdown");
            Assert.Matches(@"^MORE IN \d\d:\d\d:\d\d$", text);
            // The text after MORE IN, eight characters, parses as a TimeSpan and is set against
            // the time left until midnight.
            Assert.InRange((TimeSpan.Parse(text.Substring(8)) - (DateTime.Today.AddDays(1) - DateTime.Now)).TotalSeconds, 0, 1.5);
        }
    }

    [Fact]
    public void EditorTools_SolveAllLevelsAndCreateThumbnailsData()
    {
        // Solving all levels and restarting leaves even the locked level #2 coloured on the map.
        using var play = Play.Game().Run("menu Game Solve all levels").Restart();
        Assert.Null(play.Get<Image>(Map + "#2/Image").material);

        play.Run("menu Game Create thumbnails data");
        var data = TileManager.instance.Metadata.LevelThumbnailsData;
        Assert.Equal(new[] { "level1", "level2", "level3" }, data.Select(d => d.LevelName));
        // The thumbnail data lists the three levels in order; level1's paid decoration is at (0,
        // 3, 1), and its premium decoration uses the statue sprite.
        Assert.Equal(new UnityEngine.Vector3Int(0, 3, 1), data[0].PaidDecoration.Position);
        Assert.Equal("statue", data[0].PremiumDecoration.Thumbnail.name);
    }

    [Fact]
    public void VipBuyButton_FailsUnpaidAndMakesThePlayerPremiumWhenPaid()
    {
        // An unpaid purchase shows PurchaseFailed, leaves the player non-VIP, and is gone after
        // four seconds.
        using var play = Play.Game().Run("click UI/VIP", "click UI/VIPPopup/Buy");
        Assert.True(play.Shown("UI/PurchaseFailed"));
        Assert.False(GameManager.instance.IsPremium);

        play.Run("wait 4");
        Assert.False(play.Active("UI/PurchaseFailed"));

        // Billing.Paid is static, so the finally resets it, even when the click throws, before
        // another test runs.
        Billing.Paid = true;
        try
        {
            play.Run("click UI/VIPPopup/Buy");
        }
        finally
        {
            Billing.Paid = false;
        }

        Assert.True(play.Shown("UI/PurchaseCompleted"));
        Assert.True(GameManager.instance.IsPremium);
    }
}
