// Stand-in for Unity's UnityEngine.SceneManagement: scene names only; loading destroys what DontDestroyOnLoad does not keep.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name => sceneName;
    }

    public static class SceneManager
    {
        const string FirstScene = "Main";
        static Scene active = new Scene(FirstScene);
        static string pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        // The load happens at the end of the current (or next) frame, as in Unity: the old scene's objects are destroyed
        // (those kept with DontDestroyOnLoad stay), `sceneName` becomes the active scene and sceneLoaded is raised.
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void FinishLoad()
        {
            if (pending == null) return;
            var name = pending;
            pending = null;
            foreach (var go in Engine.LiveObjects())
                if (go.transformField.parentField == null && !go.keepOnLoad) Engine.DestroyNow(go);
            active = new Scene(name);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = new Scene(FirstScene);
            pending = null;
            sceneLoaded = null;
        }
    }
}
