/*
 * Lays out a grid tile in isometric screen space and draws it either as a numbered placeholder or
 * as the sprite of its type. It also turns pointer input into events. SetType stores the internal
 * type and calls Show. In sprite mode Show may call Init again to fit the footprint given by tile
 * metadata. Init records Coord, sets size and position, and sets _isInitialized, which the
 * OnEnable coroutine waits on before its staggered scale-in. Sprites, tile sizes and spacing come
 * from the TileManager singleton. Clicks, right-clicks and left-button sweeps raise Clicked,
 * Erased and PointerDown, while dragging a level tile pans the view.
 */
using Assets.Scripts;
using Assets.Scripts.UI;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityProjectExtenions;
using Random = UnityEngine.Random;

public class Tile : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private Image _tileImage;
    [SerializeField] private TextAdapter _text;
    [SerializeField] private GameObject _levelFrame;
    [SerializeField] private Material _uncoloredMaterial;
    [SerializeField] private Image _subTilePrefab;
    [SerializeField] private AspectRatioFitter _aspectRatioFitter;
    [SerializeField] private Image _levelLock;

    /// <summary>
    /// Set only by Init. DelayedAppearance waits on it so the appearance delay is computed from a
    /// placed Coord.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Set by the first OnDrag of a level tile and cleared by OnEndDrag, so a click that arrives
    /// while it is set is ignored instead of raising Clicked.
    /// </summary>
    private bool _isInDrag;

    /// <summary>
    /// Tracks whether Show last ran in sprite mode rather than number mode, not whether the object
    /// is active. SetHighlight leaves such tiles alone.
    /// </summary>
    public bool IsShown { get; private set; }
    public bool IsLevelTile { get; private set; }

    public int DecorationLevel { get; private set; }

    /// <summary>
    /// Internal type index, where null means an empty cell. Show maps it to a global type and
    /// labels placeholders with Type + 1.
    /// </summary>
    public int? Type { get; private set; }
    public int? GlobalType { get; private set; }

    public event Action<Tile> Clicked;
    public event Action<Tile> Erased;
    public event Action<Tile> PointerDown;

    public bool IsHighlighted { get; private set; } = false;
    public bool IsCompletedLevel;
    
    private void Start()
    {
        // Pixels with alpha below 0.01 don't take pointer hits, so clicks on the transparent
        // corners of the sprite reach the tiles behind.
        _tileImage.alphaHitTestMinimumThreshold = 0.01f;
    }

    private void Awake()
    {
        // Every tile starts empty. With a null type Show draws the empty sprite and calls Init
        // with the still-default Coord, so the tile sits at the origin and counts as initialized
        // until a later Init.
        SetType(null);
    }

    [SerializeField] private AnimationCurve _movementCurve;
    /// <summary>
    /// Drop-in animation: the tile starts _animationDistance units above its slot and falls back
    /// over _animationDuration seconds along _movementCurve.
    /// </summary>
    private float _animationDuration = 0.45f;
    private float _animationDistance = 60f;

    /// <summary>
    /// asNumber true draws the placeholder, false draws the real sprite. When data is given, it
    /// supplies the type mapping, plays the drop-in and lowers the remaining requirement for this
    /// type.
    /// </summary>
    public void Show(bool asNumber, LevelData data = null)
    {
        int type = -1;
        IsShown = !asNumber;
        _text.gameObject.SetActive(asNumber);
        _levelFrame.SetActive(IsLevelTile);
        if (asNumber)
        {
            if (Type == null)
            {
                _text.gameObject.SetActive(false);
            }
            else
            {
                _text.text = (Type.Value + 1).ToString();
            }

            // Decoration board tiles stay hidden in number mode. SetHighlight or a later
            // sprite-mode Show reactivates them.
            if (DecorationLevel > 0 && !IsLevelTile)
            {
                gameObject.SetActive(false);
            }

            // _tileSize is the width from the last Init. Any width other than 1 uses the larger
            // empty sprite and moves the label to the image's position.
            if (_tileSize == 1)
            {
                _tileImage.sprite = TileManager.instance.EmptyTile;
            }
            else
            {
                _tileImage.sprite = TileManager.instance.Empty2x2Tile;
                var pos = _text.transform.localPosition;
                pos.y /= 2f;
                _text.transform.localPosition = _tileImage.transform.localPosition;
            }
        }
        else
        {
            // An empty cell is redrawn with the null sprite and laid out again as 1x1 at its
            // current Coord, which drops any larger footprint from an earlier type.
            if (Type == null)
            {
                SetupSprite(null, IsLevelTile);
                Init(Coord.x, Coord.y, Coord.z, DecorationLevel);
                return;
            }

            if (data != null)
            {
                // The hint tint is cleared to white before the drop-in because SetHighlight may
                // have tinted this tile.
                type = data.GetGlobalTypeByInternalType(Type.Value);
                SetupSprite(type, IsLevelTile);
                _tileImage.color = Color.white;
                Animate();
                TileManager.instance.ReduceRequirementOfType(Type.Value);
            }
            else
            {
                // GameLogic supplies the mapping when a game is running. Otherwise the internal
                // type is used directly as the global type.
                if (GameLogic.instance != null)
                {
                    type = GameLogic.instance.GetGlobalTypeByInternalType(Type.Value);
                }
                else
                {
                    type = Type.Value;
                }

                // Board tiles take the footprint from metadata. For example, a 2x2 type gets twice
                // TileSize on both axes and is lifted by one extra 2 × TileDelta.y step.
                if (!IsLevelTile)
                {
                    var tileSize = TileManager.instance.Metadata.Tiles[type].TileSize;
                    Init(Coord.x, Coord.y, Coord.z, DecorationLevel, tileSize.x, tileSize.y);
                }

                SetupSprite(type, IsLevelTile, true);
            }

            // A decoration hidden while in number mode becomes visible once it is drawn as a
            // sprite.
            if (DecorationLevel > 0 && !IsLevelTile)
            {
                gameObject.SetActive(true);
            }
        }
    }

    [SerializeField] private Color _hintColor = Color.yellow;

    /// <summary>
    /// Tints the tile with _hintColor when its internal type equals type and resets it to white
    /// otherwise. A null Type never matches.
    /// </summary>
    public void SetHighlight(int type)
    {
        if (IsShown)
        {
            return;
        }

        bool shouldHighlight = type == Type;
        IsHighlighted = shouldHighlight;
        
        Color color = shouldHighlight ? _hintColor : Color.white;
        _tileImage.color = color;

        // A decoration in number mode shows only while it is highlighted and hides again when the
        // hint moves to another type.
        if (DecorationLevel > 0)
        {
            gameObject.SetActive(shouldHighlight || IsShown);
        }
    }

    /// <summary>
    /// Fetches the sprite by global type, level flag and _tileSize, then sets the aspect fitter
    /// from the sprite bounds. For example, bounds of 2 by 1 give an aspectRatio of 2.
    /// </summary>
    private void SetupSprite(int? globalType, bool isLevelTile, bool isInEditor = false)
    {
        _tileImage.sprite = TileManager.instance.GetTileSpriteByType(globalType, isLevelTile, _tileSize);
        _aspectRatioFitter.aspectRatio =
            (float)_tileImage.sprite.bounds.size.x / (float)_tileImage.sprite.bounds.size.y;
        // Level tiles keep their image position and name. Only board tiles get the per-type height
        // offset.
        if (isLevelTile) return;
        _tileImage.transform.localPosition =
            Vector3.up * TileManager.instance.GetHeightOffsetByType(globalType);
        // While an EditorTileSelector exists, filled tiles take hits across their whole rect
        // (threshold 0), empty ones keep the 0.01 alpha test, and renaming is skipped.
        if (EditorTileSelector.instance != null)
        {
            _tileImage.alphaHitTestMinimumThreshold = globalType != null ? 0 : 0.01f;
            return;
        }

        if (globalType != null)
        {
            // For example, a sprite named Rock at sibling index 4 names the object "Rock 4".
            gameObject.name = _tileImage.sprite.name + " " + transform.GetSiblingIndex();
        }
    }

    private int _tileSize = 1;

    /// <summary>
    /// Jumps the tile up instantly and tweens it back down to its slot, then asks TileManager to
    /// play the tile sound.
    /// </summary>
    private void Animate()
    {
        Vector3 target = transform.localPosition;
        Vector3 initial = transform.localPosition + (Vector3.up * _animationDistance);
        transform.localPosition = initial;
        LeanTween.moveLocalY(gameObject, target.y, _animationDuration).setEase(_movementCurve);
        TileManager.instance.PlayTileSound(this);
    }

    public void SetType(int? type, bool isPlayMode = false, bool isLevelTile = false)
    {
        // -1 counts as empty and is rerouted through the null path.
        if (type == -1 && type != null)
        {
            SetType(null);
            return;
        }

        Type = type;
        IsLevelTile = isLevelTile;
        _tileImage.color = new Color(1f, 1f, 1f, type == null ? 0.5f : 1f);
        // Only board tiles in play mode show numbers; level tiles and editor tiles always show
        // sprites.
        bool setTypeNumbers = !isLevelTile && isPlayMode;

        Show(setTypeNumbers);
    }

    /// <summary>
    /// Records the footprint and Coord, then converts grid coordinates to an isometric offset in
    /// units of TileDelta.
    /// </summary>
    public void Init(int x, int y, int z, int decorationLevel = 0, int sizeX = 1, int sizeZ = 1)
    {
        DecorationLevel = decorationLevel;
        _tileSize = sizeX;
        var rect = GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(TileManager.instance.TileSize.x * sizeX,
            TileManager.instance.TileSize.y * sizeZ);
        Coord = new Assets.Scripts.Vector3Int(x, y, z);
        // Heights above 1 are clamped only for placement; Coord keeps the real y.
        if (y > 1)
        {
            y = 1;
        }

        // Worked example with TileDelta (50, 25), x=2, z=1, y=1 and sizeZ 1: x gives (+100, −50),
        // z gives (+50, +25), y gives (0, +50), so the position is (150, 25).
        Vector3 pos = Vector3.zero;
        pos += Vector3.right * x * TileManager.instance.TileDelta.x;
        pos += Vector3.down * x * TileManager.instance.TileDelta.y;
        pos += Vector3.up * z * TileManager.instance.TileDelta.y;
        pos += Vector3.right * z * TileManager.instance.TileDelta.x;
        pos += Vector3.up * y * TileManager.instance.TileDelta.y * 2f;
        pos += Vector3.up * (sizeZ - 1) * TileManager.instance.TileDelta.y * 2f;
        transform.localPosition = pos;
        _isInitialized = true;
    }

    /// <summary>
    /// While the lock is active, OnPointerClick opens the VIP popup instead of raising Clicked.
    /// </summary>
    public void SetLevelLocked()
    {
        _levelLock.gameObject.SetActive(true);
    }

    [ContextMenu("Print coords")]
    private void PrintCoords()
    {
        Debug.Log(Coord);
    }

    public Assets.Scripts.Vector3Int Coord { get; private set; }

    private void OnEnable()
    {
        // Each enable, including a decoration being reactivated, shrinks the tile to zero and
        // scales it back in.
        transform.localScale = Vector3.zero;
        StartCoroutine(DelayedAppearance());
    }

    private IEnumerator DelayedAppearance()
    {
        yield return new WaitUntil(() => _isInitialized);
        // The delay grows by 0.03 s per step of x + z, so Coord (3, 0, 2) waits 0.15 s, giving a
        // diagonal wave. Realtime waiting ignores timeScale.
        yield return new WaitForSecondsRealtime((Coord.x + Coord.z) * 0.03f);
        LeanTween.scale(gameObject, Vector3.one, .5f).setEaseOutExpo();
    }

    public void SetGrayscale()
    {
        _tileImage.material = _uncoloredMaterial;
    }

    /// <summary>
    /// Checks run in order: an active drag swallows the click, a locked level opens the popup, the
    /// right button erases, and any other click raises Clicked.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (_isInDrag)
        {
            return;
        }

        if (_levelLock.gameObject.activeSelf)
        {
            GameUIManager.instance.OpenVIPPopup("Pressed premium level");
            return;
        }

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            Erased.SafeInvoke(this);
            return;
        }

        Clicked.SafeInvoke(this);
    }

    private void OnDestroy()
    {
        Clicked = null;
        Erased = null;
        PointerDown = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Entering a board tile with the left mouse button held raises PointerDown, so one press
        // can sweep over several tiles.
        if (!Input.GetMouseButton(0))
        {
            return;
        }

        if (IsLevelTile)
        {
            return;
        }

        PointerDown.SafeInvoke(this);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only level tiles pan. The drag delta goes to the Panner, and the drag flag makes the
        // release click a no-op.
        if (!IsLevelTile)
        {
            return;
        }

        if (Panner.instance == null)
        {
            return;
        }

        Panner.instance.Pan(eventData.delta);
        _isInDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _isInDrag = false;
    }

    /// <summary>
    /// Adds a child image on an eighth-of-a-tile grid inside this tile, using the same isometric
    /// mapping as Init plus a fixed offset.
    /// </summary>
    public void CreateSubTile(Sprite sprite, UnityEngine.Vector3Int coords)
    {
        var image = Instantiate(_subTilePrefab, transform);
        image.sprite = sprite;
        var rect = GetComponent<RectTransform>();
        Vector3 pos = Vector3.zero;

        coords.x += 1;
        coords.y = 1;
        // x is shifted by one and y is forced to half a tile height. With TileDelta (50, 25) and
        // coords (0, _, 0), this gives (6.25, 21.875) before the offsets and (−43.75, −33.125)
        // after them.
        Vector3 newCoords = new Vector3(coords.x / 8f, coords.y / 2f, coords.z / 8f);
        pos += Vector3.right * newCoords.x * TileManager.instance.TileDelta.x;
        pos += Vector3.down * newCoords.x * TileManager.instance.TileDelta.y;
        pos += Vector3.up * newCoords.z * TileManager.instance.TileDelta.y;
        pos += Vector3.right * newCoords.z * TileManager.instance.TileDelta.x;
        pos += Vector3.up * newCoords.y * TileManager.instance.TileDelta.y * 2f;
        pos.x -= TileManager.instance.TileDelta.x;
        pos.y -= (TileManager.instance.TileDelta.x / 2) + 30;
        image.transform.localPosition = pos;
    }
}
