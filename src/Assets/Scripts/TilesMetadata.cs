/*
 * Holds the tile tables as a ScriptableObject asset: Tiles is indexed by global tile type,
 * LevelTiles by the type of world-map level tiles, and LevelThumbnailsData is filled by
 * GameLogic.CreateThumbnailsData. The file also defines JSON-serialisable Vector2Int and
 * Vector3Int structs; code in the Assets.Scripts namespace that names them gets these rather than
 * Unity's, so call sites needing Unity's type write UnityEngine.Vector3Int in full.
 */
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts
{
    [CreateAssetMenu]
    public class TileMetadata : ScriptableObject
    {
        [SerializeField] private List<TileData> _tiles;
        public List<TileData> Tiles { get { return _tiles; } }
        [SerializeField] private List<TileData> _levelTiles;
        public List<LevelTileData> LevelThumbnailsData;
        public List<TileData> LevelTiles { get { return _levelTiles; } }
    }

    [System.Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return $"({x}, {y})";
        }
    }

    [System.Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static bool operator ==(Vector3Int a, Vector3Int b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Vector3Int a, Vector3Int b)
        {
            return !(a == b);
        }

        public static Vector3Int zero => new Vector3Int(0, 0, 0);

        public override string ToString()
        {
            return $"({x}, {y}, {z})";
        }

        /// <summary>
        /// Parses text such as "(1, 2, 3)": brackets are removed, the rest is split on commas with
        /// empty parts dropped, and the first three parts are converted. Fewer than three parts
        /// throw IndexOutOfRangeException, and a part that isn't a number throws FormatException.
        /// </summary>
        public static explicit operator Vector3Int(string v)
        {
            v = v.Trim().Replace("(", string.Empty).Replace(")", string.Empty);
            var coordinates = v.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            var coordinate = new Vector3Int();
            coordinate.x = System.Convert.ToInt32(coordinates[0].Trim());
            coordinate.y = System.Convert.ToInt32(coordinates[1].Trim());
            coordinate.z = System.Convert.ToInt32(coordinates[2].Trim());
            return coordinate;
        }
    }
}
