using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// UI shared by the game's screens: the lobby buttons, scene loading and the level collection.
/// </summary>
public class SharedUi : MonoSingleton<SharedUi>
{
    [SerializeField] private GameObject _lobbyButtons;
    [SerializeField] private LevelsScroll _collection;

    public void ShowLobbyButtons(bool show)
    {
        _lobbyButtons.SetActive(show);
    }

    public void HideLobbyButtons()
    {
        ShowLobbyButtons(false);
    }

    public void ReloadGameScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Build index 0 is the Game scene, the lobby.
    /// </summary>
    public void LoadSubScene(int index)
    {
        SceneManager.LoadScene(index);
    }

    /// <summary>
    /// Opens or closes the level gallery, with the lobby buttons hidden while it is open.
    /// </summary>
    public void LoadCollectionScene(bool show)
    {
        _collection.ShowPanel(show);
        ShowLobbyButtons(!show);
    }

    protected override void InternalInit() { }

    protected override void InternalOnDestroy() { }
}
