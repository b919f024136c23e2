/*
 * Helpers for a null-or-empty test and clock-style seconds.
 */
using System;

public static class StringUtil
{
    public static bool IsNullOrEmpty(string value) => string.IsNullOrEmpty(value);
}

/// <summary>
/// Days are dropped: 90000 seconds gives 01:00:00.
/// </summary>
public static class TimeSpanUtil
{
    /// <summary>
    /// Formats seconds as "hh:mm:ss".
    /// </summary>
    public static string AsTimeSpanFromSeconds(int seconds) => TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss");
}
