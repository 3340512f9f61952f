// Stand-in for Unity's GameObject (Unity engine): a named holder of components and children, with active state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal RectTransform m_Transform;
        internal bool m_ActiveSelf = true;
        /// <summary>Blank placeholder (a field's default object or a prefab nobody drew): GetComponent adds what it is asked for.</summary>
        internal bool m_IsPlaceholder;
        /// <summary>Root of a prefab asset: not in the scene, so its components get no Awake/Update until instantiated.</summary>
        internal bool m_IsAsset;
        internal int m_PlaceholderDepth;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, where a plain GameObject has a
            // Transform and only UI objects have a RectTransform.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                var p = m_Transform.m_Parent;
                return p == null ? !m_IsAsset : p.gameObject.activeInHierarchy;
            }
        }

        internal bool IsInAsset
        {
            get
            {
                Transform t = m_Transform;
                while (t.m_Parent != null) t = t.m_Parent;
                return t.gameObject.m_IsAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Lifecycle.ActiveChanged(this, was);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType.FullName);
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (rt != null && !rt.IsAbstract && FindComponent(rt) == null) AddComponent(rt);
                }
            }
            var comp = (Component)Activator.CreateInstance(componentType, true);
            comp.m_GameObject = this;
            m_Components.Add(comp);
            Engine.RegisterComponent(comp);
            Placeholders.Fill(comp);
            Lifecycle.ComponentAdded(comp);
            return comp;
        }

        internal Component FindComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        internal Component FindOrAddPlaceholder(Type type)
        {
            var c = FindComponent(type);
            // On a placeholder object, a missing concrete component is created and returned.
            // Unity's GetComponent and its variants never add a component and give null instead.
            if (c == null && m_IsPlaceholder && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                c = AddComponent(type);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)FindOrAddPlaceholder(typeof(T)); }
        public Component GetComponent(Type type) { return FindOrAddPlaceholder(type); }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = SearchDown(this, type, includeInactive);
            if (found == null && m_IsPlaceholder) found = FindOrAddPlaceholder(type);
            return found;
        }

        private static Component SearchDown(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.IsInAsset) return null;
            var c = go.FindComponent(type);
            if (c != null) return c;
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                c = SearchDown(child.gameObject, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectDown(this, includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectDown(this, includeInactive, result);
        }

        private static void CollectDown<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.IsInAsset) return;
            foreach (var c in go.m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
            foreach (var child in go.m_Transform.m_Children.ToArray()) CollectDown(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            Transform t = m_Transform;
            while (t != null)
            {
                // The walk up does not skip inactive objects, unlike Unity's GetComponentInParent
                // without includeInactive, which passes over them.
                var c = t.gameObject.FindComponent(type);
                if (c != null) return c;
                t = t.m_Parent;
            }
            return m_IsPlaceholder ? FindOrAddPlaceholder(type) : null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.IsInAsset) continue;
                foreach (var c in t.gameObject.m_Components) if (!c.m_Destroyed && c is T x) list.Add(x);
            }
            return list.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>Calls the named method (public or not) on every MonoBehaviour of this object, as Unity does.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (var c in m_Components.ToArray())
                {
                    if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
                    if (Lifecycle.CallMessage(c, methodName, value)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            // The options argument is ignored and DontRequireReceiver is always passed, so no
            // error is logged when nothing in the hierarchy receives the message, unlike Unity
            // with RequireReceiver.
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (var child in m_Transform.m_Children.ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        // ---- finds ----
        /// <summary>Finds an active object by name, or by a path "a/b/c" from a root.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                var path = name.TrimStart('/');
                var first = path.Split('/')[0];
                foreach (var root in Engine.RootObjects())
                {
                    if (root.name != first || !root.activeInHierarchy) continue;
                    if (first == path) return root;
                    var t = root.transform.Find(path.Substring(first.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in Engine.AllGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just gives no match here, unlike Unity, which throws.
            foreach (var go in Engine.AllGameObjects())
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.AllGameObjects())
                if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
