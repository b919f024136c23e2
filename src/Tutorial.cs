/// <summary>
/// No tutorial exists in this game, so the player is never in one.
/// </summary>
public static class Tutorial
{
    public static bool IsInTutorial => false;
}
