/*
 * Serializable inspector data: a level's name, thumbnail and premium flag, plus two decorations,
 * each with a thumbnail sprite and a grid position.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LevelTileData
{
    public string LevelName;
    public DecorationThumbnail PaidDecoration;
    public DecorationThumbnail PremiumDecoration;
    public Sprite LevelThumbnail;
    public bool IsPremium;
}


[System.Serializable]
public class DecorationThumbnail {
    public Sprite Thumbnail;
    public Vector3Int Position;
}
