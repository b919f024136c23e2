/*
 * Turns the two end points set in the editor into a BezierSegment. PreparePoint resolves each
 * input to a world position and a tangent point. UI elements on a canvas are converted into world
 * space at a set distance in front of the main camera. The segment keeps the inputs and the
 * camera, so BezierSegment.UpdatePointB can resolve point B again later.
 */
namespace QuadeVo.AtoB
{
    using UnityEngine;

    public static class AtoBUtiles
    {
        public static BezierSegment CalculateSegment(BesierPointInput inputPointA, BesierPointInput inputPointB, Camera mainCamera = null, float distance = 0f)
        {
            BesierPoint pointA = PreparePoint(inputPointA, mainCamera, distance);
            BesierPoint pointB = PreparePoint(inputPointB, mainCamera, distance);

            return new BezierSegment(pointA, pointB, inputPointA, inputPointB, mainCamera, distance);
        }

        public static BesierPoint PreparePoint(BesierPointInput inputPoint, Camera mainCamera = null, float distance = 0f)
        {
            var pos = inputPoint.Point.position;
            // The default tangent is one unit above the point. It is used when no Tangent is
            // given, or when a canvas point has no camera.
            var tangent = pos + Vector3.up; 

            if (inputPoint.Canvas != null)
            {
                if (mainCamera != null)
                {
                    pos = UiSpaceToMainCameraSpace(mainCamera, pos, inputPoint.Canvas, distance);
                    // Canvas points get a tangent along the camera's forward axis, and any Tangent
                    // transform set on them is ignored.
                    tangent = pos + mainCamera.transform.forward;
                }
            }
            else if (inputPoint.Tangent != null)
            {
                tangent = inputPoint.Tangent.position;
            }

            return new BesierPoint(pos, tangent);
        }

        public static Vector3 UiSpaceToMainCameraSpace(Camera mainCamera, Vector3 point, Canvas canvas, float distanceFromCamera = 5f)
        {
            
            if (mainCamera == null)
            {
                Debug.LogError("Main Camera Not Assigned");
                return Vector3.zero;
            }
            
            // ScreenSpaceOverlay positions are already screen pixels. ScreenSpaceCamera positions
            // are first projected through the canvas camera. Any other render mode, such as
            // WorldSpace, gives Vector3.zero.
            switch (canvas.renderMode)
            {
                case RenderMode.ScreenSpaceOverlay:
                    return GetTargetPointUiOverlay(mainCamera, point, distanceFromCamera);
                case RenderMode.ScreenSpaceCamera:
                    if (canvas.worldCamera == null)
                    {
                        Debug.LogError("Canvas World Camera Not Assigned");
                        return Vector3.zero;
                    }
                    return GetTargetPointUiCameraSpace(mainCamera, point, canvas.worldCamera, distanceFromCamera);
                default:
                    return Vector3.zero;
            }
        }

        public static Vector3 GetTargetPointUiOverlay(Camera mainCamera, Vector3 point, float distanceFromCamera)
        {
            // The z value is the distance in world units in front of the camera, so the result
            // lies on a plane at distanceFromCamera.
            return mainCamera.ScreenToWorldPoint(new Vector3(point.x, point.y, distanceFromCamera));
        }

        public static Vector3 GetTargetPointUiCameraSpace(Camera mainCamera, Vector3 point, Camera uiCamera,
            float distanceFromCamera)
        {
            var screenPos = uiCamera.WorldToScreenPoint(point);
            return mainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, distanceFromCamera));
        }
    }
}
