// Stand-in for Unity's scene/prefab serialization (Unity engine): blank placeholders for unset serialized references, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Which fields Unity would serialize (public or [SerializeField], not static, readonly or [NonSerialized]).</summary>
    internal static class SerializationRules
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_Copied = new Dictionary<Type, FieldInfo[]>();
        private static readonly HashSet<Type> s_EngineBases = new HashSet<Type>
        {
            typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(ScriptableObject), typeof(Transform), typeof(RectTransform)
        };

        internal static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            // Only the field's modifiers are checked, not its type. A public Dictionary field or a
            // multidimensional array field therefore counts as serialized here, and Resources'
            // JSON reading fills it, although Unity serializes neither.
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static List<Type> Chain(Type t)
        {
            var chain = new List<Type>();
            for (var x = t; x != null && !s_EngineBases.Contains(x); x = x.BaseType) chain.Insert(0, x);
            return chain;
        }

        /// <summary>Serialized fields of a type, base classes first (their private ones included).</summary>
        internal static FieldInfo[] SerializedFields(Type t)
        {
            FieldInfo[] r;
            if (s_Serialized.TryGetValue(t, out r)) return r;
            var list = new List<FieldInfo>();
            foreach (var x in Chain(t))
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) list.Add(f);
            r = list.ToArray();
            s_Serialized[t] = r;
            return r;
        }

        /// <summary>Fields Instantiate copies: the serialized ones; for the stand-ins' own components, all their state.</summary>
        internal static FieldInfo[] CopiedFields(Type t)
        {
            FieldInfo[] r;
            if (s_Copied.TryGetValue(t, out r)) return r;
            var list = new List<FieldInfo>();
            foreach (var x in Chain(t))
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsStub(x)) { if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f); }
                    else if (IsSerialized(f)) list.Add(f);
                }
            r = list.ToArray();
            s_Copied[t] = r;
            return r;
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>A plain [Serializable] class Unity would store by value.</summary>
        internal static bool IsDataClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || !t.IsDefined(typeof(SerializableAttribute), false) || t == typeof(string) || t.IsArray) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsGenericType && !IsList(t)) return false;
            return !IsList(t);
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }

    /// <summary>
    /// Gives each null serialized reference a blank placeholder named after the field, as if the
    /// scene had one: a component field gets a child GameObject holding that component (a field
    /// named *prefab* gets a prefab asset outside the scene), a GameObject/Transform field gets a
    /// child GameObject, art (Sprite, AudioClip, Material...) gets a blank instance. Null strings
    /// become "", null lists/arrays become empty, null [Serializable] data gets an instance.
    /// Public fields whose type is one of the game's own components are left alone (the game
    /// sets those at run time); [SerializeField] ones always get a placeholder. A field whose type
    /// the component requires ([RequireComponent]) holds the object's own one. Depth is bounded.
    /// </summary>
    internal static class Placeholders
    {
        public const int MaxDepth = 6;
        /// <summary>
        /// Nested [Serializable] data and list or array elements are filled at most four levels
        /// down. Unity's own serializer goes ten levels deep.
        /// </summary>
        private const int MaxNest = 4;

        internal static void Fill(Component c)
        {
            var go = c.m_GameObject;
            // A field of a type that the component requires holds the object's own component (AddComponent has added it).
            foreach (RequireComponent req in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var f in SerializationRules.SerializedFields(c.GetType()))
                    if (ReferenceEquals(f.GetValue(c), null) && Array.Exists(new[] { req.m_Type0, req.m_Type1, req.m_Type2 }, t => t != null && f.FieldType.IsAssignableFrom(t)))
                        f.SetValue(c, go.GetComponent(f.FieldType));
            FillFields(c, c.GetType(), go, go.m_PlaceholderDepth, 0, true);
        }

        internal static void FillData(object data)
        {
            FillFields(data, data.GetType(), null, MaxDepth, 0, false);
        }

        private static bool WantsPlaceholder(FieldInfo f)
        {
            if (f.IsDefined(typeof(HideInInspector), true)) return false;
            if (f.IsDefined(typeof(SerializeField), true)) return true;
            if (SerializationRules.IsStub(f.FieldType)) return true;
            return IsPrefabName(f.Name);
        }

        private static bool IsPrefabName(string n) { return n.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0; }

        private static void FillFields(object target, Type type, GameObject holder, int depth, int nest, bool allowObjects)
        {
            foreach (var f in SerializationRules.SerializedFields(type))
            {
                var ft = f.FieldType;
                object v;
                try { v = f.GetValue(target); } catch { continue; }
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (!ReferenceEquals(v, null) || !allowObjects || !WantsPlaceholder(f)) continue;
                    // In Unity an unassigned reference simply stays null. Here it gets a blank
                    // object instead, so the game's null checks on such a field see a live object.
                    var ph = Make(ft, f.Name, holder, depth);
                    if (!ReferenceEquals(ph, null)) f.SetValue(target, ph);
                }
                else if (ft == typeof(string))
                {
                    if (v == null) f.SetValue(target, string.Empty);
                }
                else if (ft.IsArray)
                {
                    if (v == null && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (v != null && nest < MaxNest) FillElements((IEnumerable)v, nest);
                }
                else if (SerializationRules.IsList(ft))
                {
                    if (v == null) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (nest < MaxNest) FillElements((IEnumerable)v, nest);
                }
                else if (SerializationRules.IsDataClass(ft) && nest < MaxNest)
                {
                    if (v == null)
                    {
                        try { v = SerializationRules.NewInstance(ft); } catch { continue; }
                        f.SetValue(target, v);
                    }
                    FillFields(v, v.GetType(), holder, depth, nest + 1, allowObjects);
                }
            }
        }

        private static void FillElements(IEnumerable items, int nest)
        {
            foreach (var item in items)
                if (item != null && SerializationRules.IsDataClass(item.GetType()))
                    FillFields(item, item.GetType(), null, MaxDepth, nest + 1, false);
        }

        /// <summary>A blank object of the type, named n; scene objects go under holder.</summary>
        internal static Object Make(Type type, string n, GameObject holder, int depth)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (holder == null || depth + 1 > MaxDepth) return null;
                if (type.IsAbstract || type.IsInterface || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
                var go = NewPlaceholderObject(n, depth + 1);
                if (IsPrefabName(n)) go.m_IsAsset = true;
                else go.m_Transform.SetParent(holder.m_Transform, false);
                if (type == typeof(GameObject)) return go;
                if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
                return go.AddComponent(type);
            }
            return Resources.Blank(type, n);
        }

        internal static GameObject NewPlaceholderObject(string n, int depth)
        {
            var go = new GameObject(n);
            go.m_IsPlaceholder = true;
            go.m_PlaceholderDepth = depth;
            return go;
        }

        /// <summary>A prefab asset nobody drew (Resources.Load of a GameObject or component).</summary>
        internal static GameObject NewPrefabAsset(string n)
        {
            var go = NewPlaceholderObject(n, 1);
            go.m_IsAsset = true;
            return go;
        }
    }

    /// <summary>Instantiate: copies a GameObject with its children and components; references into the copied hierarchy point to the copies.</summary>
    internal static class Cloner
    {
        private static readonly object Skip = new object();
        private const int MaxNest = 10;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcRoot == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var dstRoot = CloneTree(srcRoot, map);
            dstRoot.name = srcRoot.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
            {
                var sc = pair.Key as Component;
                if (sc == null || sc is Transform) continue;
                CopyFields(sc, pair.Value, map);
            }

            var t = dstRoot.m_Transform;
            dstRoot.m_IsAsset = false;
            if (parent != null && !Object.IsNull(parent))
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                // Only the world position and rotation are carried over. Unity's
                // worldPositionStays also preserves the world scale, which this code does not
                // adjust.
                if (worldPositionStays && position == null)
                {
                    var st = srcRoot.m_Transform;
                    t.position = st.position;
                    t.rotation = st.rotation;
                }
            }
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;

            Lifecycle.ActiveChanged(dstRoot, false);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            dst.m_IsPlaceholder = src.m_IsPlaceholder;
            dst.m_PlaceholderDepth = src.m_PlaceholderDepth;
            dst.m_Transform.CopyFrom(src.m_Transform);
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)SerializationRules.NewInstance(c.GetType());
                nc.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                dst.m_Components.Add(nc);
                Engine.RegisterComponent(nc);
                map[c] = nc;
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                if (child.gameObject.m_Destroyed) continue;
                var dc = CloneTree(child.gameObject, map);
                dc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(dc.m_Transform);
            }
            return dst;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializationRules.CopiedFields(src.GetType()))
            {
                bool full = SerializationRules.IsStub(f.DeclaringType);
                var v = CopyValue(f.GetValue(src), f.FieldType, map, full, 0);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        private static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, bool full, int nest)
        {
            if (v == null) return null;
            var o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            var t = v.GetType();
            if (v is string || t.IsPrimitive || t.IsEnum) return v;
            if (v is Delegate) return Skip;
            if (t.IsValueType) return v;
            if (nest > MaxNest) return Skip;
            if (!full && (declared.IsInterface || declared == typeof(object))) return Skip;
            if (t.IsArray)
            {
                var arr = (Array)v;
                var et = t.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et) || arr.Rank != 1) return full ? v : Skip;
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    var e = CopyValue(arr.GetValue(i), et, map, false, nest + 1);
                    na.SetValue(ReferenceEquals(e, Skip) ? null : e, i);
                }
                return na;
            }
            if (SerializationRules.IsList(t))
            {
                var et = t.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(et)) return Skip;
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                {
                    var e = CopyValue(item, et, map, false, nest + 1);
                    nl.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return nl;
            }
            // [Serializable] data, and the stand-ins' own helper objects (UnityEvent...), are copied
            // by value: a new instance with the serialized fields (run-time listeners are not).
            if (SerializationRules.IsDataClass(t) || (SerializationRules.IsStub(t) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
            {
                object copy;
                try { copy = SerializationRules.NewInstance(t); } catch { return full ? v : Skip; }
                foreach (var f in SerializationRules.SerializedFields(t))
                {
                    var e = CopyValue(f.GetValue(v), f.FieldType, map, false, nest + 1);
                    if (!ReferenceEquals(e, Skip)) f.SetValue(copy, e);
                }
                return copy;
            }
            if (full && v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry de in dict)
                {
                    var k = CopyValue(de.Key, typeof(object), map, true, nest + 1);
                    var val = CopyValue(de.Value, typeof(object), map, true, nest + 1);
                    nd[ReferenceEquals(k, Skip) ? de.Key : k] = ReferenceEquals(val, Skip) ? null : val;
                }
                return nd;
            }
            return full ? v : Skip;
        }

        private static Object CloneAsset(Object original)
        {
            if (original is ScriptableObject)
            {
                var so = (ScriptableObject)SerializationRules.NewInstance(original.GetType());
                CopyFields(original, so, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
                so.name = original.name + "(Clone)";
                Lifecycle.Call(so, "Awake");
                Lifecycle.Call(so, "OnEnable");
                return so;
            }
            var copy = original.CloneShallow();
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
