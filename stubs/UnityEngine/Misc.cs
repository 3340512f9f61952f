// Stand-in for Unity's rendering, audio, asset and platform types (Unity engine): Camera, Canvas, CanvasGroup, SpriteRenderer, AudioSource, Animation, Sprite, Texture2D, Material, TextAsset, WWW, Social, TouchScreenKeyboard.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>An orthographic camera at its transform's position; screen (0,0) is bottom-left.</summary>
    public class Camera : Behaviour
    {
        private static Camera s_Main;

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public int cullingMask { get; set; } = -1;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>The enabled camera tagged MainCamera (else any camera); one is made when the scene has none.</summary>
        public static Camera main
        {
            get
            {
                if (s_Main != null && s_Main.isActiveAndEnabled) return s_Main;
                Camera any = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) { s_Main = c; return c; }
                    if (any == null) any = c;
                }
                if (any != null) { s_Main = any; return any; }
                var go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                go.transform.position = new Vector3(0f, 0f, -10f);
                s_Main = go.AddComponent<Camera>();
                return s_Main;
            }
        }

        /// <summary>
        /// Unity gives the camera rendering at that moment, or null. This stub always gives main.
        /// </summary>
        public static Camera current { get { return main; } }

        internal static void ResetMain() { s_Main = null; }

        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        /// <summary>
        /// The stub treats every camera as orthographic and unrotated, ignoring the orthographic
        /// flag, fieldOfView and rotation. Unity projects through the camera's real projection. For
        /// example, with orthographicSize 5 and a 1000-pixel-high screen, one pixel is 0.01 units.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * u, p.y + (position.y - Screen.height / 2f) * u, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((position.x - p.x) / u + Screen.width / 2f, (position.y - p.y) / u + Screen.height / 2f, position.z - p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
        public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z); }
        public Vector3 WorldToViewportPoint(Vector3 position) { return ScreenToViewportPoint(WorldToScreenPoint(position)); }
        public Vector3 ViewportToWorldPoint(Vector3 position) { return ScreenToWorldPoint(ViewportToScreenPoint(position)); }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas { get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { Canvas r = this; for (var t = transform.parent; t != null; t = t.parent) { var c = t.gameObject.FindComponent(typeof(Canvas)) as Canvas; if (c != null) r = c; } return r; } }
        /// <summary>
        /// Empty here, while Unity rebuilds canvas layout and geometry when this is called.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Renderer : Component
    {
        private Material m_Material;
        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// Unity's material getter makes a per-renderer copy of the shared material. Here, material
        /// and sharedMaterial get and set the same single instance.
        /// </summary>
        public Material material
        {
            get { if (m_Material == null) m_Material = new Material((Shader)null) { name = "Default-Material" }; return m_Material; }
            set { m_Material = value; }
        }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteDrawMode drawMode { get; set; }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>Length in seconds (a blank clip lasts 1 s).</summary>
        public float length { get; set; } = 1f;
        public int samples { get { return (int)(length * frequency); } }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
    }

    /// <summary>Plays nothing; isPlaying follows Play/Stop/Pause and the clip's length in simulated time.</summary>
    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_StartedAt;
        private float m_Offset;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (loop || clip == null) return m_Playing && (loop || clip != null);
                if (Time.time - m_StartedAt + m_Offset >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }

        public float time
        {
            get { return m_Playing ? Time.time - m_StartedAt + m_Offset : m_Offset; }
            set { m_Offset = value; m_StartedAt = Time.time; }
        }

        public void Play() { if (!m_Playing) m_StartedAt = Time.time; m_Playing = true; }
        /// <summary>
        /// The delay is ignored in this stub, so playback starts at once, unlike Unity.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        /// <summary>
        /// This stub plays nothing and leaves isPlaying unchanged, unlike Unity, which plays the
        /// clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_Playing = false; m_Offset = 0f; }
        public void Pause() { if (m_Playing) { m_Offset = time; m_Playing = false; } }
        public void UnPause() { if (!m_Playing) { m_StartedAt = Time.time; m_Playing = true; } }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationClip : Object
    {
        /// <summary>Length in seconds (a blank clip lasts 1 s).</summary>
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    /// <summary>Legacy animation player: isPlaying lasts the played clip's length in simulated time.</summary>
    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        private AnimationClip m_Playing;
        private float m_StartedAt;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public bool isPlaying
        {
            get
            {
                if (m_Playing == null) return false;
                if (wrapMode == WrapMode.Loop || m_Playing.wrapMode == WrapMode.Loop) return true;
                if (Time.time - m_StartedAt >= m_Playing.length) m_Playing = null;
                return m_Playing != null;
            }
        }

        public bool Play() { return Play(clip); }
        public bool Play(PlayMode mode) { return Play(clip); }
        public bool Play(string animation)
        {
            AnimationClip c;
            if (!m_Clips.TryGetValue(animation, out c)) c = clip != null && clip.name == animation ? clip : null;
            return Play(c);
        }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }

        private bool Play(AnimationClip c)
        {
            if (c == null) return false;
            m_Playing = c;
            m_StartedAt = Time.time;
            return true;
        }

        public bool IsPlaying(string name) { return isPlaying && m_Playing.name == name; }
        public void Stop() { m_Playing = null; }
        public void Stop(string name) { if (m_Playing != null && m_Playing.name == name) m_Playing = null; }
        public void AddClip(AnimationClip c, string newName) { if (c != null) m_Clips[newName] = c; }
        public void RemoveClip(string name) { m_Clips.Remove(name); }
        public AnimationClip GetClip(string name) { AnimationClip c; return m_Clips.TryGetValue(name, out c) ? c : null; }
        public int GetClipCount() { return m_Clips.Count; }
        public void Rewind() { m_StartedAt = Time.time; }
        public void Sample() { }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
        /// <summary>
        /// IDs come from the string hash, so two names could share an ID. Unity gives each property
        /// name its own ID.
        /// </summary>
        public static int PropertyToID(string name) { return name == null ? 0 : name.GetHashCode(); }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { if (source != null) { shader = source.shader; color = source.color; foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value; } }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 2000;

        public void SetFloat(string name, float value) { m_Props[name] = value; }
        public float GetFloat(string name) { object v; return m_Props.TryGetValue(name, out v) && v is float f ? f : 0f; }
        public void SetInt(string name, int value) { m_Props[name] = value; }
        public int GetInt(string name) { object v; return m_Props.TryGetValue(name, out v) && v is int i ? i : 0; }
        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public Color GetColor(string name) { object v; return m_Props.TryGetValue(name, out v) && v is Color c ? c : Color.white; }
        public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public bool HasProperty(string name) { return m_Props.ContainsKey(name); }
        public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST_Offset"] = value; }
        public Vector2 GetTextureOffset(string name) { object v; return m_Props.TryGetValue(name + "_ST_Offset", out v) && v is Vector2 o ? o : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) { m_Props[name + "_ST_Scale"] = value; }
        public Vector2 GetTextureScale(string name) { object v; return m_Props.TryGetValue(name + "_ST_Scale", out v) && v is Vector2 o ? o : Vector2.one; }
        /// <summary>
        /// Keywords are not recorded in this stub, unlike Unity, where they show in shaderKeywords.
        /// </summary>
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 100;
        public virtual int height { get; set; } = 100;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipmap arguments are ignored, so format stays RGBA32.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        /// <summary>
        /// Returns true for any non-empty array without decoding it, and width and height stay
        /// unchanged. Unity decodes the image and resizes the texture.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public void Apply() { }
        public void SetPixel(int x, int y, Color color) { }
        /// <summary>
        /// Always returns clear, and SetPixel stores nothing, unlike Unity's pixel storage.
        /// </summary>
        public Color GetPixel(int x, int y) { return Color.clear; }
        public byte[] EncodeToPNG() { return new byte[0]; }
        /// <summary>
        /// A new 4x4 texture is returned on each call, while Unity returns one shared texture.
        /// </summary>
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4) { name = "white" }; } }
    }

    /// <summary>A sprite with a rectangle of its texture; blank sprites are 100x100.</summary>
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
        private Vector2 m_Pivot = new Vector2(50f, 50f);
        private float m_PixelsPerUnit = 100f;

        public Texture2D texture { get { if (m_Texture == null) m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height) { name = name }; return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
        public Vector4 border { get { return Vector4.zero; } }
        /// <summary>
        /// The bounds are centred at zero whatever the pivot. In Unity the centre shifts with the
        /// pivot.
        /// </summary>
        public Bounds bounds { get { var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f); return new Bounds(Vector3.zero, size); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : string.Empty
            };
        }
    }

    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p) { var a = min; var b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;
        internal byte[] m_Bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Text = text ?? string.Empty; }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes ?? Encoding.UTF8.GetBytes(m_Text); } }
        public override string ToString() { return m_Text; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; } = 14;
        public bool dynamic { get { return true; } }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        /// <summary>
        /// A no-op here, while Unity computes bounds from the vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    /// <summary>No network here: a request ends at once with an error and no data.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { this.url = url; Debug.Log("WWW " + url + " (stand-in: no network)"); }
        public WWW(string url, WWWForm form) : this(url) { }
        public WWW(string url, byte[] postData) : this(url) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url) { }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return "Stand-in: no network"; } }
        public string text { get { return string.Empty; } }
        public byte[] bytes { get { return new byte[0]; } }
        public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }
        public Texture2D texture { get { return new Texture2D(1, 1) { name = url }; } }
        public Texture2D textureNonReadable { get { return texture; } }
        public void LoadImageIntoTexture(Texture2D tex) { }
        public override bool keepWaiting { get { return false; } }
        public void Dispose() { }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? string.Empty); }
    }

    public class WWWForm
    {
        private readonly Dictionary<string, string> m_Fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { m_Fields[fieldName] = value; }
        public void AddField(string fieldName, int i) { m_Fields[fieldName] = i.ToString(); }
        public void AddBinaryData(string fieldName, byte[] contents) { m_Fields[fieldName] = Convert.ToBase64String(contents ?? new byte[0]); }
        public Dictionary<string, string> headers { get { return new Dictionary<string, string>(); } }
        /// <summary>
        /// Fields, including binary ones turned into Base64, are joined as URL-encoded pairs. Unity
        /// sends multipart data when binary data is added. The headers property stays empty here.
        /// </summary>
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var kv in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value ?? string.Empty));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    /// <summary>The on-screen keyboard: never shown here (visible is settable for tests).</summary>
    public class TouchScreenKeyboard
    {
        public static bool visible { get; set; }
        public static bool hideInput { get; set; }
        /// <summary>The keyboard's screen area: empty while hidden, the lower third of the screen while visible.</summary>
        public static Rect area { get { return visible ? new Rect(0f, 0f, Screen.width, Screen.height / 3f) : new Rect(0f, 0f, 0f, 0f); } }
        public static bool isSupported { get { return true; } }
        public string text { get; set; }
        public bool active { get; set; }
        /// <summary>
        /// Always true, unlike Unity, where it stays false until the user finishes typing.
        /// </summary>
        public bool done { get { return true; } }
        public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard { text = text }; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text); }
    }

    /// <summary>The platform's social service: a local user that signs in at once.</summary>
    public static class Social
    {
        private static SocialPlatforms.ISocialPlatform s_Active;

        public static SocialPlatforms.ISocialPlatform Active
        {
            get { if (s_Active == null) s_Active = new SocialPlatforms.Local(); return s_Active; }
            set { s_Active = value; }
        }

        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    using System;

    public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void Authenticate(ILocalUser user, Action<bool, string> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>A local user that authenticates at once.</summary>
    public class LocalUser : ILocalUser
    {
        public string userName { get; set; } = "Player";
        public string id { get; set; } = "local-0001";
        public bool isFriend { get { return false; } }
        public UserState state { get { return UserState.Online; } }
        public Texture2D image { get { return null; } }
        public bool authenticated { get; set; }
        public bool underage { get { return false; } }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        public void Authenticate(Action<bool, string> callback) { authenticated = true; callback?.Invoke(true, null); }
        public void LoadFriends(Action<bool> callback) { callback?.Invoke(true); }
    }

    public class Local : ISocialPlatform
    {
        private readonly LocalUser m_User = new LocalUser();
        public ILocalUser localUser { get { return m_User; } }
        public void Authenticate(ILocalUser user, Action<bool> callback) { user.Authenticate(callback); }
        public void Authenticate(ILocalUser user, Action<bool, string> callback) { user.Authenticate(callback); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(true); }
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(true); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    /// <summary>Groups renderers for sorting; here it only holds its sorting values.</summary>
    public sealed class SortingGroup : Behaviour
    {
        /// <summary>
        /// Only the values are held, and no renderer sorting is done.
        /// </summary>
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }
}
