/*
 * A sample trigger for the effect. StartFx builds a segment between the two configured inputs and
 * asks the controller to fly Count items of the chosen body type along it. Once all of them have
 * arrived, it fires an animator trigger.
 */
using UnityEngine;

namespace QuadeVo.AtoB
{
    public class Example : MonoBehaviour
    {
        [SerializeField] private BodyType _type;
        [SerializeField] private int Count;
        [SerializeField] private MotionPresetScriptable _motionPreset;
        [SerializeField] private BesierPointInput _inputPointA;
        [SerializeField] private BesierPointInput _inputPointB;
        [SerializeField] private bool _reverse;
        [SerializeField] private Animator _anim;
        [SerializeField] private string _trigger;
        [SerializeField] private AtoBFxController _controller;
        [SerializeField] private Camera overrideCamera;

        private BezierSegment _segment;
        
        private void Start()
        {
            // Replaces any controller assigned in the inspector with the first one found in the
            // scene.
            _controller = FindObjectOfType<AtoBFxController>();
        }

        public void StartFx()
        {
            // When overrideCamera is set, it replaces the controller's camera for converting UI
            // points.
            _segment = AtoBUtiles.CalculateSegment(_inputPointA, _inputPointB, overrideCamera==null ? _controller.MainCamera : overrideCamera, _controller.DistanceFromCamera);
            // The enum member name is the key that ItemsBodies looks up, so it must match a body
            // Name exactly.
            _controller.StartAtoB(Count, _type.ToString(), _segment, _motionPreset.Data, _reverse, OnCompleteItem, OnCompleteAllItems);
        }

        public void OnCompleteItem()
        {
            
        }

        public void OnCompleteAllItems()
        {
            if (_anim != null)
            {
                _anim.SetTrigger(_trigger);
            }
        }
    }
}
