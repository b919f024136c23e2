/*
 * Serialisable definition of one tile type as listed in TileMetadata; TileSize here is Unity's
 * Vector2Int, defaulting to 1 x 1.
 */
using UnityEngine;

[System.Serializable]
public class TileData
{
    public string Name;
    public Sprite[] Sprites;
    public DistrictTypes District;
    public float HeightOffset;
    public SoundSubject SoundType;
    public int price;
    public bool IsDecoration;
    public Vector2Int TileSize = Vector2Int.one;

    public Sprite GetRandomSprite()
    {
        if (Sprites == null)
        {
            return null;
        }

        return Sprites[Random.Range(0, Sprites.Length)];
    }
}
