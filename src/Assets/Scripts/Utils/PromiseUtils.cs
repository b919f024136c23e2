using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Core { }

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Runs the actions given to Done once it is resolved, or at once when it already is.
    /// </summary>
    public class Promise
    {
        private bool _isResolved;
        private Action _onDone;

        public Promise Done(Action onDone)
        {
            if (_isResolved)
            {
                onDone();
            }
            else
            {
                _onDone += onDone;
            }

            return this;
        }

        public void Resolve()
        {
            _isResolved = true;
            _onDone?.Invoke();
            _onDone = null;
        }
    }

    public static class PromiseUtils
    {
        private static PromiseRunner _runner;

        private class PromiseRunner : MonoBehaviour
        {
        }

        /// <summary>
        /// A promise resolved after the given number of frames, on a hidden runner object.
        /// </summary>
        public static Promise WaitForEndOfFrame(int frames)
        {
            if (_runner == null)
            {
                var runnerObject = new GameObject("PromiseRunner") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(runnerObject);
                _runner = runnerObject.AddComponent<PromiseRunner>();
            }

            var promise = new Promise();
            _runner.StartCoroutine(ResolveAfterFrames(frames, promise));
            return promise;
        }

        private static IEnumerator ResolveAfterFrames(int frames, Promise promise)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }

            promise.Resolve();
        }
    }
}
