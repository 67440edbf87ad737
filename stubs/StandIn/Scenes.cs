// The scenes the engine would load: the start registers a builder for each scene name, in build order;
// SceneManager.LoadSceneAsync ends the current scene's objects at the end of the frame and runs the named
// builder, whose objects wake when it is done.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Scenes
    {
        static readonly List<(string name, Action build)> registry = new List<(string, Action)>();
        static int nextHandle = 1;
        static (int index, AsyncOperation op)? pending;

        internal static Scene Active = new Scene { handle = 0, sceneName = "", index = -1 };
        internal static readonly Scene DontDestroy = new Scene { handle = -1, sceneName = "DontDestroyOnLoad", index = -1 };

        /// <summary>Registers the builder of a scene; the build index is the order of registration.</summary>
        public static void Register(string name, Action build)
        {
            registry.RemoveAll(r => r.name == name);
            registry.Add((name, build));
        }

        internal static int IndexOf(string name) => registry.FindIndex(r => r.name == name);

        internal static bool IsLoaded(Scene scene) => scene.handle == Active.handle || scene.handle == DontDestroy.handle;

        internal static void Load(int index, AsyncOperation op)
        {
            if (index < 0 || index >= registry.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (op != null) op.loadProgress = 0.9f;
            pending = (index, op);
        }

        internal static void ProcessPending()
        {
            if (pending == null) return;
            var (index, op) = pending.Value;
            if (op != null && !op.allowSceneActivation) return;
            pending = null;
            LoadNow(index);
            op?.Finish();
        }

        /// <summary>Loads a scene at once: the start loads the first one so.</summary>
        public static void LoadNow(string name) => LoadNow(IndexOf(name));

        static void LoadNow(int index)
        {
            Host.UnloadScene(Active);
            UnityEngine.InputSystem.InputRuntime.UnloadUnused();
            var (name, build) = registry[index];
            Active = new Scene { handle = nextHandle++, sceneName = name, index = index };
            Host.Building = true;
            try { build(); }
            finally { Host.Building = false; }
            Time.levelLoadTime = Time.time;
            Host.Awaken(Active);
            SceneManager.RaiseLoaded(Active);
        }
    }
}
