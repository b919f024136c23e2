// Stand-in for Unity's Transform and RectTransform (every transform here is a RectTransform), and
// for Instantiate's copying of a GameObject tree. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            bool wasInScene = gameObject.inScene;
            DetachFromParent();
            _parent = newParent;
            newParent?.children.Add(this);
            // Keeps world position and rotation only; Unity also changes localScale to keep the
            // world scale, which this stub does not.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }

            if (wasInScene == gameObject.inScene)
            {
                Engine.ActiveChanged(gameObject, wasActive);
            }
        }

        internal void DetachFromParent()
        {
            _parent?.children.Remove(this);
            _parent = null;
        }

        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            var unrotated = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Divide(unrotated.x, localScale.x), Divide(unrotated.y, localScale.y), Divide(unrotated.z, localScale.z));
        }

        private static float Divide(float a, float b) => b == 0 ? 0 : a / b;
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Size comes from sizeDelta alone, as if the anchors met at one point; in Unity, stretched
        /// anchors add the parent's size to sizeDelta.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// Sets sizeDelta straight to the size, which matches Unity only when the anchors on that
        /// axis meet at one point.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
        }
    }

    /// <summary>
    /// Instantiate: copies a GameObject tree with new components of the same types and the fields
    /// Unity would serialize, pointing references into the tree at the copies.
    /// </summary>
    internal static class Cloner
    {
        private static readonly HashSet<Type> EngineBases = new HashSet<Type>
        {
            typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject)
        };

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            bool wasLoading = Engine.loading;
            Engine.loading = true;
            GameObject root;
            try
            {
                root = CopyTree(sourceRoot, map, pairs);
                root.name = sourceRoot.name + "(Clone)";
                foreach (var (from, to) in pairs)
                {
                    CopyFields(from, to, map);
                }

                if (parent != null)
                {
                    root.transform.SetParent(parent, false);
                }

                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                Engine.loading = wasLoading;
            }

            if (!Engine.loading && root.inScene && root.activeInHierarchy)
            {
                Engine.Activate(root);
            }

            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name) { hideFlags = source.hideFlags };
            copy.SetActive(source.activeSelf);
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            to.pivot = from.pivot;
            map[source] = copy;
            map[from] = to;
            foreach (var component in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(componentCopy);
                if (componentCopy is Behaviour behaviour)
                {
                    behaviour.enabledField = ((Behaviour)component).enabled;
                }

                Engine.ComponentAdded(componentCopy);
                map[component] = componentCopy;
                pairs.Add((component, componentCopy));
            }

            foreach (Transform child in source.transform)
            {
                CopyTree(child.gameObject, map, pairs).transform.SetParent(to, false);
            }

            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); !EngineBases.Contains(type); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)) && (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        && IsSerializable(field.FieldType))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), field.FieldType, map));
                    }
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }

            // Arrays of arrays and lists of lists pass here, unlike Unity, whose serializer does
            // not keep nested collections.
            if (type.IsArray)
            {
                return IsSerializable(type.GetElementType());
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }

            bool own = type.Namespace == null || !type.Namespace.StartsWith("System");
            // Any struct outside System passes here even without [Serializable], unlike Unity,
            // which serializes a custom struct only when it carries that attribute.
            return own && (type.IsValueType || type.IsDefined(typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(type));
        }

        private static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field stays null in the copy, unlike Unity, which fills a null field of a
                // serializable class with a new instance when it serializes.
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string _:
                    return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), arrayCopy.GetType().GetElementType(), map), i);
                    }

                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        listCopy.Add(CopyValue(item, list.GetType().GetGenericArguments()[0], map));
                    }

                    return listCopy;
            }

            if (value.GetType().IsValueType)
            {
                return value;
            }

            var copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
