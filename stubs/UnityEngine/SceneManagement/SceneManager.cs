// Stand-in for UnityEngine.SceneManagement and AsyncOperation: loading a scene ends the current scene's
// objects and runs the builder that the start registered for that name (StandIn.Scenes).
using System;
using StandIn;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only single loading exists in this stub; Unity's LoadSceneMode also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal int handle;
        internal string sceneName;
        internal int index;

        public string name => sceneName;
        public bool isLoaded => handle != 0 && Scenes.IsLoaded(this);

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        public static Scene GetActiveScene() => Scenes.Active;

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Scenes.IndexOf(sceneName));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            Scenes.Load(sceneBuildIndex, op);
            return op;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation exposes its load progress as a public progress property, which
        /// this stub keeps internal.
        /// </summary>
        internal float loadProgress;
        internal bool finished;

        public bool isDone => finished;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Finish() { finished = true; completed?.Invoke(this); }
    }
}
