/*
 * Lobby controls. A sound toggle is saved in PlayerPrefs under SoundSettings. A rate button
 * prefers the in-game rating flow and falls back to a configured page URL. A collection button
 * raises the static GalleryClicked event, which GameUIManager uses to open the levels grid.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LobbyButtons : MonoBehaviour
{
    [SerializeField]
    private Sprite[] _soundBtnStates;
    [SerializeField]
    private Image _buttonImage;
    [SerializeField]
    private string _facebookPageURL;
    [SerializeField]
    private Button _rateUsButton;
    [SerializeField]
    private Button _collectionButton;

    public static event Action GalleryClicked;

    /// <summary>
    /// Always 0 or 1. It serves both as the listener volume and as the index into _soundBtnStates,
    /// which therefore needs two sprites: off at 0, on at 1.
    /// </summary>
    private int _sound = 1;

    void Start()
    {
        // Restores the saved setting; on a first launch the default of 1 means sound on.
        _sound = PlayerPrefs.GetInt("SoundSettings", 1);

        ApplySoundChange();

        _rateUsButton.onClick.AddListener(OnRateUs);
        _collectionButton.onClick.AddListener(OnCollection);
    }

    private void OnCollection()
    {
        GalleryClicked.SafeInvoke();
        // The button stays disabled for 2 s of real time, ignoring repeated taps meanwhile.
        _collectionButton.interactable = false;
        StartCoroutine(ReEnableCollection());
    }

    private IEnumerator ReEnableCollection()
    {
        yield return new WaitForSecondsRealtime(2);
        _collectionButton.interactable = true;
    }

    private void OnRateUs()
    {
        if (RateGame.instance != null)
        {
            RateGame.instance.TriggerRating(true);
            return;
        }
        Application.OpenURL(_facebookPageURL);
    }

    public void ToggleSound()
    {
        if (_sound == 0)
        {
            _sound = 1;
        }
        else
        {
            _sound = 0;
        }
        ApplySoundChange();
    }

    private void ApplySoundChange()
    {
        AudioListener.volume = _sound;
        PlayerPrefs.SetInt("SoundSettings", _sound);
        _buttonImage.sprite = _soundBtnStates[_sound];
    }

}
