/*
 * Tests drive the Game scene through a Play helper that runs text commands such as click, wait,
 * call, scene and key, then check object positions, texts, active flags, the shared log and the
 * active scene. Each test owns one Play in a using block, so it is disposed when the test ends.
 * Items() counts the flying item clones among the scene roots.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts;
using QuadeVo.AtoB;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The coin and gem flights, the continue and game-over screens and the small UI pieces, in the
/// Game scene as the program builds it.
/// </summary>
public class UiPiecesTests
{
    /// <summary>
    /// Flying items are root objects named "Item(Clone)", returned in Host.SceneRoots order.
    /// </summary>
    private static GameObject[] Items() => Host.SceneRoots.Where(r => r.name == "Item(Clone)").ToArray();

    [Fact]
    public void Flights_CarryEachItemToItsTargetAndReportOnce()
    {
        using var play = new Play();
        int coins = 0, finished = 0;
        Action<int> onCoin = n => coins += n;
        play.Get<AtoBSender>("UI/RewardPopup/Claim").FinishedAllItems += () => finished++;
        // CoinsAdded is static, so the handler is removed in finally; otherwise it would outlive
        // this test and keep adding to a dead counter.
        AtoBSender.CoinsAdded += onCoin;
        try
        {
            var target = play.Find("UI/Wallet/Coin").transform.position;
            play.Run("click UI/RewardPopup/Claim", "wait 0.3");
            // Sampling the first item twice, 0.3 s apart, shows it closing in on the wallet coin.
            var first = Items()[0].transform.position;
            play.Run("wait 0.3");
            Assert.Equal(5, Items().Length);
            Assert.True((Items()[0].transform.position - target).magnitude < (first - target).magnitude);

            // By 1.8 s after the click every item is gone, the five coins are added and the finish
            // event has fired once.
            play.Run("wait 1.2");
            Assert.Empty(Items());
            Assert.Equal(5, coins);
            Assert.Equal(1, finished);
        }
        finally
        {
            AtoBSender.CoinsAdded -= onCoin;
        }

        play.Run("click UI/Debug/Toggle", "click UI/Debug/Panel/Fx", "wait 0.2");
        // The Fx debug button sends gems, whose clone sits three levels below the item root.
        Assert.Equal("Gem(Clone)", Items()[0].transform.GetChild(0).GetChild(0).GetChild(0).name);
        play.Run("wait 2");
        // The regex counts over the whole log, including the coin flight, so Bump is triggered
        // once across both flights.
        Assert.Single(Regex.Matches(play.Log, "Animator Wallet: trigger Bump"));

        var controller = play.Get<AtoBFxController>("AtoB");
        var receiver = AtoBReceiver.instance;
        // Starting a flight directly with two Stars items and default MotionData, the completion
        // callback must fire within 0.1 s.
        controller.StartAtoB(2, "Stars", AtoBUtiles.CalculateSegment(receiver.CoinsInput, receiver.StarsInput, controller.MainCamera),
            new MotionData(), onCompleteAllItems: () => finished++);
        play.Run("wait 0.1");
        Assert.Equal(2, finished);
    }

    [Fact]
    public void ContinueScreen_CountsDownAndContinuesOnlyAfterADeliveredAd()
    {
        const string show = "call UI/ContinueScreen ContinueScreen.Show 1234 5678";
        using var play = Play.Game().Run("scene Game", show, "wait 2");
        // The second Show argument is the high score, shown with a thousands separator.
        Assert.Equal("5,678", play.Text("UI/ContinueScreen/HighScore"));
        Assert.InRange(play.Get<Image>("UI/ContinueScreen/FillFront").fillAmount, 0.45f, 0.55f);
        Assert.False(play.Active("UI/Menu/Lobby"));

        play.Run("click UI/ContinueScreen/RV");
        Assert.False(play.Active("UI/ContinueScreen"));
        // With ads not delivered, RV, Skip and the timeout after 5 s each log "Continue: False".
        IronSourceManager.instance.Deliver = false;
        play.Run(show, "click UI/ContinueScreen/RV", show, "click UI/ContinueScreen/Skip", show, "wait 5");
        Assert.False(play.Active("UI/ContinueScreen"));
        Assert.Equal(new[] { "Continue: True", "Continue: False", "Continue: False", "Continue: False" },
            play.Log.Split('\n').Where(line => line.StartsWith("Continue:")));
    }

    [Fact]
    public void GameOverScreen_PlaysAgainOpensTheCollectionAndGoesBackToTheLobby()
    {
        using var play = Play.Game().Run("call UI/GameOverScreen GameOverScreen.Show 10 12345");
        Assert.Equal("12,345", play.Text("UI/GameOverScreen/HighScore"));

        play.Run("click UI/GameOverScreen/Box", "wait 0.5");
        Assert.True(play.Active("UI/Levels/Panel/Grid/#0"));
        Assert.False(play.Active("UI/Menu/Lobby"));

        var manager = GameManager.instance;
        play.Run("click UI/GameOverScreen/PlayAgain");
        // The old manager compares equal to null once destroyed, and a new one exists.
        Assert.True(manager == null && GameManager.instance != null);
        Assert.False(play.Active("UI/GameOverScreen"));

        manager = GameManager.instance;
        play.Run("call UI/GameOverScreen GameOverScreen.Show 1 1", "click UI/GameOverScreen/Lobby");
        Assert.True(manager == null && GameManager.instance != null);
        // Lobby loads the scene at build index 0.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void SmallPieces_HitScalerScrollBarSinRotPlatformStateAndAppearance()
    {
        using var play = Play.Game().Run("click UI/Debug/Toggle");
        // The click scales the toggle up, and it returns to Vector3.one within 0.2 s.
        Assert.True(play.Find("UI/Debug/Toggle").transform.localScale.x > 1);
        play.Run("wait 0.2");
        Assert.Equal(Vector3.one, play.Find("UI/Debug/Toggle").transform.localScale);

        play.Run("key Alpha2");
        Assert.Equal(120, ((RectTransform)play.Find("UI/ScrollBar").transform).sizeDelta.x, 3);

        float Angle() => Mathf.Sin(Time.time * 10) * 30;
        var spinner = play.Find("UI/Spinner").transform;
        // Adding 360 and taking the remainder maps a negative angle into the Euler range, so -30
        // is compared as 330.
        Assert.Equal((Angle() + 360) % 360, spinner.localEulerAngles.x, 2);

        Assert.Single(Regex.Matches(play.Log, "Animator Platform: trigger Android"));
        Host.Platform = RuntimePlatform.IPhonePlayer;
        play.Run("scene Game", "wait 0.5");
        // On iPhone the reloaded scene adds no Android trigger, so the count stays at one.
        Assert.Single(Regex.Matches(play.Log, "Animator Platform: trigger Android"));

        Assert.Equal(new Vector2(0.5f, 0.5f), ((RectTransform)play.Find("UI/Wallet").transform).pivot);
        play.Run("click UI/VIP", "wait 0.5");
        Assert.Equal(new Vector2(0.5f, -0.5f), ((RectTransform)play.Find("UI/Wallet").transform).pivot);

        var panel = new GameObject("Panel");
        panel.SetActive(false);
        panel.AddComponent<UIAppearance>().Show(false, false);
        // The cast needs a RectTransform on the new object, and Show(false, false) leaves its
        // pivot at zero.
        Assert.Equal(Vector2.zero, ((RectTransform)panel.transform).pivot);
    }
}
