/*
 * One entry of the levels grid. Create sets the thumbnail, lock and completion look, and
 * CreateSubTile overlays decoration images placed from tile coordinates. A click either redirects
 * to the no-plays or VIP popup, or raises LevelSelected with the level name. OnDestroy drops every
 * LevelSelected subscriber.
 */
using System;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    [SerializeField]
    private Button _button;

    [SerializeField]
    private Image _thumbnail;

    [SerializeField]
    private Image _subTilePrefab;

    [SerializeField]
    private GameObject _lock;

    [SerializeField]
    private Material _uncoloredMaterial;

    private string _levelName;
    private bool _IsPremiumLocked;
    private bool _isCompleted;

    public event Action<string> LevelSelected;

    private new void Start()
    {
        _button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        // The plays limit is checked before the lock, so a locked level at the limit shows the
        // no-plays popup. Completed levels are exempt from the limit.
        if (GameManager.instance.LimitPlays && !_isCompleted && GameManager.instance.DidReachPlaysLimit())
        {
            GameUIManager.instance.SetState(ScreenStates.NoPlaysPopup);
            return;
        }

        // Premium gating follows the lock object's visibility, as set in Create.
        if (_lock.activeSelf)
        {
            GameUIManager.instance.OpenVIPPopup("Pressed premium level");
            return;
        }

        LevelSelected.SafeInvoke(_levelName);
    }

    public void Create(Sprite thumbnail, string levelName, bool isPremium, bool isCompleted)
    {
        _levelName = levelName;
        _thumbnail.sprite = thumbnail;
        // The lock shows only for premium levels when the player lacks premium. LevelsScroll
        // already passes isPremium combined with that check.
        _lock.SetActive(isPremium && !GameManager.instance.IsPremium);
        _IsPremiumLocked = isPremium;
        _isCompleted = isCompleted;

        if (!_isCompleted)
        {
            // Uncompleted levels get the uncoloured material, while completed ones keep the
            // prefab's material.
            _thumbnail.material = _uncoloredMaterial;
        }
    }

    public void CreateSubTile(Sprite sprite, UnityEngine.Vector3Int coords)
    {
        var newSubTile_Image = Instantiate(_subTilePrefab, transform);
        newSubTile_Image.sprite = sprite;

        var rectT = GetComponent<RectTransform>();

        Vector3 pos = Vector3.zero;

        // coords is a struct copy, so these edits stay local. x shifts by one and y is fixed at 2,
        // so the incoming y has no effect. x and z are then scaled by 1/8 and y by 1/5.
        coords.x += 1;
        coords.y = 2;
        Vector3 gridCoords = new Vector3(coords.x/8.0f,
                                            coords.y/5.0f, // randomly chosen 5
                                            coords.z/8.0f);
        // This forms an isometric offset: x moves right and down, z moves right and up, and y
        // lifts by twice its share of a tile height.
        pos += Vector3.right * gridCoords.x * TileManager.instance.TileDelta.x;
        pos += Vector3.down * gridCoords.x * TileManager.instance.TileDelta.y;
        
        pos += Vector3.up * gridCoords.z * TileManager.instance.TileDelta.y;
        pos += Vector3.right * gridCoords.z * TileManager.instance.TileDelta.x;

        pos += Vector3.up * gridCoords.y * 2 * TileManager.instance.TileDelta.y;

        // Example with TileDelta (100, 50) and coords (3, 7, 0): the scaled values are x 0.5, y
        // 0.4, z 0. The offset becomes (50, -25), then (50, 15) after the lift, and finally (-50,
        // -40).
        pos.x -= (TileManager.instance.TileDelta.x);
        pos.y -= (TileManager.instance.TileDelta.y / 2) + 30;

        newSubTile_Image.transform.localPosition = pos;

    }

    private void Update()
    {

    }

    private void OnDestroy()
    {
        LevelSelected = null;   
    }
}
