/*
 * A serializable pair made of a curve end point and its tangent (control) point in world space.
 */
using System;
using UnityEngine;

namespace QuadeVo.AtoB
{
    [Serializable]
    public class BesierPoint
    {
        public Vector3 Point;
        public Vector3 Tangent;

        public BesierPoint()
        {
        }

        public BesierPoint(Vector3 point, Vector3 tangent)
        {
            Point = point;
            Tangent = tangent;
        }

        public BesierPoint(BesierPointInput point)
        {
            Point = point.Point.position;
            // Both the Point and Tangent transforms must be set; their positions are read once, at
            // construction.
            Tangent = point.Tangent.position;
        }
    }
}
