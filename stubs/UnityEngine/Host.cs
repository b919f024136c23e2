// Stand-in for Unity's scene loading (UnityEngine.SceneManagement) and, in Host, the part the Unity
// player plays for the scripts: scenes registered as builders, the frame loop, device settings,
// prefabs and input. Used by the example program and the tests. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    /// <summary>
    /// Loading destroys every object not kept by DontDestroyOnLoad, then runs the scene's builder;
    /// inside a frame it happens at the frame's end.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene.name, buildIndex = Engine.activeScene.index };
    }
}

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Destroys everything, clears the scenes, the clock and input, and points the saves
        /// (PlayerPrefs, persistentDataPath) at a folder.
        /// </summary>
        public static void Reset(string dataPath)
        {
            Engine.Reset();
            System.IO.Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Reload();
        }

        public static void RegisterScene(string name, int buildIndex, Action build) => Engine.Scenes.Add((name, buildIndex, build));

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static RuntimePlatform Platform
        {
            get => Application.platform;
            set => Application.platform = value;
        }

        /// <summary>
        /// Runs one frame of the given length of game and real time.
        /// </summary>
        public static void Step(float deltaTime = 1 / 30f) => Engine.Step(deltaTime);

        public static void Wait(float seconds, float deltaTime = 1 / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += deltaTime)
            {
                Step(deltaTime);
            }
        }

        /// <summary>
        /// An object kept out of the scene, and its children: no messages, no frames, until copied.
        /// </summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isPrefab = true };

        public static IEnumerable<GameObject> SceneRoots =>
            Engine.AllObjects().Where(o => o.transform.parent == null && o.inScene && o.hideFlags == HideFlags.None);

        public static void KeyDown(KeyCode key) => Input.down.Add(key);
        public static void Hold(KeyCode key) => Input.held.Add(key);
        public static void Release(KeyCode key) => Input.held.Remove(key);
        public static void Touches(params Touch[] touches) => Input.touches.AddRange(touches);

        public static void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left) =>
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(new PointerEventData { button = button }));

        public static void Enter(GameObject target) =>
            Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(new PointerEventData()));

        /// <summary>
        /// Begin, drag and end go to the nearest object up the hierarchy that handles dragging.
        /// </summary>
        public static void Drag(GameObject target, Vector2 delta)
        {
            var dragged = Handler<IDragHandler>(target);
            if (dragged == null)
            {
                return;
            }

            var data = new PointerEventData { delta = delta };
            Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data), false);
            Send<IDragHandler>(dragged, h => h.OnDrag(data), false);
            Send<IEndDragHandler>(dragged, h => h.OnEndDrag(data), false);
        }

        /// <summary>
        /// Saves PlayerPrefs, as Unity does on quit.
        /// </summary>
        public static void Quit() => PlayerPrefs.Save();

        private static GameObject Handler<T>(GameObject target)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                if (t.gameObject.GetComponents<T>().Length > 0)
                {
                    return t.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs host input as the engine's event system would: after pending Starts, with a scene
        /// load kept to the frame's end, and an exception printed as an error.
        /// </summary>
        public static void Dispatch(Action action)
        {
            Engine.RunStarts();
            bool wasInFrame = Engine.inFrame;
            Engine.inFrame = true;
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            finally
            {
                Engine.inFrame = wasInFrame;
            }
        }

        private static void Send<T>(GameObject target, Action<T> send, bool bubble = true)
        {
            var handlerObject = bubble ? Handler<T>(target) : target;
            if (handlerObject == null || !handlerObject.activeInHierarchy)
            {
                return;
            }

            foreach (var handler in handlerObject.GetComponents<T>())
            {
                if (handler is Behaviour behaviour && !behaviour.enabled)
                {
                    continue;
                }

                Dispatch(() => send(handler));
            }
        }
    }
}
