using System;
using System.Collections;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Runs coroutines for code that is no MonoBehaviour, or on a given owner, and calls back when
    /// they end. Without an owner they run on a hidden object that lives until the scene is reset.
    /// </summary>
    public static class AsyncUtil
    {
        private class AsyncUtilRunner : MonoBehaviour
        {
        }

        private static AsyncUtilRunner runner;

        private static AsyncUtilRunner Runner
        {
            get
            {
                // Unity's null also catches a runner destroyed with the scene.
                if (runner == null)
                {
                    var runnerObject = new GameObject("AsyncUtil");
                    UnityEngine.Object.DontDestroyOnLoad(runnerObject);
                    runner = runnerObject.AddComponent<AsyncUtilRunner>();
                }
                return runner;
            }
        }

        /// <summary>
        /// Runs `routine` to its end, then calls `callback` (may be null).
        /// </summary>
        public static Coroutine Execute(IEnumerator routine, Action callback = null)
        {
            return Execute(routine, Runner, callback);
        }

        /// <summary>
        /// Runs `routine` on `owner`, so it stops with the owner; `callback` runs only when the
        /// routine reaches its end.
        /// </summary>
        public static Coroutine Execute(IEnumerator routine, MonoBehaviour owner, Action callback)
        {
            if (owner == null)
            {
                owner = Runner;
            }
            return owner.StartCoroutine(Run(routine, callback));
        }

        /// <summary>
        /// Calls `action` after `delay` seconds.
        /// </summary>
        public static Coroutine DelayerCall(Action action, float delay)
        {
            return Runner.StartCoroutine(Delay(action, delay));
        }

        private static IEnumerator Run(IEnumerator routine, Action callback)
        {
            if (routine != null)
            {
                yield return routine;
            }
            callback?.Invoke();
        }

        private static IEnumerator Delay(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action?.Invoke();
        }
    }
}
