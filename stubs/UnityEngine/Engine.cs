// Stand-in for the Unity engine's player loop: object registry, MonoBehaviour lifecycle in the engine's order,
// coroutines, Invoke, deferred Destroy, Instantiate, and scene loading. The host calls Engine.Frame() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public enum Phase { Immediate, Update, FixedUpdate, EndOfFrame }
        internal class Invocation { public string method; public float at; public float repeat; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        internal static bool buildingAsset;
        static int suspend;
        static object pendingLevel;
        public static Action FixedStep;
        public static Action FramePump;
        static float fixedAccumulator;

        public static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed && !o.isAsset).ToArray(); }
        internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }

        // Scene building and prefab building: Awake waits until the builder has set the references, as a scene file would.
        public static void BeginBuild() { suspend++; }
        public static void EndBuild() { if (--suspend == 0) FlushAwake(); }
        public static GameObject BuildAsset(Func<GameObject> builder)
        {
            bool was = buildingAsset; buildingAsset = true; suspend++;
            try { return builder(); } finally { buildingAsset = was; suspend--; }
        }

        static void FlushAwake()
        {
            while (pendingAwake.Count > 0)
            {
                var list = pendingAwake.ToArray(); pendingAwake.Clear();
                foreach (var mb in list) if (!mb.destroyed && mb.gameObject.activeInHierarchy) Awaken(mb);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || c.gameObject.isAsset) return;
            if (suspend > 0) { pendingAwake.Add(mb); return; }
            if (c.gameObject.activeInHierarchy) Awaken(mb);
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) CallEnable(mb);
        }
        internal static void CallEnable(MonoBehaviour mb) { if (mb.enabledCalled) return; mb.enabledCalled = true; Call(mb, "OnEnable"); }
        internal static void CallDisable(MonoBehaviour mb) { if (!mb.enabledCalled) return; mb.enabledCalled = false; Call(mb, "OnDisable"); }

        internal static void ActiveChanged(GameObject go, bool now)
        {
            if (go.isAsset) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (now)
                {
                    if (suspend > 0 && !mb.awoken) { if (!pendingAwake.Contains(mb)) pendingAwake.Add(mb); continue; }
                    if (!mb.awoken) Awaken(mb); else if (mb.enabled) CallEnable(mb);
                }
                else
                {
                    if (mb.enabled && mb.awoken) CallDisable(mb);
                    foreach (var co in mb.coroutines.ToArray()) co.Stop();
                }
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelf) ActiveChanged(ch.gameObject, now);
        }

        internal static void ReplaceTransform(GameObject go, Transform t)
        {
            var old = go.transform;
            t._gameObject = go;
            t._parent = old._parent; if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = t;
            t.children.AddRange(old.children); foreach (var c in old.children) c._parent = t;
            t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
            go.components[0] = t;
        }

        // --- reflection helpers
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        public static MethodInfo FindMethod(Type t, string name, int argc)
        {
            var key = (t, name, argc);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var tt = t; tt != null && m == null; tt = tt.BaseType)
                m = tt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                      .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return methodCache[key] = m;
        }
        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        /// <summary>
        /// Any message called here starts a coroutine when it returns an IEnumerator; Unity allows
        /// that for Start but not for Awake, OnEnable or OnDisable.
        /// </summary>
        static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return;
            var r = Invoke(m, mb, null);
            if (r is IEnumerator e && !mb.destroyed) mb.StartCoroutine(e);
        }

        // --- destroy
        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            pendingDestroy.Add((obj, Time.time + t));
        }
        public static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray().Reverse())
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (active && mb.awoken && mb.enabled) CallDisable(mb);
                        if (mb.awoken) Call(mb, "OnDestroy");
                        foreach (var co in mb.coroutines.ToArray()) co.Stop();
                    }
                    c.destroyed = true;
                }
                go.transform._parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // A Transform is kept without a word; Unity also keeps it but logs an error.
                if (c is Transform) return;
                if (c is MonoBehaviour mb)
                {
                    if (mb.gameObject.activeInHierarchy && mb.awoken && mb.enabled) CallDisable(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                    foreach (var co in mb.coroutines.ToArray()) co.Stop();
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // --- Instantiate: copies the tree and its components' fields, pointing references inside the tree at the copies
        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var mc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
                var copy = (Object)mc.Invoke(original, null);
                typeof(Object).GetField("destroyed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, false);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            suspend++;
            GameObject dst;
            bool wasAsset = buildingAsset; buildingAsset = false;
            try
            {
                dst = CopyTree(src, map);
                dst.name = src.name + "(Clone)";
                foreach (var pair in map.ToArray()) if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
                if (parent != null) dst.transform.SetParent(parent, worldStays && pos.HasValue);
                if (pos.HasValue) dst.transform.position = pos.Value;
                if (rot.HasValue) dst.transform.rotation = rot.Value;
            }
            finally { buildingAsset = wasAsset; suspend--; }
            if (suspend == 0) FlushAwake();
            return original is GameObject ? dst : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name);
            map[src] = dst;
            if (src.transform is RectTransform srt) { ReplaceTransform(dst, new RectTransform { anchorMin = srt.anchorMin, anchorMax = srt.anchorMax, pivot = srt.pivot, sizeDelta = srt.sizeDelta }); }
            dst.tag = src.tag; dst.layer = src.layer;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            map[src.transform] = dst.transform;
            if (!src.activeSelf) dst.SetActive(false);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._gameObject = dst;
                dst.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.transform.children)
            {
                var cc = CopyTree(ch.gameObject, map);
                cc.transform._parent = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            foreach (var c in dst.components) ComponentAdded(c);
            return dst;
        }

        // Every field below Component, except MonoBehaviour's own run-time state (its coroutines and invokes).
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            // Private fields are copied too; Unity's Instantiate copies only serialized fields,
            // public or marked SerializeField, so it does not carry other fields' run-time values
            // over.
            for (var t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object || v is string || v.GetType().IsValueType || v is Delegate) return v;
            // An event's listeners and a dictionary's entries are copied, as the engine copies serialized state.
            if (v is Events.UnityEventBase e) return e.Copy();
            if (v is IDictionary && v.GetType().IsGenericType) return Activator.CreateInstance(v.GetType(), v);
            if (v is Array a && a.Rank == 1)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) nl.Add(CopyValue(x, map));
                return nl;
            }
            // Any other object, such as an instance of a plain serializable class, stays shared by
            // original and copy; Unity gives the copy its own instance.
            return v;
        }

        // --- scenes
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        public static int loadedLevel { get; private set; } = -1;
        public static string loadedLevelName { get; private set; } = "";
        public static void RegisterScene(int index, string name, Action build) { scenes[index] = (name, build); }
        internal static void RequestLoad(object level) { pendingLevel = level; }
        public static void LoadNow(object level)
        {
            int idx = level is int i ? i : scenes.FirstOrDefault(s => string.Equals(s.Value.name, (string)level, StringComparison.OrdinalIgnoreCase)).Key;
            if (!scenes.ContainsKey(idx)) { Debug.LogError("Scene '" + level + "' couldn't be loaded"); return; }
            foreach (var go in objects.ToArray()) if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
            loadedLevel = idx; loadedLevelName = scenes[idx].name;
            Time.levelLoadTime = Time.time;
            Console.WriteLine("[scene] loading " + idx + " " + loadedLevelName);
            BeginBuild();
            try { scenes[idx].build(); } finally { EndBuild(); }
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) { var m = FindMethod(mb.GetType(), "OnLevelWasLoaded", 1); if (m != null) Invoke(m, mb, new object[] { idx }); }
        }

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) DestroyNow(go);
            objects.Clear(); pendingAwake.Clear(); pendingDestroy.Clear(); pendingLevel = null; suspend = 0;
            fixedAccumulator = 0; loadedLevel = -1; loadedLevelName = "";
            Time.ResetClock();
            Application.quitRequested = false;
        }

        // --- the frame
        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) yield return mb;
            }
        }

        // The device's app events, sent to every live behaviour: OnApplicationPause(true) when the app goes to the
        // background, (false) when it comes back; OnApplicationQuit when it ends.
        public static void ApplicationPause(bool pause)
        {
            foreach (var mb in Live())
            {
                var m = FindMethod(mb.GetType(), "OnApplicationPause", 1);
                if (m != null) Invoke(m, mb, new object[] { pause });
            }
        }
        public static void ApplicationQuit() { foreach (var mb in Live()) Call(mb, "OnApplicationQuit"); }

        public static void Frame()
        {
            Time.Advance();
            foreach (var mb in Live()) if (mb.enabled && !mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                foreach (var mb in Live()) if (mb.enabled && mb.started) Call(mb, "FixedUpdate");
                FixedStep?.Invoke();
                StepCoroutines(Phase.FixedUpdate);
                Time.inFixed = false;
            }
            foreach (var mb in Live()) if (mb.enabled && mb.started && !mb.destroyed) Call(mb, "Update");
            StepInvokes();
            StepCoroutines(Phase.Update);
            foreach (var mb in Live()) if (mb.enabled && mb.started && !mb.destroyed) Call(mb, "LateUpdate");
            FramePump?.Invoke();
            StepCoroutines(Phase.EndOfFrame);
            foreach (var d in pendingDestroy.ToArray()) if (d.at <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
            if (pendingLevel != null) { var l = pendingLevel; pendingLevel = null; LoadNow(l); }
        }

        static void StepInvokes()
        {
            foreach (var mb in Live())
                foreach (var inv in mb.invokes.ToArray())
                {
                    if (inv.at > Time.time || !mb.invokes.Contains(inv)) continue;
                    if (inv.repeat > 0) inv.at += inv.repeat; else mb.invokes.Remove(inv);
                    var m = FindMethod(mb.GetType(), inv.method, 0);
                    if (m != null) Invoke(m, mb, null);
                }
        }

        static void StepCoroutines(Phase phase)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed)
                        foreach (var co in mb.coroutines.ToArray()) if (!co.done) co.Step(phase);
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> p) { this.p = p; } public override bool keepWaiting { get { return !p(); } } }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> p) { this.p = p; } public override bool keepWaiting { get { return p(); } } }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// Has no effect here; in Unity setting it false holds the load at 0.9 progress until it is
        /// set true again.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waiting;
        float waitUntil;
        bool waitRealtime;
        int yieldFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; root = routine; this.methodName = methodName;
            stack.Push(routine);
        }
        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        bool Ready(Engine.Phase phase)
        {
            if (phase == Engine.Phase.Update && Time.frameCount <= yieldFrame) return false;
            switch (waiting)
            {
                case null: return phase == Engine.Phase.Immediate || phase == Engine.Phase.Update;
                case WaitForSeconds _: return phase == Engine.Phase.Update && (waitRealtime ? Time.realtimeSinceStartup : Time.time) >= waitUntil;
                case WaitForFixedUpdate _: return phase == Engine.Phase.FixedUpdate;
                case WaitForEndOfFrame _: return phase == Engine.Phase.EndOfFrame;
                case Coroutine c: return c.done && phase == Engine.Phase.Update;
                case AsyncOperation a: return a.isDone && phase == Engine.Phase.Update;
                case IEnumerator e: return phase == Engine.Phase.Update;
                default: return phase == Engine.Phase.Update;
            }
        }

        internal void Step(Engine.Phase phase)
        {
            if (done) return;
            if (phase == Engine.Phase.Immediate) waiting = null;
            else if (!Ready(phase)) return;
            else if (waiting is CustomYieldInstruction cy && cy.keepWaiting) return;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is CustomYieldInstruction cyi) { if (!cyi.keepWaiting) continue; waiting = cyi; return; }
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waiting = y is int ? null : y;
                yieldFrame = Time.frameCount;
                if (y is WaitForSeconds ws) { waitUntil = Time.time + ws.seconds; waitRealtime = false; }
                if (y is Coroutine c && c.done) continue;
                return;
            }
        }
    }
}
