// Stand-in for the Unity engine's player loop (Unity engine): the frame runner, the scene registry and the script lifecycle calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames of simulated time: Start for new behaviours, Update, coroutines, LateUpdate,
    /// end-of-frame coroutines, OnFrameEnd, then the destroys queued during the frame.
    /// </summary>
    public static class Engine
    {
        public const float FrameStep = 1f / 60f;

        /// <summary>Frames run since Reset.</summary>
        public static int FrameCount;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>Raised after LateUpdate and end-of-frame coroutines, before the queued destroys.</summary>
        public static event Action OnFrameEnd;

        /// <summary>Raised by Reset after every object is gone.</summary>
        public static event Action OnReset;

        /// <summary>Exceptions thrown by scripts (Awake, Update, coroutines...), logged and kept here.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static bool InFrame;
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Component> s_Behaviours = new List<Component>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void Unregister(GameObject go) { s_Objects.Remove(go); }
        internal static void RegisterComponent(Component c)
        {
            if (!(c is Transform)) s_Behaviours.Add(c);
        }

        /// <summary>Every live GameObject (scene and prefab assets), in creation order.</summary>
        public static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
        }

        /// <summary>The scene's root objects (no parent, not a prefab asset), in creation order.</summary>
        public static IEnumerable<GameObject> RootObjects()
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_IsAsset) yield return go;
        }

        /// <summary>Live objects of a type in the scene: components of active objects (or all, with includeInactive), GameObjects.</summary>
        internal static IEnumerable<Object> EnumerateLiveObjects(Type type, bool includeInactive)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.IsInAsset) continue;
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        public static void RunFrame()
        {
            if (InFrame) throw new InvalidOperationException("Engine.RunFrame called from inside a frame");
            InFrame = true;
            try
            {
                FrameCount++;
                Time.Advance();

                // Start, for behaviours that got their Awake and have not started (repeat for those created by Start).
                for (int pass = 0; pass < 8; pass++)
                {
                    bool any = false;
                    foreach (var c in s_Behaviours.ToArray())
                    {
                        if (c.m_Started || !c.m_Awoken || c.m_Destroyed || !IsRunning(c)) continue;
                        c.m_Started = true;
                        any = true;
                        var r = Lifecycle.Call(c, "Start");
                        var e = r as IEnumerator;
                        if (e != null && c is MonoBehaviour mb && IsRunning(c)) Scheduler.Start(mb, e, "Start");
                    }
                    if (!any) break;
                }

                // This frame runner has no physics phase, so FixedUpdate is never called, unlike
                // Unity's player loop, which calls it on each physics step.
                foreach (var c in s_Behaviours.ToArray())
                    if (c.m_Started && !c.m_Destroyed && IsRunning(c)) Lifecycle.Call(c, "Update");

                Scheduler.RunInvokes();
                Scheduler.RunFramePhase();

                foreach (var c in s_Behaviours.ToArray())
                    if (c.m_Started && !c.m_Destroyed && IsRunning(c)) Lifecycle.Call(c, "LateUpdate");

                Scheduler.RunEndOfFramePhase();

                var handler = OnFrameEnd;
                if (handler != null)
                {
                    try { handler(); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }

                ProcessDestroyQueue();
                s_Behaviours.RemoveAll(c => c.m_Destroyed);
                Input.EndFrame();
            }
            finally
            {
                InFrame = false;
            }
        }

        private static bool IsRunning(Component c)
        {
            var go = c.m_GameObject;
            if (go == null || !go.activeInHierarchy) return false;
            var b = c as Behaviour;
            return b == null || b.m_Enabled;
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        private static void ProcessDestroyQueue()
        {
            var now = Time.time + 1e-5f;
            var due = new List<Object>();
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (s_DestroyQueue[i].Value <= now)
                {
                    due.Add(s_DestroyQueue[i].Key);
                    s_DestroyQueue.RemoveAt(i);
                    i--;
                }
            }
            foreach (var o in due) Lifecycle.DestroyNow(o);
        }

        /// <summary>Destroys every object, stops coroutines, resets time, input and the application settings, then raises OnReset. PlayerPrefs are kept.</summary>
        public static void Reset()
        {
            InFrame = true;
            try
            {
                foreach (var go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null) Lifecycle.DestroyNow(go);
                foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed) Lifecycle.DestroyNow(go);
            }
            finally { InFrame = false; }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_DestroyQueue.Clear();
            Scheduler.Clear();
            Resources.ClearCache();
            Camera.ResetMain();
            Time.Reset();
            Input.Reset();
            Application.ResetSettings();
            FrameCount = 0;
            QuitRequested = false;
            Exceptions.Clear();
            var handler = OnReset;
            if (handler != null) handler();
        }
    }

    /// <summary>Calls the script messages (Awake, OnEnable, ...) by reflection and carries out activation and destruction.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<Type> s_EngineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(object)
        };

        /// <summary>Finds a parameterless instance method (public or not, also in base classes) named name.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            var key = (type, name);
            MethodInfo mi;
            if (s_Methods.TryGetValue(key, out mi)) return mi;
            for (var t = type; t != null && !s_EngineBases.Contains(t); t = t.BaseType)
            {
                mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi != null) break;
            }
            s_Methods[key] = mi;
            return mi;
        }

        internal static object Call(Object target, string name)
        {
            var mi = Find(target.GetType(), name);
            if (mi == null) return null;
            return Invoke(mi, target, null);
        }

        internal static object Invoke(MethodInfo mi, object target, object[] args)
        {
            try
            {
                return mi.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
                return null;
            }
        }

        /// <summary>Calls a method by name with zero or one argument; returns its result.</summary>
        internal static object InvokeByName(Object target, string name, object value)
        {
            for (var t = target.GetType(); t != null && !s_EngineBases.Contains(t); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name) continue;
                    var ps = mi.GetParameters();
                    if (ps.Length == 0) return Invoke(mi, target, null);
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        return Invoke(mi, target, new[] { value });
                }
            }
            return null;
        }

        /// <summary>SendMessage: calls the method if the component has it; a returned IEnumerator runs as a coroutine.</summary>
        internal static bool CallMessage(Component c, string name, object value)
        {
            for (var t = c.GetType(); t != null && !s_EngineBases.Contains(t); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name) continue;
                    var ps = mi.GetParameters();
                    object r;
                    if (ps.Length == 0) r = Invoke(mi, c, null);
                    else if (ps.Length == 1) r = Invoke(mi, c, new[] { value });
                    else continue;
                    var e = r as IEnumerator;
                    if (e != null && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Scheduler.Start(mb, e, name);
                    return true;
                }
            }
            return false;
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.m_GameObject;
            if (go == null || !go.activeInHierarchy) return;
            AwakeAndEnable(c);
        }

        private static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed || c is Transform) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
            }
            var b = c as Behaviour;
            if (b != null && b.m_Enabled && !b.m_EnabledCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_EnabledCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled)
            {
                if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
                if (!b.m_EnabledCalled && b.m_Enabled) { b.m_EnabledCalled = true; Call(b, "OnEnable"); }
            }
            else if (b.m_EnabledCalled)
            {
                b.m_EnabledCalled = false;
                Call(b, "OnDisable");
            }
        }

        /// <summary>After SetActive / SetParent: activates or deactivates the subtree when activeInHierarchy changed.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                AwakeAndEnable(c);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                var b = c as Behaviour;
                if (b != null && b.m_EnabledCalled)
                {
                    b.m_EnabledCalled = false;
                    Call(b, "OnDisable");
                }
                if (c is MonoBehaviour mb) Scheduler.StopAll(mb);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        /// <summary>Destroys now: OnDisable for the enabled, OnDestroy for the awoken, children too; the object then equals null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                var p = go.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                return;
            }
            var c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                var b = c as Behaviour;
                if (b != null && b.m_EnabledCalled) { b.m_EnabledCalled = false; Call(b, "OnDisable"); }
                if (c is MonoBehaviour mb) { Scheduler.StopAll(mb); Scheduler.CancelInvoke(mb, null); }
                if (c.m_Awoken) Call(c, "OnDestroy");
                c.m_Destroyed = true;
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                return;
            }
            // Only OnDestroy is sent to a ScriptableObject here, unlike Unity, which also calls
            // its OnDisable before destroying it.
            if (obj is ScriptableObject) Call(obj, "OnDestroy");
            obj.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) { Scheduler.StopAll(mb); Scheduler.CancelInvoke(mb, null); }
                if (c.m_Awoken && !c.m_Destroyed) Call(c, "OnDestroy");
            }
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            foreach (var child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            Engine.Unregister(go);
        }
    }
}
