// Stand-in for the Unity engine's rendering components: Renderer, SpriteRenderer, LineRenderer, ParticleSystem, TextMesh,
// Canvas, CanvasGroup, Camera (real orthographic and perspective maths against the fixed Screen), RectTransformUtility,
// LayerMask, Gizmos and the text measurer; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// Checks only enabled and active; Unity instead reports whether any camera currently
        /// renders it, so an off-screen renderer reads true here but false there.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public bool receiveShadows { get; set; }
        [SerializeField] Material m_Material;
        int m_MaterialOwner;
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_MaterialOwner = 0; } }
        // Reading material gives this renderer its own copy, as the engine does.
        public Material material
        {
            get
            {
                if (m_MaterialOwner != GetInstanceID()) { m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material((Shader)null) { name = "Default-Material (Instance)" }; m_MaterialOwner = GetInstanceID(); }
                return m_Material;
            }
            set { m_Material = value; m_MaterialOwner = GetInstanceID(); }
        }
        /// <summary>
        /// Holds at most one material: the getter returns a one-element array and the setter keeps
        /// only the first entry, whereas Unity keeps one material per submesh.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
        public Material[] sharedMaterials { get { return m_Material != null ? new[] { m_Material } : new Material[0]; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }
        /// <summary>
        /// Gives a zero-size box at the transform position, unlike Unity, where bounds enclose the
        /// rendered geometry in world space.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds
        {
            get
            {
                // The box is centred on the transform position and ignores rotation and pivot,
                // whereas Unity's box follows the sprite's pivot and encloses the rotated sprite
                // in world space.
                if (sprite == null) return base.bounds;
                var s = sprite.bounds.size; var l = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x * l.x), Math.Abs(s.y * l.y), Math.Abs(s.z * l.z)));
            }
        }
    }

    public enum LineAlignment { View, TransformZ }
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public LineAlignment alignment { get; set; }
        public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, Math.Max(0, value)); } }
        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i]; }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Length); Array.Copy(m_Positions, positions, n); return n; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool emitting { get; set; } = true;
        /// <summary>
        /// Clears nothing, while Unity removes the trail's existing points.
        /// </summary>
        public void Clear() { }
    }

    // Plays for its duration (1 s unless set) from Play, or from the first look when it plays on awake; loops keep playing until stopped.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public float simulationSpeed { get { return ps.m_Speed; } set { ps.m_Speed = value; } }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_Emission; } set { ps.m_Emission = value; } }
        }
        [SerializeField] float m_Duration = 1f, m_Speed = 1f;
        [SerializeField] bool m_Loop, m_PlayOnAwake = true, m_Emission = true;
        float m_Started = float.NaN;
        bool m_Stopped, m_Paused;
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public float duration { get { return m_Duration; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public int emitted { get; private set; }

        bool Running()
        {
            if (m_Stopped || !gameObject.activeInHierarchy) return false;
            if (float.IsNaN(m_Started)) { if (!m_PlayOnAwake) return false; m_Started = Time.time; }
            return m_Loop || (Time.time - m_Started) * m_Speed < m_Duration;
        }
        IEnumerable<ParticleSystem> Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
        public bool isPlaying { get { return !m_Paused && Running(); } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Paused && !Running(); } }
        public bool isEmitting { get { return isPlaying && m_Emission; } }
        /// <summary>
        /// Stops at the duration instead of wrapping each cycle for looping systems, as Unity does,
        /// and keeps counting while paused, where Unity freezes it.
        /// </summary>
        public float time { get { return float.IsNaN(m_Started) ? 0f : Math.Min(m_Duration, Time.time - m_Started); } }
        /// <summary>
        /// Reports one particle while playing and none otherwise, while Unity counts live
        /// particles; Emit here only adds to emitted.
        /// </summary>
        public int particleCount { get { return isPlaying ? 1 : 0; } }
        public void Play() { Play(true); }
        /// <summary>
        /// Restarts the clock even after Pause, whereas Unity's Play resumes a paused system from
        /// where it stopped.
        /// </summary>
        public void Play(bool withChildren) { foreach (var p in Family(withChildren)) { p.m_Started = Time.time; p.m_Stopped = false; p.m_Paused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var p in Family(withChildren)) { p.m_Stopped = true; p.m_Paused = false; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var p in Family(withChildren)) p.m_Paused = true; }
        /// <summary>
        /// Clear and Simulate leave all state alone, while in Unity they remove particles and
        /// advance the simulation.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { emitted += count; }
        public void Simulate(float t) { }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return Family(withChildren).Any(p => p.Running()); }
    }
    public class ParticleSystemRenderer : Renderer { }

    public enum TextAlignment { Left, Center, Right }
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float offsetZ { get; set; }
        public float tabSize { get; set; } = 4f;
        public bool richText { get; set; } = true;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize, resizeTextMaxSize;
        public bool updateBounds, generateOutOfBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }
    // Measures text as the engine would lay it out, with every character half the font size wide and lines
    // font size times line spacing high; wrapping at the extents' width when the settings wrap.
    public class TextGenerator
    {
        static float Size(TextGenerationSettings s) { return (s.fontSize > 0 ? s.fontSize : 14) * (s.scaleFactor > 0 ? s.scaleFactor : 1f); }
        static string Plain(string t, bool rich) { return rich ? System.Text.RegularExpressions.Regex.Replace(t ?? "", "<[^>]*>", "") : (t ?? ""); }
        public float GetPreferredWidth(string str, TextGenerationSettings s)
        {
            float cw = Size(s) * 0.5f;
            return Plain(str, s.richText).Split('\n').Select(l => l.Length * cw).DefaultIfEmpty(0).Max() / (s.scaleFactor > 0 ? s.scaleFactor : 1f);
        }
        public float GetPreferredHeight(string str, TextGenerationSettings s)
        {
            float size = Size(s), cw = size * 0.5f, width = s.generationExtents.x * (s.scaleFactor > 0 ? s.scaleFactor : 1f);
            int lines = 0;
            foreach (var l in Plain(str, s.richText).Split('\n'))
                lines += s.horizontalOverflow == HorizontalWrapMode.Wrap && width > 0 ? Math.Max(1, (int)Math.Ceiling(l.Length * cw / width)) : 1;
            return lines * size * (s.lineSpacing > 0 ? s.lineSpacing : 1f) / (s.scaleFactor > 0 ? s.scaleFactor : 1f);
        }
        /// <summary>
        /// Lays nothing out, and lineCount stays 1 whatever the text; Unity's Populate builds the
        /// glyph geometry, and its lineCount gives the real number of lines.
        /// </summary>
        public bool Populate(string str, TextGenerationSettings settings) { return true; }
        public int lineCount { get { return 1; } }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { var c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        public static void ForceUpdateCanvases() { }
    }
    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public bool cull { get; set; }
        public void SetAlpha(float alpha) { m_Color = new Color(m_Color.r, m_Color.g, m_Color.b, alpha); }
        public float GetAlpha() { return m_Color.a; }
        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void Clear() { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        static IEnumerable<Camera> Live()
        {
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components) if (c is Camera cam && !cam.destroyed && cam.enabled) yield return cam;
        }
        /// <summary>
        /// Falls back to any live camera when none is tagged MainCamera, whereas Unity returns null
        /// then.
        /// </summary>
        public static Camera main { get { var all = Live().ToArray(); return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault(); } }
        /// <summary>
        /// Always gives main, unlike Unity, where current is the camera rendering at that moment
        /// and is null outside rendering.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Live().ToArray(); } }
        public static int allCamerasCount { get { return Live().Count(); } }
        public static int GetAllCameras(Camera[] cameras) { var all = allCameras; int n = Math.Min(all.Length, cameras.Length); Array.Copy(all, cameras, n); return n; }

        // A 2D game's cameras: orthographic unless set otherwise.
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); } }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public int scaledPixelWidth { get { return pixelWidth; } }
        public int scaledPixelHeight { get { return pixelHeight; } }
        float? m_Aspect;
        public float aspect { get { return m_Aspect ?? (pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f); } set { m_Aspect = value; } }
        public void ResetAspect() { m_Aspect = null; }
        public Texture targetTexture { get; set; }
        public bool allowHDR { get; set; }
        public void Render() { }

        float HalfHeight(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            var local = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f) h = 1e-6f;
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            var origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            var dir = orthographic ? transform.rotation * Vector3.forward : ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f)) - origin;
            return new Ray(origin, dir);
        }
        public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint); }
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos) { return cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward); }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var ray = ScreenPointToRay(cam, screenPoint);
            var n = rect.rotation * Vector3.back;
            float d = Vector3.Dot(n, ray.direction);
            if (Math.Abs(d) < 1e-6f) return false;
            float t = Vector3.Dot(n, rect.position - ray.origin) / d;
            if (t < 0f) return false;
            worldPoint = ray.GetPoint(t);
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var w)) return false;
            localPoint = rect.InverseTransformPoint(w);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
        }
    }

    // Layers 0-5 as the engine names them; the game's own layers in fixed slots from 8; any other name asked for gets the next free slot.
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            string[] game = { "ground", "breakmove", "enemy", "LevelButton", "WorldmapChar" };
            for (int i = 0; i < game.Length; i++) names[8 + i] = game[i];
        }
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }
        public static void SetLayerName(int layer, string name) { names[layer] = name; }
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(names, layerName);
            if (i >= 0) return i;
            // Unity returns -1 for a name no layer carries; here the name claims the first free
            // slot from 8, and later lookups find it.
            for (i = 8; i < 32; i++) if (names[i] == null) { names[i] = layerName; return i; }
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
