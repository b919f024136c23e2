/*
 * Plays a flight effect of Count items from point A to a destination through the scene's
 * AtoBFxController. StartFx picks the destination, builds a Bezier segment and starts the effect.
 * The controller calls back once per item, which raises CoinsAdded or StarsAdded with 1. It calls
 * back once more at the end, which raises FinishedAllItems, fires the animator trigger and, if
 * set, destroys the object.
 */
using QuadeVo.AtoB;
using UnityEngine;

public class AtoBSender : MonoBehaviour
{
    public static event System.Action<int> CoinsAdded;
    public static event System.Action<int> StarsAdded;

    public event System.Action FinishedAllItems;


    [SerializeField] private BodyType _type;
    public int Count;
    [SerializeField] private MotionPresetScriptable _motionPreset;
    public BesierPointInput _inputPointA;
    [SerializeField] private BesierPointInput _inputPointB;
    [SerializeField] private bool _reverse;
    [SerializeField] private Animator _anim;
    [SerializeField] private string _trigger;
    [SerializeField] private AtoBFxController _controller;
    [SerializeField] private Camera overrideCamera;

    private BezierSegment _segment;
    [SerializeField] private bool _destroyWhenDone;

    [SerializeField] private bool _startOnCollision;

    private void Start()
    {
        // Replaces any controller assigned in the inspector with the first one found in the scene.
        _controller = FindObjectOfType<AtoBFxController>();
    }


    public void StartFx()
    {
        // Coins and Gems always fly to AtoBReceiver's points, overriding the serialized point B;
        // other body types keep it.
        if (_type == BodyType.Coins)
        {
            _inputPointB = AtoBReceiver.instance.CoinsInput;
        }

        if (_type == BodyType.Gems)
        {
            _inputPointB = AtoBReceiver.instance.StarsInput;
        }

        _segment = AtoBUtiles.CalculateSegment(_inputPointA, _inputPointB,
            overrideCamera == null ? _controller.MainCamera : overrideCamera, _controller.DistanceFromCamera);
        _controller.StartAtoB(Count, _type.ToString(), _segment, _motionPreset.Data, _reverse, OnCompleteItem,
            OnCompleteAllItems);
    }

    public void OnCompleteItem()
    {
        if (_type == BodyType.Coins)
        {
            AnimationUtils.SafeInvoke(CoinsAdded, 1);
        }

        if (_type == BodyType.Gems)
        {
            AnimationUtils.SafeInvoke(StarsAdded, 1);
        }
    }

    public void OnCompleteAllItems()
    {
        AnimationUtils.SafeInvoke(FinishedAllItems);
        if (_anim != null)
        {
            _anim.SetTrigger(_trigger);
        }

        if (_destroyWhenDone)
        {
            // The object is destroyed 0.2 s after the last item completes.
            Destroy(gameObject, 0.2f);
        }
    }
}
