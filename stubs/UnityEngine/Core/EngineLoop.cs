// Stand-in for the Unity engine's player loop: runs the MonoBehaviour life cycle, coroutines, invokes and deferred destroys, one frame per call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Raised before the behaviours' Update, after Start; the engine's other systems (input, UI events) hook here.</summary>
        public static event Action EarlyUpdate;
        /// <summary>Raised at the very end of a frame.</summary>
        public static event Action EndOfFrame;

        class InvokeEntry { public MonoBehaviour target; public string method; public float at; public float repeat; }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            methods[key] = m;
            return m;
        }

        internal static object Call(object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return null;
            try
            {
                object r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!behaviours.Contains(mb)) behaviours.Add(mb);
            if (awoken.Add(mb)) Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (GameObject g in Subtree(go))
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (active) Wake(mb);
                    else if (awoken.Contains(mb))
                    {
                        mb.StopAllCoroutines();
                        if (mb.enabled) Call(mb, "OnDisable");
                    }
                }
            }
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.children.ToArray())
                if (c.gameObject.activeSelf) foreach (GameObject g in Subtree(c.gameObject)) yield return g;
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (enabled) Wake(mb);
            else if (awoken.Contains(mb)) Call(mb, "OnDisable");
        }

        internal static void ComponentDestroyed(Component c, bool wasActive)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (awoken.Contains(mb))
            {
                if (wasActive && mb.enabled) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
            }
            mb.StopAllCoroutines();
            behaviours.Remove(mb);
            awoken.Remove(mb);
            started.Remove(mb);
            invokes.RemoveAll(i => i.target == mb);
        }

        internal static void QueueDestroy(Object obj, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => i.target == target && (method == null || i.method == method));
        }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, the cameras' render callbacks, OnGUI, end-of-frame coroutines, then deferred destroys.</summary>
        public static void RunFrame()
        {
            // What the host destroyed between frames (a command's clicks) is gone before the next frame runs, as in Unity,
            // where it would have been destroyed at the end of the frame that handled the input.
            DestroyDue();
            Time.Advance();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && awoken.Contains(mb) && started.Add(mb)) Call(mb, "Start");
            EarlyUpdate?.Invoke();
            // RunFrame itself sends no FixedUpdate, which Unity sends on its fixed timestep ahead
            // of Update.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && started.Contains(mb)) Call(mb, "Update");
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (Time.time < i.at || !invokes.Contains(i)) continue;
                if (i.repeat >= 0) i.at += Math.Max(i.repeat, 0.0001f); else invokes.Remove(i);
                if (Live(i.target)) Call(i.target, i.method);
            }
            StepCoroutines(false);
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && started.Contains(mb)) Call(mb, "LateUpdate");
            Render();
            // OnGUI gets one call per frame here, while Unity calls it several times per frame,
            // once for each GUI event such as layout and repaint.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && started.Contains(mb)) Call(mb, "OnGUI");
            StepCoroutines(true);
            // Deferred destroys run only here and at the start of the next frame, after
            // LateUpdate, rendering, OnGUI and end-of-frame coroutines; Unity finishes a Destroy
            // after the Update loop but before rendering, so in this stub an object destroyed
            // during Update still takes part in this frame's render and OnGUI calls.
            DestroyDue();
            EndOfFrame?.Invoke();
            SceneManagement.SceneManager.LoadPending();
        }

        static void DestroyDue()
        {
            foreach (var pair in destroyQueue.ToArray())
            {
                if (pair.Value > Time.time) continue;
                destroyQueue.Remove(pair);
                pair.Key.DestroyNow();
            }
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed) continue;
                foreach (Coroutine c in mb.coroutines.ToArray())
                {
                    if (c.done || !c.Ready(endOfFrame)) continue;
                    if (!c.Step()) mb.coroutines.Remove(c);
                }
            }
        }
    }

    /// <summary>The objects of the loaded scene, by their roots.</summary>
    internal static class SceneRegistry
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        [ThreadStatic] internal static bool building;

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static GameObject[] Roots { get { return roots.Where(r => !r.destroyed).ToArray(); } }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject r in Roots)
                foreach (GameObject g in Walk(r)) yield return g;
        }
        static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.children.ToArray())
                foreach (GameObject g in Walk(c.gameObject)) yield return g;
        }
    }
}
