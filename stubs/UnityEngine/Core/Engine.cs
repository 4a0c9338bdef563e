// Stands in for Unity's player loop: the frame loop that the Player (the console start) drives, and the messages, coroutines, Invoke and Destroy it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine stand-in's run time. The Player builds a scene's root objects (new GameObject,
    /// AddComponent) and calls Tick() once a frame. A frame is FrameStep seconds of simulated time
    /// (nothing waits on the clock): Time.time/deltaTime advance by FrameStep * Time.timeScale,
    /// unscaledTime/realtimeSinceStartup by FrameStep. Then, in order: keys pressed with Input.PressKey
    /// go down; Start on behaviours enabled and not yet started; FixedUpdate for each Time.fixedDeltaTime
    /// of game time passed (with WaitForFixedUpdate coroutines after each); Update; due Invokes;
    /// coroutines; LateUpdate; WaitForEndOfFrame coroutines; the destroys asked for during the frame
    /// (Object.Destroy); after Application.Quit, OnApplicationQuit.
    /// Messages (Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, LateUpdate, OnDestroy, ...) are
    /// found by reflection, private ones too, on any Behaviour (engine ones too: a stand-in component
    /// that needs a per-frame tick declares Update). An exception in one is logged and the frame goes on.
    /// Scenes: SceneManager calls LoadSceneByIndex (set by the Player, which replaces the roots, e.g.
    /// with DestroyNonPersistentRoots, and sets ActiveSceneIndex).
    /// </summary>
    public static class Engine
    {
        /// <summary>Simulated seconds a frame.</summary>
        public static float FrameStep = 1f / 60f;

        /// <summary>Loads the scene with that build index; set by the Player, called by SceneManager.</summary>
        public static Action<int> LoadSceneByIndex;

        public static int ActiveSceneIndex;

        /// <summary>Set by Application.Quit; the Player stops when it sees it.</summary>
        public static bool QuitRequested;

        /// <summary>The scene's root objects (DontDestroyOnLoad ones included), in order.</summary>
        public static IReadOnlyList<GameObject> Roots => roots;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> ticked = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Object> s_Destroys = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_DelayedDestroys = new List<KeyValuePair<Object, double>>();
        static bool s_QuitSent;

        internal sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string name;
            public MethodInfo method;
            public double at;
        }

        sealed class Messages
        {
            public MethodInfo Awake, OnEnable, OnDisable, OnDestroy, Start, Update, FixedUpdate, LateUpdate;
            public bool Ticked => Start != null || Update != null || FixedUpdate != null || LateUpdate != null;
        }

        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();

        static Messages MessagesOf(Type t)
        {
            if (!s_Messages.TryGetValue(t, out Messages m))
                s_Messages[t] = m = new Messages
                {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0),
                    OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0),
                    Start = FindMethod(t, "Start", 0), Update = FindMethod(t, "Update", 0),
                    FixedUpdate = FindMethod(t, "FixedUpdate", 0), LateUpdate = FindMethod(t, "LateUpdate", 0),
                };
            return m;
        }

        /// <summary>Runs one frame.</summary>
        public static void Tick()
        {
            Time.Advance(FrameStep);
            Input.NextFrame();
            ticked.RemoveAll(b => b.m_Destroyed);
            Behaviour[] list = ticked.ToArray();
            foreach (Behaviour b in list)
                if (b.m_OnState && !b.m_Started && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    if (Call(MessagesOf(b.GetType()).Start, b) is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            for (int steps = 0; Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6; steps++)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_FixedCount++;
                Time.s_InFixed = true;
                try
                {
                    foreach (Behaviour b in list)
                        if (Ready(b)) Call(MessagesOf(b.GetType()).FixedUpdate, b);
                    RunCoroutines(0);
                }
                finally { Time.s_InFixed = false; }
                if (steps > 100) Time.s_FixedTime = Time.s_Time;   // far behind: catch up, as Unity's maximumDeltaTime does
            }
            foreach (Behaviour b in list)
                if (Ready(b)) Call(MessagesOf(b.GetType()).Update, b);
            RunInvokes();
            RunCoroutines(1);
            foreach (Behaviour b in list)
                if (Ready(b)) Call(MessagesOf(b.GetType()).LateUpdate, b);
            RunCoroutines(2);
            RunDestroys();
            if (QuitRequested) Quit();
        }

        static readonly List<KeyValuePair<System.Threading.Tasks.Task, DateTime>> s_IO = new List<KeyValuePair<System.Threading.Tasks.Task, DateTime>>();

        /// <summary>Notes real I/O in flight (a WWW request), so the Player can wait for it before a frame and runs stay the same.</summary>
        public static void TrackIO(System.Threading.Tasks.Task io)
        {
            lock (s_IO) s_IO.Add(new KeyValuePair<System.Threading.Tasks.Task, DateTime>(io, DateTime.UtcNow));
        }

        /// <summary>True while tracked I/O younger than maxAge (wall clock) is unfinished.</summary>
        public static bool IOPending(TimeSpan maxAge)
        {
            lock (s_IO)
            {
                s_IO.RemoveAll(p => p.Key.IsCompleted);
                return s_IO.Exists(p => DateTime.UtcNow - p.Value < maxAge);
            }
        }

        /// <summary>Ticks for that many simulated seconds (at least one frame), or until a quit.</summary>
        public static void RunFor(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
            for (int i = 0; i < frames && !QuitRequested; i++) Tick();
        }

        /// <summary>Destroys at once every root not kept by DontDestroyOnLoad (a scene change).</summary>
        public static void DestroyNonPersistentRoots()
        {
            foreach (GameObject go in roots.ToArray())
                if (!go.m_Persistent) DestroyNow(go);
        }

        /// <summary>Ends the session: sends OnApplicationQuit (once).</summary>
        public static void Quit()
        {
            QuitRequested = true;
            if (s_QuitSent) return;
            s_QuitSent = true;
            Broadcast("OnApplicationQuit");
        }

        /// <summary>Calls the message (e.g. "OnApplicationFocus", true) on every script of the active objects.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject go in roots.ToArray()) Broadcast(go, message, args);
        }

        static void Broadcast(GameObject go, string message, object[] args)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed) Call(FindMethod(c.GetType(), message, args.Length), c, args);
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Broadcast(t.m_GameObject, message, args);
        }

        static bool Ready(Behaviour b) => b.m_OnState && b.m_Started && !b.m_Destroyed;

        static void RunCoroutines(int phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.m_Done && c.Ready(phase)) c.Step();
            coroutines.RemoveAll(c => c.m_Done);
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke i in invokes.OrderBy(i => i.at).ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.target.m_Destroyed) invokes.Remove(i);
                else if (Time.s_Time + 1e-6 >= i.at)
                {
                    invokes.Remove(i);
                    Call(i.method, i.target);
                }
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            if (t > 0f) s_DelayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            else s_Destroys.Add(obj);
        }

        /// <summary>The destroys asked for so far (a frame's last step; the Player's console also runs it after an input).</summary>
        public static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> d in s_DelayedDestroys.ToArray())
                if (Time.s_Time + 1e-6 >= d.Value)
                {
                    s_DelayedDestroys.Remove(d);
                    s_Destroys.Add(d.Key);
                }
            while (s_Destroys.Count > 0)
            {
                Object[] batch = s_Destroys.ToArray();
                s_Destroys.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        /// <summary>OnDisable, then OnDestroy (if awoken), then the object and what it holds compare equal to null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> all = new List<GameObject>();
                    CollectTree(go, all);
                    foreach (GameObject g in all) g.m_Destroying = true;
                    RefreshTree(go);
                    foreach (GameObject g in all)
                        foreach (Component c in g.m_Components.ToArray())
                            if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) Call(MessagesOf(b.GetType()).OnDestroy, b);
                    go.m_Transform.Detach();
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.m_Components) Kill(c);
                        Kill(g);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is Behaviour beh)
                    {
                        beh.m_Destroying = true;
                        Refresh(beh);
                        if (beh.m_Awoken) Call(MessagesOf(beh.GetType()).OnDestroy, beh);
                    }
                    comp.m_GameObject?.m_Components.Remove(comp);
                    Kill(comp);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform t in go.m_Transform.m_Children) CollectTree(t.m_GameObject, all);
        }

        static void Kill(Object o)
        {
            o.m_Destroyed = true;
            if (o is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void Register(Behaviour b)
        {
            if (MessagesOf(b.GetType()).Ticked) ticked.Add(b);
        }

        /// <summary>
        /// Brings a behaviour's messages up to date with its state: Awake once its object is active,
        /// then OnEnable/OnDisable as (enabled and active) changes; coroutines stop while the object is inactive.
        /// </summary>
        internal static void Refresh(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (b.m_Destroyed || go is null) return;
            bool active = go.activeInHierarchy && !go.m_Destroying;
            if (!active && b is MonoBehaviour mb && mb.m_Coroutines.Count > 0) mb.StopAllCoroutines();
            Messages msgs = MessagesOf(b.GetType());
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(msgs.Awake, b);
                if (b.m_Destroyed) return;
                active = go.activeInHierarchy && !go.m_Destroying;
            }
            bool want = active && b.m_Enabled && !b.m_Destroying;
            if (want == b.m_OnState) return;
            b.m_OnState = want;
            Call(want ? msgs.OnEnable : msgs.OnDisable, b);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b) Refresh(b);
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) RefreshTree(t.m_GameObject);
        }

        /// <summary>A concrete component type of this assembly (one that GetComponent adds when missing).</summary>
        internal static bool IsEngineComponent(Type t) =>
            t.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
            && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);

        /// <summary>The most derived method of that name and parameter count, private ones too, below MonoBehaviour.</summary>
        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) return m;
            return null;
        }

        /// <summary>Calls m (if any), logging an exception instead of throwing it.</summary>
        internal static object Call(MethodInfo m, object target, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
