/*
 * Holds a level's size and its tiles keyed by grid coordinate. Each tile stores a small internal
 * type index, which InternalTypeToGlobalTypeMapping translates into a global tile type. Only the
 * three JsonProperty fields are serialized. OrderInternalTypesByHeight renumbers the internal
 * types by the height of their first tile and moves decoration tiles to the end. The two lookup
 * methods convert between internal and global types.
 */
using Assets.Scripts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class LevelData
    {
        /// <summary>
        /// The list index is the internal type and the value is the global type, so the list order
        /// defines the numbering.
        /// </summary>
        [JsonProperty]
        public List<int> InternalTypeToGlobalTypeMapping;
        [JsonProperty]
        public Vector3Int Size;
        [JsonProperty]
        public Dictionary<Vector3Int, int> TileInternalTypeCoords;

        /// <summary>
        /// Leaves the mapping list and the tile dictionary null.
        /// </summary>
        public LevelData()
        {
        }

        public LevelData(Vector3Int size)
        {
            Size = size;

            InternalTypeToGlobalTypeMapping = new List<int>();
            TileInternalTypeCoords = new Dictionary<Vector3Int, int>();
        }

        public void OrderInternalTypesByHeight()
        {
            if (TileInternalTypeCoords == null) return;

            // The new mapping is built separately because GetGlobalTypeByInternalType, called in
            // the loop, must still read the old mapping. The field is replaced only at the end.
            var internalTypeToGlobalTypeMapping = new List<int>();
            var decorationRank1Placement = new Dictionary<Vector3Int, int>();
            // OrderBy buffers every pair before yielding the first one, so removing and re-adding
            // keys inside the loop does not disturb the enumeration. Lowest y comes first: a tile
            // of global type 7 at y 0 and a tile of type 3 at y 1 get internal types 0 and 1.
            foreach (var kp in TileInternalTypeCoords.OrderBy(c => c.Key.y))
            {
                int globalType = GetGlobalTypeByInternalType(kp.Value);
                // Tiles with a decoration level above 0 are taken out and held aside with their
                // global type, so they are numbered after all plain tiles.
                int decoLevel = TileManager.instance.GetDecorationLevel(globalType);
                if (decoLevel > 0)
                {
                    // For each further level-1 decoration, the first held entry is removed and
                    // then re-added after the new one.
                    if (decoLevel == 1 && decorationRank1Placement.Count > 0)
                    {
                        var previousD1Coords = decorationRank1Placement.First();
                        decorationRank1Placement.Remove(decorationRank1Placement.First().Key);
                        decorationRank1Placement.Add(kp.Key, globalType);
                        decorationRank1Placement.Add(previousD1Coords.Key, previousD1Coords.Value);
                        TileInternalTypeCoords.Remove(kp.Key);
                    }
                    else
                    {
                        decorationRank1Placement.Add(kp.Key, globalType);
                        TileInternalTypeCoords.Remove(kp.Key);
                    }
                    continue;
                }

                if (!internalTypeToGlobalTypeMapping.Contains(globalType))
                    internalTypeToGlobalTypeMapping.Add(globalType);

                // The Remove followed by Add rewrites the tile's value with its new internal
                // index.
                TileInternalTypeCoords.Remove(kp.Key);
                TileInternalTypeCoords.Add(kp.Key, internalTypeToGlobalTypeMapping.IndexOf(globalType));
            }

            // Held decorations are re-added last. They reuse an existing index when their global
            // type already appeared among the plain tiles.
            foreach (var raisedRank1Placements in decorationRank1Placement)
            {
                if (!internalTypeToGlobalTypeMapping.Contains(raisedRank1Placements.Value))
                    internalTypeToGlobalTypeMapping.Add(raisedRank1Placements.Value);

                TileInternalTypeCoords.Add(raisedRank1Placements.Key, internalTypeToGlobalTypeMapping.IndexOf(raisedRank1Placements.Value));
            }
            InternalTypeToGlobalTypeMapping = internalTypeToGlobalTypeMapping;
        }

        public int GetGlobalTypeByInternalType(int internalType)
        {
            if (internalType < 0 || internalType >= InternalTypeToGlobalTypeMapping.Count)
                throw new ArgumentOutOfRangeException();

            return InternalTypeToGlobalTypeMapping[internalType];
        }

        /// <summary>
        /// Returns the existing index for the global type. If there is none and insertIfDoesntExist
        /// is set, it appends the type and returns the new last index; for example, mapping [7,3]
        /// with type 9 returns 2.
        /// </summary>
        public int GetInternalTypeByGlobalType(int globalType, bool insertIfDoesntExist = false)
        {
            var internalType = InternalTypeToGlobalTypeMapping.IndexOf(globalType);
            if (internalType != -1)
                return internalType;

            if (!insertIfDoesntExist)
                throw new Exception($"Can't find global type {globalType} and {nameof(insertIfDoesntExist)} is set to false.");

            InternalTypeToGlobalTypeMapping.Add(globalType);
            return InternalTypeToGlobalTypeMapping.Count - 1;
        }
    }
}
