/*
 * Pans a target RectTransform by pointer drag, keeping it within 1400 units of its origin. Drags
 * are ignored while PinchZoom reports a pinch, or while the level-completed tween recenters the
 * target. A level load snaps the target back to the origin. IsPanning is a static flag that tells
 * other code whether a drag is in progress.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;

public class Panner : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public static Panner instance = null;

    [SerializeField]
    private Canvas _canvas;
    [SerializeField]
    private RectTransform _target;

    private float _maxDistance = 1400;

    private bool _canPan = true;

    public static bool IsPanning;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        TileManager.instance.LevelLoaded += Reset;
        GameLogic.instance.LevelCompleted += OnLevelCompleted;
    }

    private void OnLevelCompleted()
    {
        _canPan = false;
        // Cancelling first stops tweens already running on the target, so the recenter tween alone
        // drives it.
        LeanTween.cancel(_target.gameObject);
        LeanTween.moveLocal(_target.gameObject,  Vector3.zero, 0.7f).setEaseInOutQuad().setOnComplete(() =>
        {
            _canPan = true;
        });
    }

    private void OnDestroy()
    {
        if (TileManager.instance != null)
        {
            TileManager.instance.LevelLoaded -= Reset;
        }

        if (GameLogic.instance != null)
        {
            GameLogic.instance.LevelCompleted -= OnLevelCompleted;
        }
    }

    private void Reset()
    {
        _target.localPosition = Vector3.zero;

        _canPan = true;
        IsPanning = false;
    }

    /// <summary>
    /// process drag event
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        if (!_canPan)
        {
            return;
        }
        
        if (!PinchZoom.IsPinching)
        {
            Pan(eventData.delta);
        }
    }

    /// <summary>
    /// Also called directly by PinchZoom, which bypasses the _canPan check in OnDrag.
    /// </summary>
    public void Pan(Vector2 deltaPosition)
    {
        Vector3 deltaPanPos = new Vector3(deltaPosition.x, deltaPosition.y, 0.0f);
        float magnitute = (_target.localPosition + deltaPanPos).magnitude;
        // A step that would end beyond _maxDistance is dropped whole rather than shortened.
        if (magnitute > _maxDistance)
        {
            return;
        }
        
        if (magnitute > _maxDistance * 0.8f)
        {
            // Within the outer 20% the step is scaled down: at 1200 units the factor is 1 -
            // 1200*0.8/1400 ≈ 0.31, so a 10-unit drag moves about 3.1 units.
            deltaPanPos *= 1 - ((magnitute * 0.8f )/ _maxDistance);
        }
        
        _target.localPosition += deltaPanPos;
    }
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        IsPanning = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        IsPanning = false;
    }
}
