// Stand-in for the engine's player loop. Not part of the engine's API: the host (and the tests)
// drive it with Frame/Run. Each frame: posted messages, Start, Update, Invoke and coroutines,
// OnGUI, destroyed objects, then a level load that was asked for.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Every frame advances time by exactly this step, where Unity's frame time varies, so
        /// Run(1) is 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Component> _notStarted = new List<Component>();
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string _levelToLoad;
        static System.Threading.Thread _mainThread;

        /// <summary>The engine's calls that throw when made off the thread that runs the frames.</summary>
        internal static void MainThreadOnly(string call)
        {
            if (_mainThread != null && _mainThread != System.Threading.Thread.CurrentThread)
                throw new InvalidOperationException(call + " can only be called from the main thread.");
        }

        internal static IEnumerable<GameObject> Live => _objects.Where(g => !g._destroyed).ToArray();
        internal static void Register(GameObject go) => _objects.Add(go);

        internal static void Added(Component c)
        {
            _notStarted.Add(c);
            Call(c, "Awake", null, false);
        }

        /// <summary>Runs a call on the main loop at the next frame (for callbacks from other threads).</summary>
        public static void Post(Action action) => _posted.Enqueue(action);

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Frame();
        }

        public static void Frame()
        {
            _mainThread = System.Threading.Thread.CurrentThread;
            Time.Advance(FrameTime);
            while (_posted.TryDequeue(out Action a)) Guard(a);
            foreach (Component c in _notStarted.ToArray())
            {
                _notStarted.Remove(c);
                if (!c._destroyed) Guard(() => Call(c, "Start", null, false));
            }
            ForEachBehaviour(b => Call(b, "Update", null, false));
            // Disabled behaviours are skipped here, so their coroutines wait too, unlike Unity,
            // where disabling a behaviour does not stop its coroutines.
            ForEachBehaviour(b => b.RunScheduled());
            GUI.BeginFrame();
            ForEachBehaviour(b => Call(b, "OnGUI", null, false));
            GUI.EndFrame();
            DestroyPending();
            if (_levelToLoad != null)
            {
                string level = _levelToLoad;
                _levelToLoad = null;
                foreach (GameObject go in Live) if (!go._dontDestroyOnLoad) Destroy(go);
                DestroyPending();
                Application.loadedLevelName = level;
                // OnLevelWasLoaded always receives 0, while Unity passes the loaded level's index.
                // No objects of the new level are created; only the level name changes.
                ForEachBehaviour(b => Call(b, "OnLevelWasLoaded", 0, false));
            }
        }

        static void ForEachBehaviour(Action<MonoBehaviour> action)
        {
            foreach (GameObject go in Live)
                foreach (Component c in go._components.ToArray())
                    if (c is MonoBehaviour b && !b._destroyed && b.enabled && !_notStarted.Contains(b)) Guard(() => action(b));
        }

        /// <summary>True: a script's exception ends the frame (tests); false: it is logged, as the engine does.</summary>
        public static bool rethrow;

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) when (!rethrow) { Debug.LogError(e.ToString()); }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is GameObject go) foreach (Component c in go._components) _toDestroy.Add(c);
            _toDestroy.Add(obj);
        }

        static void DestroyPending()
        {
            while (_toDestroy.Count > 0)
            {
                Object obj = _toDestroy[0];
                _toDestroy.RemoveAt(0);
                if (obj._destroyed) continue;
                obj._destroyed = true;
                if (obj is Component c)
                {
                    // Only OnDestroy is sent; Unity also calls OnDisable on an enabled behaviour
                    // before destroying it.
                    Call(c, "OnDestroy", null, false);
                    c.gameObject._components.Remove(c);
                }
                else if (obj is GameObject go) _objects.Remove(go);
            }
        }

        /// <summary>Destroys every object: a fresh engine, as when the program starts again.</summary>
        public static void Reset()
        {
            _mainThread = System.Threading.Thread.CurrentThread;
            foreach (GameObject go in _objects.ToArray()) Destroy(go);
            DestroyPending();
            _notStarted.Clear();
            while (_posted.TryDequeue(out _)) { }
            _levelToLoad = null;
            Application.loadedLevelName = string.Empty;
            GUI.Reset();
            Microphone.Reset();
        }

        internal static void SendMessage(GameObject go, string methodName, object value)
        {
            // A script without the method is skipped silently, while Unity's SendMessage by
            // default logs an error when no receiver is found.
            foreach (Component c in go._components.ToArray())
                if (c is MonoBehaviour) Call(c, methodName, value, false);
        }

        /// <summary>Calls a script method by name (private ones too), as the engine's messages do.</summary>
        internal static object Call(object target, string methodName, object arg, bool required)
        {
            Type type = target.GetType();
            if (!_methods.TryGetValue((type, methodName), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == methodName && mi.GetParameters().Length <= 1);
                _methods[(type, methodName)] = m;
            }
            if (m == null)
            {
                if (required) Debug.LogError("no method " + methodName + " on " + type.Name);
                return null;
            }
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
