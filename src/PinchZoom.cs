using UnityEngine;
using Assets.Scripts;
using UnityEngine.EventSystems;


/// <summary>
/// Two-finger zoom by changing the canvas scale factor, clamped to between 0.5 and 2, while also
/// panning.
/// </summary>
public class PinchZoom : MonoBehaviour
{
    public static bool IsPinching = false;

    public Canvas canvas;

    public float zoomSpeed = 0.21f;

    public float _baseScale;

    [SerializeField]
    private Panner _panner;

    private bool _canZoom = true;

    private void Start()
    {
        TileManager.instance.LevelLoaded += Reset;
        GameLogic.instance.LevelCompleted += OnLevelCompleted;
        // The scale at start becomes the rest scale that Reset and level completion return to.
        _baseScale = canvas.scaleFactor;
        GameUIManager.instance.GameSceneChanged += OnSceneChanged;
    }

    private void OnSceneChanged(ScreenStates state)
    {
        if (state == ScreenStates.Game)
        {
            // Entering the game starts at double scale, then eases back down to the rest scale.
            canvas.scaleFactor = _baseScale * 2;
            OnLevelCompleted();
        }
    }

    private void OnLevelCompleted()
    {
        _canZoom = false;
        // Runs on the canvas object; the null check guards updates that arrive after the canvas is
        // destroyed.
        LeanTween.value(canvas.gameObject, canvas.scaleFactor, _baseScale, 0.6f).setEaseInOutQuad().setOnUpdate((float val) =>
        {
            if (canvas == null)
            {
                return;
            }
            canvas.scaleFactor = val;
        }).setOnComplete(() =>
        {
            _canZoom = true;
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

        if (GameUIManager.instance != null)
        {
            GameUIManager.instance.GameSceneChanged -= OnSceneChanged;
        }
    }

    private void Reset()
    {
        canvas.scaleFactor = _baseScale; 
        _canZoom = true;
        IsPinching = false;
    }

    private void Update()
    {
        if (!_canZoom)
        {
            return;
        }
        
        // If there are two touches on the device...
        if (Input.touchCount == 2)
        {
            IsPinching = true;

            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // ... change the canvas scale based on the change in distance between the touches.
            canvas.scaleFactor -= deltaMagnitudeDiff * zoomSpeed * 0.1f;

            // Keep the canvas scale within its allowed range.
            canvas.scaleFactor = Mathf.Clamp(canvas.scaleFactor, 0.5f, 2);
            
            Vector2 deltaPanPos = (touchOne.deltaPosition + touchZero.deltaPosition) * 0.5f; //pan to delta
            _panner.Pan(deltaPanPos);
        }
        else if(IsPinching && Input.touchCount == 0)
        {
            IsPinching = false;
        }
    }
}
