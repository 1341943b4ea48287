// Stand-in for the Unity engine's Resources and its plain assets (Texture, Sprite, AudioClip, Material, Font):
// prefabs from a registry of builders that the host fills; ScriptableObjects from the JSON files in 001_HTTP/Resources
// (their serialized fields, [SerializeField] private ones included); TextAssets from .txt; art and sound as blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class Texture : Object { public int width { get; set; } = 1; public int height { get; set; } = 1; }
    public class Texture2D : Texture
    {
        public Texture2D(int w, int h) { width = w; height = h; }
        public Texture2D(int w, int h, TextureFormat f, bool mip) : this(w, h) { format = f; }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        Color[] pixels;
        public Color[] GetPixels(int mip = 0) { return (Color[])(pixels ?? new Color[width * height]).Clone(); }
        public void SetPixels(Color[] c, int mip = 0) { pixels = (Color[])c.Clone(); }
        /// <summary>
        /// Takes the nearest pixel without blending or wrapping and gives clear until SetPixels is
        /// called, where Unity interpolates between neighbouring pixels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            if (pixels == null) return Color.clear;
            int x = Mathf.Clamp((int)(u * width), 0, width - 1), y = Mathf.Clamp((int)(v * height), 0, height - 1);
            return pixels[y * width + x];
        }
        /// <summary>
        /// Decodes nothing and leaves the size unchanged, reporting success for any non-empty data,
        /// while Unity decodes the image and resizes the texture.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        /// <summary>
        /// EncodeToPNG gives an empty array, and SetPixel, Apply and ReadPixels change nothing, so
        /// GetPixels never sees SetPixel writes, unlike Unity.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public void SetPixel(int x, int y, Color c) { }
        public void Apply() { }
        public void ReadPixels(Rect r, int x, int y) { }
    }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; } = new Texture2D(1, 1);
        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(texture.width / 100f, texture.height / 100f, 0)); } }
        /// <summary>
        /// Ignores the rect, pivot and pixels-per-unit; bounds always assume 100 pixels per unit
        /// centred on the origin, where Unity uses the given rect, pivot and scale.
        /// </summary>
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) { return new Sprite { texture = t, name = t != null ? t.name : "sprite" }; }
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu) { return Create(t, r, pivot); }
    }
    public class AudioClip : Object { public float length { get; set; } = 1f; }
    /// <summary>
    /// Returns a shader for any name, where Unity returns null when none is found.
    /// </summary>
    public class Shader : Object { public static Shader Find(string n) { return new Shader { name = n }; } }
    public class Material : Object
    {
        public Material(Shader s) { shader = s; }
        /// <summary>
        /// Copies only shader and colour, while Unity copies every property; SetColor sets color
        /// whatever the property name, and SetFloat is ignored.
        /// </summary>
        public Material(Material m) { shader = m.shader; color = m.color; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public void SetColor(string n, Color c) { color = c; }
        public void SetFloat(string n, float v) { }
        public Texture GetTexture(string n) { return mainTexture; }
    }
    public class Font : Object { }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static string folder;

        public static void RegisterPrefab(string path, Func<GameObject> builder) { prefabBuilders[path] = builder; cache.Remove((path.ToLowerInvariant(), typeof(GameObject))); }
        public static string Folder
        {
            get
            {
                if (folder != null) return folder;
                foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        var p = Path.Combine(d.FullName, "001_HTTP", "Resources");
                        if (Directory.Exists(p)) return folder = p;
                    }
                return folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            }
            set { folder = value; }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// Loads at once before returning, where Unity loads in the background.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        public static Object Load(string path, Type type)
        {
            var key = (path.ToLowerInvariant(), type);
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            Object result = null;
            if (type.IsAssignableFrom(typeof(GameObject)) && prefabBuilders.TryGetValue(path, out var build))
                result = Engine.BuildAsset(build);
            else if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                var file = Path.Combine(Folder, path + ".json");
                if (File.Exists(file)) result = LoadScriptable(file, type);
                else if (type == typeof(Object) && File.Exists(Path.Combine(Folder, path + ".txt"))) result = new TextAsset(File.ReadAllText(Path.Combine(Folder, path + ".txt"))) { name = Path.GetFileName(path) };
            }
            else if (type == typeof(TextAsset))
            {
                foreach (var ext in new[] { ".txt", ".tmx", ".json", ".xml", ".bytes" })
                {
                    var file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file)) { result = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) }; break; }
                }
            }
            else if (type == typeof(Sprite)) result = new Sprite { name = Path.GetFileName(path) };
            else if (type == typeof(Texture2D) || type == typeof(Texture)) result = new Texture2D(1, 1) { name = Path.GetFileName(path) };
            else if (type == typeof(AudioClip)) result = new AudioClip { name = Path.GetFileName(path) };
            if (result == null) return null;
            if (result.name == null) result.name = Path.GetFileName(path);
            return cache[key] = result;
        }

        static Object LoadScriptable(string file, Type type)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            Type t = type;
            if (type == typeof(Object) || type.IsAbstract)
            {
                var tn = (string)json["$type"];
                t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(tn)).FirstOrDefault(x => x != null);
                if (t == null) return null;
            }
            var so = (Object)Activator.CreateInstance(t, true);
            so.name = Path.GetFileNameWithoutExtension(file);
            Fill(so, json);
            foreach (var m in new[] { "Awake", "OnEnable" })
            {
                var mi = Engine.FindMethod(t, m, 0);
                if (mi != null) mi.Invoke(so, null);
            }
            return so;
        }

        public static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly) return false;
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        // Fills an object's serialized fields from a JSON object: by the field's name, or the name without its leading '_', any case.
        public static void Fill(object target, JObject json)
        {
            for (var t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    var tok = json.Properties().FirstOrDefault(p => p.Name == f.Name)?.Value
                           ?? json.Properties().FirstOrDefault(p => string.Equals(p.Name.TrimStart('_'), f.Name.TrimStart('_'), StringComparison.OrdinalIgnoreCase))?.Value;
                    if (tok != null) f.SetValue(target, Convert(tok, f.FieldType));
                }
        }

        public static object Convert(JToken tok, Type type)
        {
            if (tok.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return tok.Type == JTokenType.String ? Load((string)tok, type) : null;
            if (type.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(type, (string)tok, true) : Enum.ToObject(type, (int)tok);
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var items = ((JArray)tok).Select(x => Convert(x, et)).ToArray();
                var arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in (JArray)tok) list.Add(Convert(x, type.GetGenericArguments()[0]));
                return list;
            }
            if (tok is JObject jo && !type.IsPrimitive && type != typeof(string) && type.Namespace != "UnityEngine")
            {
                var o = Activator.CreateInstance(type, true);
                Fill(o, jo);
                return o;
            }
            return tok.ToObject(type);
        }
    }
}
