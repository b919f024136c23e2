// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and pointer handler
// interfaces (UnityEngine.EventSystems): only what the scripts and the host call. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners added at run time; they are not copied by Instantiate.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Only run-time listeners exist here; Unity's UnityEvent also calls persistent listeners
        /// set in the Inspector.
        /// </summary>
        [NonSerialized] private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public InputButton button;
        public Vector2 delta;
        public Vector2 position;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// A plain field that stays null until set, unlike Unity's property, which gives the
        /// default material when none is set.
        /// </summary>
        public Material material;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public float alphaHitTestMinimumThreshold;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    /// <summary>
    /// A left click invokes onClick while the button is interactable.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && interactable && isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// Setting a new text raises onValueChanged; the host raises onEndEdit when typing ends.
    /// </summary>
    public class InputField : Selectable
    {
        [SerializeField] private string _text = string.Empty;

        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();

        public string text
        {
            get => _text;
            set
            {
                var newText = value ?? string.Empty;
                if (newText == _text)
                {
                    return;
                }

                _text = newText;
                onValueChanged.Invoke(_text);
            }
        }
    }

    public class AspectRatioFitter : Behaviour
    {
        public float aspectRatio = 1;
    }
}
