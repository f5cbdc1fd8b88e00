// Part of the plain Unity stand-in: the frame loop and lifecycle that Unity's player runs, driven
// through UnityEngine.Host (host-only, not Unity API); coroutines, Time, AsyncOperation and
// UnityEngine.SceneManagement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Host hooks. Everything runs on the thread that calls Frame.</summary>
    public static class Host
    {
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static readonly Dictionary<string, KeyValuePair<string, Action>> s_Scenes = new Dictionary<string, KeyValuePair<string, Action>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        internal static string s_ActiveScene = "";

        public static bool QuitRequested { get; set; }
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "bramevex-data");
        public static string Version { get; set; } = "1.0";

        /// <summary>Root objects in creation order (a copy).</summary>
        public static IEnumerable<GameObject> Roots => s_Roots.ToArray();

        /// <summary>A scene builder; LoadScene finds it by name, case-insensitively.</summary>
        public static void RegisterScene(string name, Action build) => s_Scenes[name] = new KeyValuePair<string, Action>(name, build);

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, Start of what was enabled
        /// meanwhile, end-of-frame coroutines, destroys, then a pending scene load.</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (var op in s_Loads)
                if (op.m_Frame < Time.frameCount)
                    op.m_Progress = Math.Max(op.m_Progress, 0.9f);
            while (Send("Start", true)) { }
            // FixedUpdate is never sent here, unlike Unity, which also calls it on its fixed
            // timestep, so code placed there does not run.
            Send("Update", false);
            Resume(false);
            Send("LateUpdate", false);
            // What was enabled during the frame has started before the end-of-frame coroutines.
            while (Send("Start", true)) { }
            Resume(true);
            FlushDestroys();
            foreach (var op in s_Loads.ToArray())
            {
                if (op.m_Progress < 0.9f || !op.allowSceneActivation)
                    continue;
                s_Loads.Remove(op);
                foreach (var root in s_Roots.ToArray())
                    if (!root.m_KeepOnLoad)
                        DestroyNow(root);
                var scene = s_Scenes[op.m_Scene];
                s_ActiveScene = scene.Key;
                try { scene.Value(); }
                catch (Exception e) { Debug.LogException(e); }
                op.m_Progress = 1;
                op.m_Done = true;
            }
        }

        /// <summary>Destroys every object and clears the scenes, PlayerPrefs cache and the stand-in's
        /// statics (PersistentDataPath stays).</summary>
        public static void Reset()
        {
            foreach (var root in s_Roots.ToArray())
                DestroyNow(root);
            s_Roots.Clear();
            s_Coroutines.Clear();
            s_ToDestroy.Clear();
            s_Loads.Clear();
            s_Scenes.Clear();
            s_ActiveScene = "";
            QuitRequested = false;
            Version = "1.0";
            Time.Reset();
            PlayerPrefs.Forget();
            QualitySettings.s_Level = 0;
            Application.targetFrameRate = -1;
            Application.runInBackground = false;
        }

        internal static AsyncOperation Load(string name)
        {
            if (s_Scenes.ContainsKey(name))
            {
                var op = new AsyncOperation { m_Scene = name, m_Frame = Time.frameCount };
                s_Loads.Add(op);
                return op;
            }
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return null;
        }

        /// <summary>Calls method on the live behaviours (OnEnable ran), in hierarchy order: those not
        /// started yet when starting (marking them started), else the started ones.</summary>
        static bool Send(string method, bool starting)
        {
            bool any = false;
            foreach (var b in s_Roots.ToArray().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToArray())
                if (b.m_Live && b.m_Started != starting)
                {
                    b.m_Started = any = true;
                    Call(b, method);
                }
            return any;
        }

        // ---- lifecycle ----

        /// <summary>Brings one behaviour in line with its object's activity: Awake once when first
        /// active, OnEnable/OnDisable as it goes live or not; coroutines stop when inactive.</summary>
        internal static void Refresh(MonoBehaviour b)
        {
            bool active = !b.m_Dying && b.m_GameObject.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
                active = !b.m_Dying && b.m_GameObject.activeInHierarchy;
            }
            if (!active)
                StopCoroutines(b, null);
            bool live = active && b.m_Enabled;
            if (live != b.m_Live)
            {
                b.m_Live = live;
                Call(b, live ? "OnEnable" : "OnDisable");
            }
        }

        internal static void RefreshTree(Transform t)
        {
            foreach (var c in t.m_GameObject.m_Components.ToArray())
                if (c is MonoBehaviour b)
                    Refresh(b);
            foreach (var child in t.m_Children.ToArray())
                RefreshTree(child);
        }

        /// <summary>Calls the most-derived parameterless declaration of a message method, any visibility.</summary>
        internal static void Call(Object target, string method)
        {
            var key = new KeyValuePair<Type, string>(target.GetType(), method);
            if (!s_Methods.TryGetValue(key, out MethodInfo m))
            {
                for (var t = key.Key; m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    m = t.GetMethod(method, Declared, null, Type.EmptyTypes, null);
                s_Methods[key] = m;
            }
            if (m != null)
                Invoke(target, m, null);
        }

        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            // The return value is dropped here, so a Start declared as IEnumerator only builds its
            // iterator and its body never runs, unlike Unity, which runs such a Start as a
            // coroutine.
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Detach(Transform t)
        {
            if (t.m_Parent is null)
                s_Roots.Remove(t.m_GameObject);
            else
                t.m_Parent.m_Children.Remove(t);
        }

        internal static void QueueDestroy(Object o)
        {
            if (o)
                s_ToDestroy.Add(o);
        }

        static void FlushDestroys()
        {
            while (s_ToDestroy.Count > 0)
            {
                var batch = s_ToDestroy.ToArray();
                s_ToDestroy.Clear();
                foreach (var o in batch)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_Destroyed || o.m_Dying)
                return;
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (o is GameObject g)
            {
                var all = g.GetComponentsInChildren<Transform>(true).Select(t => t.m_GameObject).ToArray();
                foreach (var x in all)
                    x.m_Dying = true;
                var behaviours = all.SelectMany(x => x.m_Components.OfType<MonoBehaviour>()).ToArray();
                foreach (var b in behaviours)
                    Refresh(b);
                foreach (var b in behaviours)
                    if (b.m_Awoken)
                        Call(b, "OnDestroy");
                Detach(g.transform);
                foreach (var x in all)
                {
                    x.m_Destroyed = true;
                    x.m_Components.ForEach(c => c.m_Destroyed = true);
                }
            }
            else if (o is Component comp)
            {
                comp.m_Dying = true;
                if (comp is MonoBehaviour b)
                {
                    Refresh(b);
                    if (b.m_Awoken)
                        Call(b, "OnDestroy");
                }
                comp.m_GameObject.m_Components.Remove(comp);
                comp.m_Destroyed = true;
            }
            else
                o.m_Destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!owner.m_GameObject.activeInHierarchy || owner.m_Dying)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Stops the owner's coroutines that run routine, or all of them when it is null.</summary>
        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in s_Coroutines)
                if (ReferenceEquals(c.m_Owner, owner) && (routine == null || ReferenceEquals(c.m_Routine, routine)))
                    c.m_Done = true;
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!more || c.m_Done)
            {
                c.m_Done = true;
                return;
            }
            object y = c.m_Routine.Current;
            if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                y = StartCoroutine(c.m_Owner, nested);
            if (y is WaitForSeconds w)
                c.m_ResumeAt = Time.time + w.m_Seconds;
            c.m_Wait = y;
            c.m_Frame = Time.frameCount;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Done && (c.m_Wait is WaitForEndOfFrame) == endOfFrame && (endOfFrame || Ready(c)))
                    Step(c);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool Ready(Coroutine c)
        {
            if (c.m_Frame >= Time.frameCount)
                return false;
            switch (c.m_Wait)
            {
                case WaitForSeconds _: return Time.time >= c.m_ResumeAt;
                case Coroutine inner: return inner.m_Done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Wait;
        internal int m_Frame;
        internal float m_ResumeAt;
        internal bool m_Done;

        internal Coroutine() { }
    }

    /// <summary>Scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Resumes after LateUpdate of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>A scene load: progress reaches 0.9 the frame after the request; the load happens at
    /// the end of a frame once allowSceneActivation is true, then isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;
        internal int m_Frame;
        internal float m_Progress;
        internal bool m_Done;

        /// <summary>
        /// Unity's AsyncOperation also has a completed event and a priority; here only polling
        /// isDone or yielding the operation tells when a load ends.
        /// </summary>
        public bool isDone => m_Done;
        public float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;
    }

    /// <summary>Not static: src/ declares fields of this type, which JsonUtility skips.</summary>
    public class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // deltaTime is not capped here, unlike Unity, which clamps it to
            // Time.maximumDeltaTime, so a long frame advances time further here than it would
            // there.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            deltaTime = unscaledDeltaTime = time = 0;
            timeScale = 1;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// Only the name is kept here, unlike Unity's Scene, which also carries buildIndex, path
        /// and isLoaded.
        /// </summary>
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the current frame.</summary>
        public static void LoadScene(string sceneName)
        {
            // There is no LoadSceneMode overload here, so every load is single and destroys all
            // roots not kept on load, unlike Unity, which can also load a scene additively.
            var op = Host.Load(sceneName);
            if (op != null)
                op.m_Progress = 0.9f;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.Load(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Host.s_ActiveScene };
    }
}
