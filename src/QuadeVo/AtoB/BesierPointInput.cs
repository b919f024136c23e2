/*
 * Scene references for one end of the path: its transform, an optional tangent transform, and an
 * optional canvas for UI points.
 */
using System;
using UnityEngine;

namespace QuadeVo.AtoB
{
    [Serializable]
    public class BesierPointInput
    {
        public Transform Point;
        public Transform Tangent;
        public Canvas Canvas;
    }
}
