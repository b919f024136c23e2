using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Scripts;
using UnityEngine;

/// <summary>
/// The meta game: level progress, the wallet, rewards and the daily plays limit.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
    private const string CoinsKey = "Coins";
    private const string DailyRewardDateKey = "DailyRewardDate";
    private const string PlaysDateKey = "PlaysDate";
    private const string PlayedLevelsKey = "PlayedLevels";

    [SerializeField] private int _startingCoins = 100;

    [Header("Rewards")]
    [SerializeField] private int _levelUpPrize = 50;
    [SerializeField] private int _dailyPrize = 20;
    [SerializeField] private int _doubleDailyPrize = 40;

    [Header("Plays")]
    public bool LimitPlays;
    [SerializeField] private int _playsPerDay = 2;

    public static event Action<int> CoinBalanceChanged;

    /// <summary>
    /// Set when the VIP popup's purchase is paid; false otherwise.
    /// </summary>
    public bool IsPremium { get; set; }

    private static string Today => DateTime.Today.ToString("yyyy-MM-dd");

    private void Start()
    {
        TileButton.DecorationPurchased += OnDecorationPurchased;
        GameLogic.instance.LoadWorld();
        GiveDailyReward();
    }

    private void GiveDailyReward()
    {
        if (PlayerPrefs.GetString(DailyRewardDateKey) == Today)
        {
            return;
        }

        PlayerPrefs.SetString(DailyRewardDateKey, Today);
        GiveReward(IsPremium ? RewardType.DoubleDaily : RewardType.Daily);
    }

    public LevelState GetLevelState(string levelName)
    {
        PlayerProgression.GetPlayerProgress(true).LevelsProgression.TryGetValue(levelName, out var state);
        return state;
    }

    public void SaveLevelProgression(string levelName, LevelState state)
    {
        PlayerProgression.GetPlayerProgress(true).LevelsProgression[levelName] = state;
        PlayerProgression.SaveCachedPlayerProgress();
    }

    /// <summary>
    /// Adds the tile's coord to the level's saved tiles, making a state for the level if needed.
    /// </summary>
    public void SaveTileState(string levelName, Tile tile)
    {
        var state = GetLevelState(levelName) ?? new LevelState();
        state.levelSavedData.Add(new UnityEngine.Vector3Int(tile.Coord.x, tile.Coord.y, tile.Coord.z));
        SaveLevelProgression(levelName, state);
    }

    public int GetCompletedLevelsCount()
    {
        return PlayerProgression.GetPlayerProgress(true).LevelsProgression.Values.Count(state => state.IsCompleted);
    }

    public int GetWalletCoins()
    {
        return PlayerPrefs.GetInt(CoinsKey, _startingCoins);
    }

    public void AddCurrency(int amount)
    {
        var balance = GetWalletCoins() + amount;
        PlayerPrefs.SetInt(CoinsKey, balance);
        PlayerPrefs.Save();
        CoinBalanceChanged?.Invoke(balance);
    }

    private void OnDecorationPurchased(int price)
    {
        AddCurrency(-price);
    }

    public int GetPrizeByRewardType(RewardType type)
    {
        switch (type)
        {
            case RewardType.LevelUp:
                return _levelUpPrize;
            case RewardType.DoubleDaily:
                return _doubleDailyPrize;
            default:
                return _dailyPrize;
        }
    }

    /// <summary>
    /// Opens the reward popup, which pays the prize.
    /// </summary>
    public void GiveReward(RewardType type)
    {
        GameUIManager.instance.ShowRewardPopup(type);
    }

    /// <summary>
    /// A play is a level begun: counted once when a tile of it is clicked while it has no saved
    /// state. TileManager drops its listeners on each load, so this is called after every load.
    /// </summary>
    public void ListenToTheTiles()
    {
        TileManager.instance.TileClicked += CountPlay;
        TileManager.instance.TilePointerDown += CountPlay;
    }

    private void CountPlay(Tile tile)
    {
        var levelName = GameLogic.instance.CurrentLevel;
        if (tile.IsLevelTile || levelName == null || GetLevelState(levelName) != null)
        {
            return;
        }

        var playedLevels = GetPlayedLevelsToday();
        if (playedLevels.Contains(levelName))
        {
            return;
        }

        playedLevels.Add(levelName);
        PlayerPrefs.SetString(PlaysDateKey, Today);
        PlayerPrefs.SetString(PlayedLevelsKey, string.Join("\n", playedLevels));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The levels begun today; a new day starts from none.
    /// </summary>
    private List<string> GetPlayedLevelsToday()
    {
        if (PlayerPrefs.GetString(PlaysDateKey) != Today)
        {
            return new List<string>();
        }

        return PlayerPrefs.GetString(PlayedLevelsKey).Split('\n').Where(name => name.Length > 0).ToList();
    }

    public bool DidReachPlaysLimit()
    {
        return GetPlayedLevelsToday().Count >= _playsPerDay;
    }

    protected override void InternalInit()
    {
        PlayerProgression.GetPlayerProgress(false);
    }

    protected override void InternalOnDestroy()
    {
        TileButton.DecorationPurchased -= OnDecorationPurchased;
    }
}
