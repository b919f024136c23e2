using UnityEngine;

/// <summary>
/// Build-wide settings set in the scene.
/// </summary>
public class GameConfiguration : MonoSingleton<GameConfiguration>
{
    [SerializeField] private bool _debugMode;

    public static bool DebugMode => instance != null && instance._debugMode;

    protected override void InternalInit() { }

    protected override void InternalOnDestroy() { }
}
