/*
 * Slides a UI element in and out by tweening its RectTransform pivot between an on-screen and an
 * off-screen value, and can fade its text, image and canvas group alpha at the same time. Awake
 * parks the element at the off-screen pivot. Show picks the target pivot and either snaps or
 * tweens to it; with fading enabled, it runs a second tween that drives TryFading.
 */
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class UIAppearance : MonoBehaviour
{
    [SerializeField]
    private Vector2 _pivotOnScreen = new Vector2(0.5f, 0.5f);
    [SerializeField]
    private Vector2 _pivotOffScreen;
    [SerializeField]
    private float _duration = 0.3f;

    private RectTransform _rect;

    [HideInInspector]
    public bool IsShown;
    
    private void Awake()
    {
        _rect = GetComponent<RectTransform>();
        _rect.pivot = _pivotOffScreen;
    }
    
    [SerializeField]
    private bool _useFade;
    private TextAdapter _textAdapter;
    private Image _image;
    private CanvasGroup _canvasGroup;

    private void Start()
    {
        if (!_useFade)
        {
            return;
        }

        // Fetched only when fading is on; any of them may be null, and TryFading skips null ones.
        _textAdapter = GetComponent<TextAdapter>();
        _image = GetComponent<Image>();
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Show(bool visibility, bool useTransition = true)
    {
        // Set at once, before any transition finishes.
        IsShown = visibility;
        Vector2 target = visibility ? _pivotOnScreen : _pivotOffScreen;
        // Show may run before Awake, so the RectTransform is fetched here when missing.
        if (_rect == null)
        {
            _rect = GetComponent<RectTransform>();
        }
        
        if (!useTransition)
        {
            // Without a transition no fade runs, so alphas stay as they are.
            _rect.pivot = target;
            return;
        }

        LeanTween.value(gameObject, _rect.pivot, target, _duration).setOnUpdate((Vector2 val) =>
        {
            _rect.pivot = val;
        }).setEaseInOutCubic();

        if (!_useFade)
        {
            return;
        }

        float targetAlpha = visibility ? 1 : 0;
        //Fade
        LeanTween.value(gameObject, 0, 1f, _duration).setOnUpdate((float val) =>
        {
            TryFading(targetAlpha, val);
        }).setEaseInOutCubic();
    }

    private void TryFading(float targetAlpha, float lerpVal)
    {
        if (_textAdapter != null)
        {
            var textColor = _textAdapter.color;
            textColor.a = targetAlpha;
            // Each update lerps from the current color, not a fixed start. Fading from alpha 0
            // toward 1, val 0.5 gives 0.5, then val 0.8 gives 0.9; val reaches 1 at the end, so
            // the color lands exactly on the target.
            _textAdapter.color = Color.Lerp(_textAdapter.color, textColor, lerpVal);
        }

        if (_image != null)
        {
            var imageColor = _image.color;
            imageColor.a = targetAlpha;

            _image.color = Color.Lerp(_image.color, imageColor, lerpVal);
        }

        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, targetAlpha, lerpVal);
        }
    }
}
