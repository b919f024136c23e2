// Stand-in for the Unity engine's player loop: messages, coroutines, destruction, scenes and the
// frame clock, driven by the host through the Host class. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, double at)> DestroyQueue = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<(string name, int index, Action build)> Scenes = new List<(string, int, Action)>();

        internal static double time, realtime;
        internal static bool loading, inFrame;
        internal static object pendingScene;
        internal static (string name, int index) activeScene;

        internal static IEnumerable<GameObject> AllObjects() => Objects.Where(o => !o.destroyed).ToArray();

        internal static void Register(GameObject go) => Objects.Add(go);

        internal static void ComponentAdded(Component component)
        {
            if (!(component is MonoBehaviour mono))
            {
                return;
            }

            Behaviours.Add(mono);
            var go = component.gameObject;
            if (!loading && go.inScene && go.activeInHierarchy)
            {
                Awaken(mono);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (loading || !go.inScene)
            {
                return;
            }

            if (!wasActive && go.activeInHierarchy)
            {
                Activate(go);
            }
            else if (wasActive && !go.activeInHierarchy)
            {
                Deactivate(go);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mono)
        {
            if (loading || !mono.gameObject.inScene)
            {
                return;
            }

            if (mono.enabled && mono.gameObject.activeInHierarchy)
            {
                Awaken(mono);
            }
            else if (!mono.enabled && mono.onEnableCalled)
            {
                mono.onEnableCalled = false;
                Call(mono, "OnDisable");
            }
        }

        /// <summary>
        /// Awake and OnEnable for every component of an object that became active, then its
        /// active children.
        /// </summary>
        internal static void Activate(GameObject go)
        {
            foreach (var mono in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }

                Awaken(mono);
            }

            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Awaken(MonoBehaviour mono)
        {
            if (!mono.awoken)
            {
                mono.awoken = true;
                Call(mono, "Awake");
            }

            if (!mono.onEnableCalled && mono.enabled && !mono.destroyed && mono.gameObject.activeInHierarchy)
            {
                mono.onEnableCalled = true;
                Call(mono, "OnEnable");
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var mono in go.components.OfType<MonoBehaviour>().ToArray())
            {
                StopCoroutines(mono);
                if (mono.onEnableCalled)
                {
                    mono.onEnableCalled = false;
                    Call(mono, "OnDisable");
                }
            }

            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Runs a message found by name through the base classes, private included. An exception is
        /// printed as an error and the frame goes on.
        /// </summary>
        internal static void Call(MonoBehaviour mono, string message)
        {
            var key = (mono.GetType(), message);
            if (!Methods.TryGetValue(key, out var method))
            {
                for (var type = mono.GetType(); method == null && type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }

                Methods[key] = method;
            }

            if (method == null)
            {
                return;
            }

            try
            {
                // Any message that returns an IEnumerator is started as a coroutine here, Awake,
                // OnEnable and Update included, whereas Unity runs only Start and a few other
                // messages as coroutines and ignores the return value of the rest.
                if (method.Invoke(mono, null) is IEnumerator routine)
                {
                    mono.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in Coroutines.Where(c => c.owner == (object)owner))
            {
                coroutine.done = true;
            }
        }

        /// <summary>
        /// Runs the coroutine to its next yield; a yielded IEnumerator (a CustomYieldInstruction
        /// too) runs nested until it ends.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            while (true)
            {
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.done = true;
                    return;
                }

                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        coroutine.done = true;
                        return;
                    }

                    continue;
                }

                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }

                coroutine.wait = current;
                if (current is WaitForSeconds seconds)
                {
                    coroutine.until = time + seconds.seconds;
                }

                return;
            }
        }

        private static bool Ready(Coroutine coroutine)
        {
            switch (coroutine.wait)
            {
                case WaitForSeconds _:
                    return time + 1e-6 >= coroutine.until;
                case Coroutine other:
                    return other.done;
                default:
                    return true;
            }
        }

        internal static void QueueDestroy(Object obj, double at) => DestroyQueue.Add((obj, at));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }

            switch (obj)
            {
                case GameObject go:
                    if (go.inScene && go.activeInHierarchy)
                    {
                        Deactivate(go);
                    }

                    DestroyTree(go);
                    go.transform.DetachFromParent();
                    break;
                case Component component:
                    if (component is MonoBehaviour mono)
                    {
                        StopCoroutines(mono);
                        if (mono.onEnableCalled)
                        {
                            mono.onEnableCalled = false;
                            Call(mono, "OnDisable");
                        }

                        if (mono.awoken)
                        {
                            Call(mono, "OnDestroy");
                        }
                    }

                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var mono in go.components.OfType<MonoBehaviour>().ToArray())
            {
                StopCoroutines(mono);
                if (mono.awoken)
                {
                    Call(mono, "OnDestroy");
                }
            }

            foreach (Transform child in go.transform)
            {
                DestroyTree(child.gameObject);
            }

            foreach (var component in go.components)
            {
                component.destroyed = true;
            }

            go.destroyed = true;
            Objects.Remove(go);
            Behaviours.RemoveAll(b => b.gameObject == (object)go);
        }

        /// <summary>
        /// One frame: Start for new behaviours, Update, coroutines, then the end of the frame
        /// (destruction, a pending scene load, one-frame input).
        /// </summary>
        internal static void Step(float deltaTime)
        {
            inFrame = true;
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            time += deltaTime;
            realtime += deltaTime;
            RunStarts();

            // Update is the only per-frame message this stub sends; Unity also calls FixedUpdate
            // and LateUpdate, which no behaviour receives here.
            foreach (var mono in Behaviours.ToArray())
            {
                if (!mono.destroyed && mono.onEnableCalled && mono.started)
                {
                    Call(mono, "Update");
                }
            }

            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.done)
                {
                    continue;
                }

                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutine.done = true;
                }
                else if (Ready(coroutine))
                {
                    Advance(coroutine);
                }
            }

            Coroutines.RemoveAll(c => c.done);

            foreach (var entry in DestroyQueue.ToArray())
            {
                if (entry.at <= time + 1e-6)
                {
                    DestroyQueue.Remove(entry);
                    DestroyNow(entry.obj);
                }
            }

            inFrame = false;
            Input.EndFrame();
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>
        /// Start for behaviours enabled since the last frame; before Update, and before input
        /// events reach the scripts.
        /// </summary>
        internal static void RunStarts()
        {
            foreach (var mono in Behaviours.ToArray())
            {
                if (!mono.destroyed && mono.onEnableCalled && !mono.started)
                {
                    mono.started = true;
                    Call(mono, "Start");
                }
            }
        }

        internal static void LoadScene(object nameOrIndex)
        {
            var scene = Scenes.FirstOrDefault(s => s.name == nameOrIndex as string || nameOrIndex is int i && s.index == i);
            if (scene.build == null)
            {
                Debug.LogError($"Scene '{nameOrIndex}' couldn't be loaded because it has not been added to the build settings");
                return;
            }

            // When called outside a frame the scene is replaced at once, before this method
            // returns, while Unity's SceneManager.LoadScene always completes the load in the
            // following frame.
            if (inFrame)
            {
                pendingScene = nameOrIndex;
                return;
            }

            foreach (var go in Objects.Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToArray())
            {
                DestroyNow(go);
            }

            activeScene = (scene.name, scene.index);
            loading = true;
            try
            {
                scene.build();
            }
            finally
            {
                loading = false;
            }

            foreach (var go in Objects.Where(o => o.transform.parent == null && o.inScene && o.activeSelf).ToArray())
            {
                Activate(go);
            }
        }

        internal static void Reset()
        {
            foreach (var go in Objects.Where(o => o.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }

            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            DestroyQueue.Clear();
            Scenes.Clear();
            pendingScene = null;
            inFrame = loading = false;
            time = realtime = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0;
            Input.Clear();
            // Random is reseeded with 0 on every reset, which Unity itself never does.
            Random.InitState(0);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal double until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A yield that keeps the coroutine waiting while keepWaiting is true.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Engine.realtime + time;
        }

        public override bool keepWaiting => Engine.realtime + 1e-6 < _until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }
}
