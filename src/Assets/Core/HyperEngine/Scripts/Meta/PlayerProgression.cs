using System.Collections.Generic;
using Assets.Core.HyperEngine.Scripts.Meta;
using Newtonsoft.Json;
using UnityEngine;

public class PlayerProgress
{
    public Dictionary<string, LevelState> LevelsProgression = new Dictionary<string, LevelState>();
}

/// <summary>
/// The player's progress by level name, kept as JSON in PlayerPrefs.
/// </summary>
public static class PlayerProgression
{
    private const string PlayerProgressKey = "PlayerProgress";
    private static PlayerProgress _cachedProgress;

    /// <summary>
    /// Loads the progress from PlayerPrefs when none is cached or useCache is false.
    /// </summary>
    public static PlayerProgress GetPlayerProgress(bool useCache)
    {
        if (_cachedProgress == null || !useCache)
        {
            var json = PlayerPrefs.GetString(PlayerProgressKey, null);
            _cachedProgress = StringUtil.IsNullOrEmpty(json) ? new PlayerProgress() : JsonConvert.DeserializeObject<PlayerProgress>(json);
        }

        return _cachedProgress;
    }

    public static void SaveCachedPlayerProgress()
    {
        PlayerPrefs.SetString(PlayerProgressKey, JsonConvert.SerializeObject(GetPlayerProgress(true)));
        PlayerPrefs.Save();
    }
}
