/*
 * Offers a second chance after a run ends. While enabled, it counts down Cooldown seconds, draws
 * the remaining time into two fill images and pulses the rewarded-video button. A fully watched
 * video raises the static Continue event with true. Skipping, an unfinished video or the timer
 * running out raise it with false, and listeners decide what happens next.
 */
using System;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class ContinueScreen : MonoBehaviour
{
    [SerializeField]
    private Button RVButton;
    [SerializeField]
    private Button SkipButton;
    [SerializeField]
    private TextAdapter _scoreText;
    [SerializeField]
    private TextAdapter _highScoreText;
    [SerializeField]
    private Image fillBack;
    [SerializeField]
    private Image fillFront;

    private float _startTime;

    /// <summary>
    /// Static, so subscribers attach once to the type rather than to an instance; true is sent only
    /// after a completed video.
    /// </summary>
    public static event Action<bool> Continue;

    public bool Squeeze = true;
    public float Cooldown = 4;

    void Start()
    {
        RVButton.onClick.AddListener(OnRvClicked);
        SkipButton.onClick.AddListener(OnSkip);
        SharedUi.instance.HideLobbyButtons();
    }

    private void OnSkip()
    {
        GameOver();
    }

    public void Show(int score, int highscore)
    {
        _scoreText.text = score.ToString("N0");
        _highScoreText.text = highscore.ToString("N0");
        gameObject.SetActive(true);
    }

    private void AnimateRVButton()
    {
        // The scale is reset first, so a re-enable starts the pulse from normal size instead of
        // wherever the cancelled tween stopped.
        RVButton.transform.localScale = Vector3.one;
        
        if (Squeeze)
        {
            // The ping-pong loop runs until OnDisable cancels it. The squeeze variant narrows to
            // 0.85 wide and stretches to 1.2 high, while the other grows evenly to 1.2.
            LeanTween.scale(RVButton.gameObject, new Vector3(0.85f, 1.2f, 1), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
        }
        
        else
        {
                        LeanTween.scale(RVButton.gameObject, new Vector3(1.2f, 1.2f, 1), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();

        }
        
    }

    private void OnEnable()
    {
        // The countdown is measured from enable time, so every showing of the screen restarts it.
        _startTime = Time.time;
        AnimateRVButton();
    }

    private void OnDisable()
    {
        LeanTween.cancel(RVButton.gameObject);
    }

    public void OnRvClicked()
    {
        IronSourceManager.instance.ShowRV(RVCompleted);
    }

    public void RVCompleted(bool completed)
    {
        if(completed)
            Continue.Invoke(true);
        else
        {
            GameOver();
        }
    }

    private void GameOver()
    {
        Continue.SafeInvoke(false);
    } 


    void Update()
    {
        // Time.time is scaled time, so a zero timeScale freezes the countdown. With Cooldown 4,
        // two seconds after enable progress is 0.5 and the front fill shows half; at four seconds
        // progress reaches 1 and false is sent.
        var progress = (Time.time - _startTime) / Cooldown;
        if (progress >= 1)
        {
            GameOver();
            return;
        }

        fillFront.fillAmount = 1 - progress;
        // The back fill sits 0.007 ahead of the front, leaving a thin sliver visible behind it. It
        // is optional and is skipped when unassigned.
        if (fillBack != null)
            fillBack.fillAmount = fillFront.fillAmount + 0.007f;
    }
}
