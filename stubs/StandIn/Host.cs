// The host that stands in for the engine's player: it keeps the objects, sends the messages in Unity's
// order (Awake and OnEnable when a component comes alive, Start before its first Update, FixedUpdate at a
// fixed step of 0.02 s, Update, LateUpdate, OnDisable and OnDestroy), runs coroutines and invokes, and
// destroys objects at the end of the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, float time)> timedDestroy = new List<(Object, float)>();
        static int hold;

        /// <summary>True while a scene builder runs: its objects wake when the whole scene is built.</summary>
        public static bool Building { get; internal set; }

        public static bool QuitRequested { get; internal set; }

        /// <summary>The exceptions the game's code threw into the host so far.</summary>
        public static int Exceptions { get; internal set; }

        /// <summary>Hooks for the other stand-ins: physics after each fixed step, input before the frame,
        /// animation and navigation after Update, and the end of the frame.</summary>
        internal static event Action FixedStep, BeforeFrame, AfterUpdate, EndOfFrame;

        /// <summary>Makes the host ready: the data folder (persistentDataPath) and the game's load-time methods.</summary>
        public static void Start(string dataDirectory)
        {
            // Unlike Unity, where persistentDataPath is fixed by the platform and read-only, this
            // stub sets it from the given folder, resolving a relative path against the working
            // directory, and creates that folder.
            if (dataDirectory != null) Application.persistentDataPath = Path.GetFullPath(dataDirectory);
            Directory.CreateDirectory(Application.persistentDataPath);
            // Only parameterless static methods in the assembly named Game are run, and all of
            // them run here at once. The attribute's load type, which Unity uses to run a method
            // before or after the first scene loads, is ignored.
            foreach (var method in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game")
                         .SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                         .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)) && m.GetParameters().Length == 0))
                Messages.Invoke(method, null, null);
        }

        /// <summary>A prefab asset for a scene builder: its objects never wake; Instantiate copies them into the
        /// scene.</summary>
        public static GameObject Prefab(string name, bool ui = false) => new GameObject(name, ui) { isAsset = true };

        /// <summary>A serialized reference that the scene leaves empty: it is not filled with a blank.</summary>
        public static void LeaveEmpty(Component c, string field) => (c.emptyFields ??= new HashSet<string>()).Add(field);

        internal static bool IsAsset(GameObject go) => go.transform.root.gameObject.isAsset;

        internal static void Register(GameObject go)
        {
            go.sceneOf = Scenes.Active;
            go.fillOnAwake = Building;
            objects.Add(go);
        }

        internal static Component NewComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour m) behaviours.Add(m);
            Serialization.ApplyDefaults(c);
            return c;
        }

        internal static void Added(Component c)
        {
            foreach (RequireComponent r in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && c.gameObject.GetComponent(t) == null)
                        c.gameObject.AddComponent(t);
            Activate(c);
        }

        internal static void Hold() => hold++;

        internal static void Release() => hold--;

        internal static void Activate(Component c)
        {
            var go = c.gameObject;
            if (c.destroyed || Building || hold > 0 || IsAsset(go) || !go.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (go.fillOnAwake) Serialization.FillReferences(c);
                c.OnAwakeInternal();
                if (c is MonoBehaviour awakening) Messages.Send(awakening, "Awake", null, false);
                if (c.destroyed || !go.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.enabledFlag && !b.live)
            {
                b.live = true;
                if (b is MonoBehaviour m) Messages.Send(m, "OnEnable", null, false);
            }
        }

        internal static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.live)
            {
                b.live = false;
                if (b is MonoBehaviour m) Messages.Send(m, "OnDisable", null, false);
            }
        }

        /// <summary>The object and those under it whose own active flags are set, from the top down.</summary>
        static IEnumerable<GameObject> ActiveBranch(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.selfActive)
                    foreach (var g in ActiveBranch(child.gameObject)) yield return g;
        }

        internal static void Wake(GameObject go)
        {
            foreach (var g in ActiveBranch(go).ToList())
                foreach (var c in g.components.ToList())
                    Activate(c);
        }

        static void Sleep(GameObject go)
        {
            foreach (var g in ActiveBranch(go).ToList())
                foreach (var c in g.components.ToList())
                {
                    Deactivate(c);
                    if (c is MonoBehaviour m) Coroutines.StopAll(m);
                }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.selfActive == value || go.destroyed) return;
            bool was = go.activeInHierarchy;
            if (!value && was)
            {
                go.selfActive = false;
                Sleep(go);
                return;
            }
            go.selfActive = value;
            if (!was && go.activeInHierarchy) Wake(go);
        }

        internal static void ParentChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (wasActive && !now) Sleep(go);
            else if (!wasActive && now) Wake(go);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (t > 0f) timedDestroy.Add((obj, Time.time + t));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Sleep(go);
                    DestroyTree(go);
                    go.transform.parentTransform?.children.Remove(go.transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    Deactivate(c);
                    EndComponent(c);
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    // Any other Object is only marked destroyed and no message is sent to it,
                    // whereas Unity sends a ScriptableObject OnDisable and OnDestroy.
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToList()) EndComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void EndComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour m)
            {
                Coroutines.StopAll(m);
                Invokes.Cancel(m, null);
                if (m.awoken) Messages.Send(m, "OnDestroy", null, false);
                behaviours.Remove(m);
            }
            c.OnDestroyInternal();
            c.destroyed = true;
        }

        /// <summary>The scene's objects (not prefab assets), active ones only unless asked.</summary>
        internal static IEnumerable<GameObject> AllObjects(bool includeInactive) =>
            objects.Where(g => !g.destroyed && !IsAsset(g) && (includeInactive || g.activeInHierarchy)).ToList();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) return AllObjects(includeInactive);
            return AllObjects(includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        internal static void UnloadScene(Scene scene)
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && g.sceneOf == scene).ToList())
                DestroyNow(go);
            pendingDestroy.Clear();
            timedDestroy.Clear();
        }

        internal static void Awaken(Scene scene)
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && g.sceneOf == scene && !g.isAsset).ToList())
                if (go.activeInHierarchy) Wake(go);
        }

        static void Each(string message)
        {
            foreach (var m in behaviours.ToList())
                if (m.live && !m.destroyed && m.started && Messages.Has(m, message))
                    Messages.Send(m, message, null, false);
        }

        static void RunStarts()
        {
            foreach (var m in behaviours.ToList())
                if (m.live && !m.destroyed && !m.started)
                {
                    m.started = true;
                    Messages.Send(m, "Start", null, false);
                }
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            // Every frame lasts Time.FrameTime of unscaled time, rather than the real time
            // measured between frames as in Unity.
            Time.unscaledDeltaTime = Time.FrameTime;
            Time.unscaledTime += Time.FrameTime;
            Time.deltaTime = Math.Min(Time.FrameTime * Time.timeScale, Time.maximumDeltaTime);
            Time.time += Time.deltaTime;
            Time.frameCount++;
            BeforeFrame?.Invoke();

            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                RunStarts();
                Each("FixedUpdate");
                FixedStep?.Invoke();
                Coroutines.Resume(Coroutines.Wait.FixedUpdate);
                Time.inFixedStep = false;
            }

            RunStarts();
            Each("Update");
            Invokes.Run();
            Coroutines.Resume(Coroutines.Wait.Frame);
            AfterUpdate?.Invoke();
            Each("LateUpdate");
            Coroutines.Resume(Coroutines.Wait.EndOfFrame);
            EndOfFrame?.Invoke();

            foreach (var (obj, time) in timedDestroy.Where(d => d.time <= Time.time).ToList())
            {
                timedDestroy.Remove((obj, time));
                Destroy(obj, 0f);
            }
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
            Scenes.ProcessPending();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }
    }
}
