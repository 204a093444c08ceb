// Stand-in for the Unity engine: the live objects, their lifecycle messages, Destroy, scene loads and the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Runtime
    {
        // While a scene is built no message runs.
        internal static bool building;
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
        private static float fixedTimeLeft;

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b) behaviours.Add(b);
        }

        internal static void Unregister(Component c)
        {
            if (c is MonoBehaviour) behaviours.RemoveAll(b => ReferenceEquals(b, c));
        }

        // Every live object, roots in creation order, each followed by its children.
        internal static IEnumerable<GameObject> SceneOrder()
        {
            var order = new List<GameObject>();
            foreach (var go in objects)
            {
                if (go.transform != null && go.transform.parent == null) AddTree(go, order);
            }
            return order;
        }

        private static void AddTree(GameObject go, List<GameObject> order)
        {
            order.Add(go);
            foreach (var child in go.transform.children)
            {
                AddTree(child.gameObject, order);
            }
        }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            foreach (var go in SceneOrder())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components)
                {
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) yield return c;
                }
            }
        }

        // --- lifecycle ---

        internal static void Added(Component c)
        {
            if (!building && c is MonoBehaviour b && c.gameObject.activeInHierarchy) Wake(b);
        }

        // Awake once, then OnEnable if enabled; Start is queued for the next frame.
        private static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Send(b, "Awake");
            }
            if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Enable(b);
        }

        private static void Enable(MonoBehaviour b)
        {
            Messages.Send(b, "OnEnable");
            if (!b.started) pendingStart.Add(b);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (building || !(behaviour is MonoBehaviour b) || b.destroyed || !b.awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Enable(b);
            else Messages.Send(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (building || go.activeInHierarchy == wasActive) return;
            if (wasActive) Deactivate(go);
            else Activate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed && go.activeInHierarchy) Wake(b);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (b.awoken && b.enabled) Messages.Send(b, "OnDisable");
                Coroutines.StopAll(b);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
        }

        // --- Destroy ---

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            if (delay > 0f) timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // A ScriptableObject or other plain Object is only flagged as destroyed and gets no
            // OnDisable or OnDestroy message, while Unity sends both to a ScriptableObject that it
            // destroys.
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.activeInHierarchy && !building) Deactivate(go);
            var tree = new List<GameObject>();
            AddTree(go, tree);
            foreach (var b in tree.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray())
            {
                if (b.awoken && !b.destroyed && !building) Messages.Send(b, "OnDestroy");
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            foreach (var g in tree)
            {
                g.destroyed = true;
                objects.RemoveAll(o => ReferenceEquals(o, g));
                foreach (var c in g.components)
                {
                    c.destroyed = true;
                    Unregister(c);
                    if (c is MonoBehaviour b) Coroutines.StopAll(b);
                }
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b && !building)
            {
                if (b.awoken && b.enabled && b.gameObject.activeInHierarchy) Messages.Send(b, "OnDisable");
                if (b.awoken) Messages.Send(b, "OnDestroy");
                Coroutines.StopAll(b);
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
            Unregister(c);
        }

        private static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.keptOnLoad = true;
        }

        // --- scenes ---

        internal static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var root in SceneOrder().Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray())
            {
                DestroyNow(root);
            }
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (var go in SceneOrder().ToArray())
            {
                foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!b.awoken && !b.destroyed && go.activeInHierarchy) Wake(b);
                }
            }
            FlushDestroy();
        }

        // --- the frame ---

        internal static void Frame()
        {
            Time.BeginFrame(StandIn.Driver.FrameTime);
            Input.BeginFrame();
            RunStarts();

            fixedTimeLeft += Time.deltaTime;
            // Every whole fixed step that has built up runs in this frame, however long the frame
            // was, while Unity caps the time one frame can add at Time.maximumDeltaTime, a third
            // of a second by default.
            while (Time.fixedDeltaTime > 0f && fixedTimeLeft >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
                Coroutines.Resume<WaitForFixedUpdate>();
            }

            CallAll("Update");
            Coroutines.ResumeAfterUpdate();
            foreach (var entry in timedDestroy.ToArray())
            {
                if (Time.time < entry.Value) continue;
                timedDestroy.Remove(entry);
                Destroy(entry.Key, 0f);
            }
            CallAll("LateUpdate");
            // OnGUI is sent once per frame in this stub, while Unity sends it several times a
            // frame, once for each GUI event such as layout and repaint.
            CallAll("OnGUI");
            Coroutines.Resume<WaitForEndOfFrame>();

            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
            FlushDestroy();
        }

        private static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in batch)
                {
                    if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            }
        }

        internal static void CallAll(string message)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Messages.Send(b, message);
            }
        }

        internal static void Reset()
        {
            building = false;
            foreach (var root in SceneOrder().Where(g => g.transform.parent == null).ToArray())
            {
                DestroyNow(root);
            }
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            timedDestroy.Clear();
            scenes.Clear();
            pendingScene = null;
            fixedTimeLeft = 0f;
            Coroutines.Clear();
        }
    }
}
