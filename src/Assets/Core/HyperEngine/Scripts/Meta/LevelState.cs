using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Meta
{
    /// <summary>
    /// Saved progress of one level: completion, bought decorations, sharing and the coloured tiles.
    /// </summary>
    [Serializable]
    public class LevelState
    {
        public bool IsCompleted;
        public bool DidPaidDecoration;
        public bool DidPremiumDecoration;
        public bool DidShare;
        public List<Vector3Int> levelSavedData = new List<Vector3Int>();
    }
}
