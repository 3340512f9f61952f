// Stand-in for Unity's Resources (Unity engine): data assets read from Resources/<name>.json next to the build, art as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Load&lt;T&gt;(path): a ScriptableObject is read from &lt;AppContext.BaseDirectory&gt;/Resources/&lt;path&gt;.json
    /// (fields as Unity serializes them; an asset reference is written as its name and loads as a
    /// blank placeholder); a TextAsset from Resources/&lt;path&gt;.txt/.json/.bytes/...; art and
    /// prefabs load as blank placeholders. A missing data file gives null. Loads are cached until Engine.Reset.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".tsv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        /// <summary>Folder the data files are read from (default: Resources next to the build).</summary>
        public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>A reset is a new run: the loaded assets are gone, so the game's cached references to them read as null.</summary>
        internal static void ClearCache()
        {
            foreach (var asset in s_Cache.Values) if (!ReferenceEquals(asset, null)) asset.m_Destroyed = true;
            s_Cache.Clear();
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/');
            var key = systemTypeInstance.FullName + "|" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && !Object.IsNull(cached)) return cached;
            var o = LoadUncached(path, systemTypeInstance);
            if (!Object.IsNull(o)) s_Cache[key] = o;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            var dir = Path.Combine(DataFolder, path ?? string.Empty);
            if (Directory.Exists(dir))
            {
                foreach (var f in Directory.GetFiles(dir))
                {
                    var rel = Path.Combine(path ?? string.Empty, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/');
                    var o = Load<T>(rel);
                    if (o != null) list.Add(o);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// The returned operation is already complete and nothing is freed. In Unity the unloading
        /// runs asynchronously, and the operation finishes later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new DoneOperation(); }
        /// <summary>
        /// This does nothing here, whereas Unity unloads the given asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        private sealed class DoneOperation : AsyncOperation
        {
            public DoneOperation() { SetDone(); }
        }

        private static string LastSegment(string path)
        {
            var i = path.LastIndexOf('/');
            return i >= 0 ? path.Substring(i + 1) : path;
        }

        private static Object LoadUncached(string path, Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var file = Path.Combine(DataFolder, path + ".json");
                if (!File.Exists(file)) return null;
                return ReadScriptableObject(File.ReadAllText(file), type, LastSegment(path));
            }
            if (type == typeof(TextAsset))
            {
                foreach (var ext in s_TextExtensions)
                {
                    var file = Path.Combine(DataFolder, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = LastSegment(path), m_Bytes = File.ReadAllBytes(file) };
                }
                return null;
            }
            if (type == typeof(Object))
            {
                var file = Path.Combine(DataFolder, path + ".json");
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = LastSegment(path) };
                // A path with no data file gives a blank prefab asset here rather than null, and
                // the art case below likewise always gives a blank. Unity's Load returns null when
                // no asset exists at the path.
                return Placeholders.NewPrefabAsset(LastSegment(path));
            }
            return Blank(type, LastSegment(path));
        }

        /// <summary>A blank asset of the type: a prefab asset for GameObjects and components, an empty instance for art.</summary>
        internal static Object Blank(Type type, string n)
        {
            if (type == typeof(GameObject)) return Placeholders.NewPrefabAsset(n);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = Placeholders.NewPrefabAsset(n);
                return typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                if (so != null) so.name = n;
                return so;
            }
            if (type.IsAbstract || type == typeof(Object)) return null;
            var o = (Object)SerializationRules.NewInstance(type);
            o.name = n;
            return o;
        }

        /// <summary>Reads a ScriptableObject of the type from JSON into a new instance.</summary>
        public static ScriptableObject ReadScriptableObject(string json, Type type, string assetName)
        {
            var so = ScriptableObject.CreateInstance(type);
            if (so == null) return null;
            so.name = assetName ?? string.Empty;
            JsonConvert.PopulateObject(json, so, Settings);
            Placeholders.FillData(so);
            return so;
        }

        private static JsonSerializerSettings s_Settings;
        internal static JsonSerializerSettings Settings
        {
            get
            {
                if (s_Settings == null)
                {
                    s_Settings = new JsonSerializerSettings
                    {
                        ContractResolver = new UnityFieldsResolver(),
                        ObjectCreationHandling = ObjectCreationHandling.Replace,
                        MissingMemberHandling = MissingMemberHandling.Ignore,
                    };
                    s_Settings.Converters.Add(new AssetReferenceConverter());
                }
                return s_Settings;
            }
        }

        /// <summary>Reads and writes the fields Unity serializes (public or [SerializeField]), not properties.</summary>
        private sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (objectType.Namespace != null && objectType.Namespace.StartsWith("System")) return base.GetSerializableMembers(objectType);
                if (objectType.IsDefined(typeof(JsonObjectAttribute), false)) return base.GetSerializableMembers(objectType);
                var list = new List<MemberInfo>();
                foreach (var f in SerializationRules.SerializedFields(objectType)) list.Add(f);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo && !member.DeclaringType.IsDefined(typeof(JsonObjectAttribute), false))
                {
                    p.Readable = true;
                    p.Writable = true;
                }
                return p;
            }
        }

        /// <summary>An asset reference (a UnityEngine.Object-typed member) is written as the asset's name and read as a blank placeholder.</summary>
        private sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined) return null;
                if (token.Type == JTokenType.String)
                {
                    var n = (string)token;
                    if (string.IsNullOrEmpty(n)) return null;
                    return Blank(objectType, n);
                }
                if (token.Type == JTokenType.Object && typeof(ScriptableObject).IsAssignableFrom(objectType))
                    return ReadScriptableObject(token.ToString(), objectType, (string)token["name"]);
                if (token.Type == JTokenType.Object) return Blank(objectType, (string)token["name"] ?? objectType.Name);
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as Object;
                if (Object.IsNull(o)) writer.WriteNull();
                else writer.WriteValue(o.name);
            }
        }
    }
}
