/*
 * Provides a developer panel. A toggle button shows or hides it, an ads button flips whether the
 * ad manager delivers ads and labels the current state, and a public method wipes saved progress.
 * The whole object removes itself when a game configuration exists and debug mode is off.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.UI;

public class DebugPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _panel;

    [SerializeField]
    private Button _toggleButton;

    [SerializeField]
    private Button _adsButton;

    [SerializeField]
    private TextAdapter _adsBtnText;

    private bool isOpened = false;

    void Start()
    {
        _toggleButton.onClick.AddListener(OnTogglePanel);

        // When no configuration instance exists, the panel is kept, so the tools stay available in
        // scenes without one.
        if (GameConfiguration.instance != null && !GameConfiguration.DebugMode)
        {
            Destroy(gameObject);
        }

        // Without an ad manager, the ads button is removed instead of being wired to a null
        // instance.
        if (IronSourceManager.instance == null)
        {
            Destroy(_adsButton.gameObject);
        }
        else
        {
            _adsButton.onClick.AddListener(OnToggleAds);
            _adsBtnText.text = IronSourceManager.instance.Deliver ? "Ads On" : "Ads Off";
        }
    }

    public void DeletePlayerProgression()
    {
        // PlayerPrefs is cleared first. The cached progress, fetched with true, then gets an empty
        // levels dictionary and is saved, so the stored copy matches the wipe.
        PlayerPrefs.DeleteAll();
        PlayerProgression.GetPlayerProgress(true).LevelsProgression = new System.Collections.Generic.Dictionary<string, Assets.Core.HyperEngine.Scripts.Meta.LevelState>();
        PlayerProgression.SaveCachedPlayerProgress();
    }

    private void OnToggleAds()
    {
        bool deliver = !IronSourceManager.instance.Deliver;
        IronSourceManager.instance.Deliver = deliver;
        _adsBtnText.text = deliver ? "Ads On" : "Ads Off";
    }

    private void OnTogglePanel()
    {
        isOpened = !isOpened;
        _panel.SetActive(isOpened);
    }

    void Update()
    {
        
    }
}
