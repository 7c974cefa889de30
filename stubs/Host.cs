// Stand-in for Unity (the player loop): messages in execution order, coroutines, deferred destruction, scene loading,
// RuntimeInitializeOnLoadMethod. The host (the example, the tests) drives it with Frame and Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime = float.NegativeInfinity;
        internal Coroutine waitFor;
    }

    public static class Host
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<Assembly> initialized = new HashSet<Assembly>();
        private static string pendingScene;

        /// <summary>The scene builders, by scene name, that SceneManager.LoadScene builds.</summary>
        public static void RegisterScene(string sceneName, Action build) => scenes[sceneName] = build;

        /// <summary>Runs the assembly's [RuntimeInitializeOnLoadMethod] methods once, as Unity does before the first scene.</summary>
        public static void RunRuntimeInitializers(Assembly assembly)
        {
            if (!initialized.Add(assembly)) return;
            foreach (MethodInfo m in assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) m.Invoke(null, null);
            }
        }

        /// <summary>Destroys every object at once, the kept ones too, and starts the clock anew (a fresh run for a test).</summary>
        public static void Reset()
        {
            UnloadScene(true);
            coroutines.Clear();
            pendingScene = null;
            Time.timeScale = 1f;
            Time.time = 0f;
        }

        /// <summary>Runs frames until the given seconds of frame time have passed.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += Time.unscaledDeltaTime) Frame();
        }

        public static void Frame()
        {
            // Each frame advances time by a fixed step, unlike Unity, which measures real elapsed
            // time. The step is vSyncCount/60 seconds when vSync is on, else 1/targetFrameRate,
            // else 1/60. With the default and a timeScale of 0.5, deltaTime is 1/120.
            float frameTime = QualitySettings.vSyncCount > 0 ? QualitySettings.vSyncCount / 60f
                : Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
            Time.frameCount++;
            Time.unscaledDeltaTime = frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            InputSystem.InputAction.Update();
            Wake();
            foreach (Behaviour b in Ordered().Where(b => b.isOn && !b.started).ToList()) { b.started = true; Send(b, "Start"); }
            Broadcast("Update");
            StepCoroutines();
            Broadcast("LateUpdate");
            GUI.drawn.Clear();
            // OnGUI is sent once per frame here, unlike Unity, which sends it once for each GUI
            // event, so at least once for layout and once for repaint.
            Broadcast("OnGUI");
            GUI.pendingClick = null;
            Gizmos.drawn = 0;
            // OnDrawGizmos is sent every frame here, unlike Unity, where only the Editor calls it
            // to draw gizmos in its views.
            Broadcast("OnDrawGizmos");
            AudioSource.PrintPlayed();
            DestroyPending();
            if (pendingScene != null) LoadNow();
        }

        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static void Register(Component c)
        {
            components.Add(c);
            ordered = null;
        }

        internal static IEnumerable<Component> SceneComponents() =>
            components.Where(c => !c.destroyed && !c.gameObject.transform.root.gameObject.isPrefab);

        /// <summary>Takes a GameObject out of the scene, as a prefab asset: nothing finds it, wakes it or draws it.</summary>
        public static void MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            ordered = null;
        }

        internal static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName)) throw new ArgumentException($"Scene '{sceneName}' is not registered.");
            pendingScene = sceneName;
        }

        private static void LoadNow()
        {
            string sceneName = pendingScene;
            pendingScene = null;
            UnloadScene(false);
            scenes[sceneName]();
        }

        private static void UnloadScene(bool all)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parent == null && (all || !go.keepOnLoad)) toDestroy.Add(go);
            }
            DestroyPending();
        }

        private static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();

        private static int OrderOf(Type type)
        {
            if (!executionOrder.TryGetValue(type, out int order))
                executionOrder[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return order;
        }

        private static List<Behaviour> ordered;

        private static List<Behaviour> Ordered()
        {
            ordered ??= SceneComponents().OfType<Behaviour>().OrderBy(b => OrderOf(b.GetType())).ToList();
            return ordered;
        }

        private static void Wake()
        {
            List<Behaviour> sleeping;
            // Awake runs only at the start of the next Frame. Unity instead calls it as soon as a
            // component on an active object is created or loaded.
            while ((sleeping = Ordered().Where(b => !b.awoken && b.gameObject.activeInHierarchy).ToList()).Count > 0)
            {
                foreach (Behaviour b in sleeping)
                {
                    if (b.destroyed || b.awoken || !b.gameObject.activeInHierarchy) continue;
                    Send(b, "Awake");
                    b.awoken = true;
                    Refresh(b);
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (Behaviour b in Ordered())
            {
                if (b.isOn && b.started && !b.destroyed) Send(b, message);
            }
        }

        /// <summary>Calls OnEnable or OnDisable when the component's enabled and active state has changed.</summary>
        internal static void Refresh(Behaviour b)
        {
            bool on = b.awoken && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
            if (on == b.isOn) return;
            b.isOn = on;
            Send(b, on ? "OnEnable" : "OnDisable");
        }

        internal static void Send(Object target, string message)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"{e.InnerException.GetType().Name}: {e.InnerException.Message} ({type.Name}.{message})");
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is GameObject || obj is Component) toDestroy.Add(obj);
            else if (!ReferenceEquals(obj, null)) obj.destroyed = true;
        }

        private static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                Object obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go)
                {
                    foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>()) DestroyComponent(b);
                    foreach (Component c in go.GetComponentsInChildren<Component>()) { c.destroyed = true; c.gameObject.destroyed = true; }
                    go.transform.SetParent(null, false);
                }
                else DestroyComponent((Component)obj);
            }
            if (components.RemoveAll(c => c.destroyed) > 0) ordered = null;
            gameObjects.RemoveAll(g => g.destroyed);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.isOn) { b.isOn = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            StopCoroutines(co => co.owner == c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.Where(c => match(c)).ToList()) StopCoroutine(co);
        }

        internal static void StopInactiveCoroutines() =>
            StopCoroutines(co => !co.owner.gameObject.activeInHierarchy);

        private static void Step(Coroutine co)
        {
            co.waitFor = null;
            co.resumeTime = float.NegativeInfinity;
            co.resumeFrame = Time.frameCount + 1;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError($"{e.GetType().Name}: {e.Message} (coroutine of {co.owner.GetType().Name})");
                more = false;
            }
            if (!more)
            {
                StopCoroutine(co);
                return;
            }
            // Only WaitForSeconds and a nested Coroutine delay the routine here. Any other yielded
            // value resumes it on the next frame, unlike Unity's own yield instructions such as
            // WaitForEndOfFrame, which wait for their own moment.
            switch (co.routine.Current)
            {
                case WaitForSeconds wait: co.resumeTime = Time.time + wait.seconds; co.resumeFrame = 0; break;
                case Coroutine inner: co.waitFor = inner; break;
            }
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                bool ready = co.waitFor != null ? co.waitFor.done : Time.frameCount >= co.resumeFrame && Time.time >= co.resumeTime;
                if (ready) Step(co);
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
