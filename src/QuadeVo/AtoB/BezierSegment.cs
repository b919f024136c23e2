/*
 * A cubic Bezier curve between two BesierPoints, in which each point's Tangent is the inner
 * control point. Positions come from repeated interpolation, and rotations come from the direction
 * between two nearby samples. Point B can be re-resolved from its stored input, camera and
 * distance, so the curve follows a moving target.
 */
using UnityEngine;

namespace QuadeVo.AtoB
{
    public class BezierSegment
    {
        /// <summary>
        /// The look-ahead step that EvaluateRotation uses.
        /// </summary>
        private const float PROGRESS_OFFSET = 0.05f;
        private BesierPoint _pointA;
        private BesierPoint _pointB;

        private BesierPointInput _inputPointA;
        private BesierPointInput _inputPointB;
        private Camera _mainCamera;
        private float _distance;

        public BezierSegment() { }
        
        public BezierSegment(BesierPoint pointA, BesierPoint pointB) {
            _pointA = pointA;
            _pointB = pointB;
        }
        
        public BezierSegment(BesierPoint pointA, BesierPoint pointB, BesierPointInput inputPointA, BesierPointInput inputPointB, Camera mainCamera, float distance) {
            _pointA = pointA;
            _pointB = pointB;
            _inputPointA = inputPointA;
            _inputPointB = inputPointB;
            _mainCamera = mainCamera;
            _distance = distance;
        }

        public BezierSegment(Vector3 pointA, Vector3 tangentA, Vector3 pointB, Vector3 tangentB)
        {
            _pointA = new BesierPoint(pointA, tangentA);
            _pointB = new BesierPoint(pointB, tangentB);
        }

        public BesierPoint PointA => _pointA;
        public BesierPoint PointB => _pointB;

        public Quaternion EvaluateRotation(float progress)
        {
            // The direction runs from the sample 0.05 ahead back to the current one. At progress 1
            // the look-ahead sample is at 1.05, which the unclamped lerps extrapolate beyond B.
            return Quaternion.LookRotation(EvaluatePosition(progress) - EvaluatePosition(progress + PROGRESS_OFFSET));
        }

        public void UpdatePointB()
        {
            // Requires the constructor that stores the inputs; with the other constructors
            // _inputPointB is null.
            _pointB = AtoBUtiles.PreparePoint(_inputPointB, _mainCamera, _distance);
        }

        public Vector3 EvaluatePosition(float progress)
        {
            // Uses de Casteljau's method with control points A.Point, A.Tangent, B.Tangent and
            // B.Point. Progress 0 gives A.Point exactly, and progress 1 gives B.Point exactly.
            var temp1 = Vector3.LerpUnclamped(_pointA.Point, _pointA.Tangent, progress);
            var temp2 = Vector3.LerpUnclamped(_pointA.Tangent, _pointB.Tangent, progress);
            var temp3 = Vector3.LerpUnclamped(_pointB.Tangent, _pointB.Point, progress);
            var temp4 = Vector3.LerpUnclamped(temp1, temp2, progress);
            var temp5 = Vector3.LerpUnclamped(temp2, temp3, progress);
            return Vector3.LerpUnclamped(temp4, temp5, progress);
        }
    }
}
