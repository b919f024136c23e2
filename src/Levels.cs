/*
 * Holds an inspector-assigned array of level text assets and caches the TileManager singleton in
 * Start.
 */
using UnityEngine;

public class Levels : MonoBehaviour
{
    [SerializeField]
    private TextAsset[] _levels;

    private Assets.Scripts.TileManager _tileManager;

    private void Start()
    {
        _tileManager = Assets.Scripts.TileManager.instance;
    }
}
