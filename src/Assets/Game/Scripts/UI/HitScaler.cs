/*
 * Gives an object a quick punch effect. Each Hit snaps the scale up by hitSize relative to the
 * scale captured in Awake. It then tweens back to that base over animationTime, using either the
 * configured curve or an ease-out sine.
 */
using UnityEngine;

namespace Assets.Game.Scripts.UI
{
    public class HitScaler : MonoBehaviour
    {
        [SerializeField]
        private float animationTime = 0.1f;
        [SerializeField]
        private float hitSize = 1.1f;
        private Vector3 baseScale;

        [SerializeField]
        private AnimationCurve customCurve;
        [SerializeField]
        private bool useCustomCurve = false;
        AnimationCurve curve;

        private void Awake()
        {
            baseScale = transform.localScale;
        }

        public void Hit(float force = 1)
        {
            // Any running tween on this object is cancelled first, and the jump always starts from
            // baseScale. Repeated hits therefore never grow the object past baseScale * hitSize,
            // which is 1.1 for a unit scale.
            LeanTween.cancel(gameObject);
            transform.localScale = baseScale * hitSize;

            if(useCustomCurve)
            {
                LeanTween.scale(gameObject, baseScale, animationTime).setEase(customCurve);
            }
            else
            {
                LeanTween.scale(gameObject, baseScale, animationTime).setEase(LeanTweenType.easeOutSine);

            }
        }

    }
}
