// Stand-in for Unity's SceneManager. Scenes are registered by name with the code that builds them
// (Register is a host member); an async load waits for allowSceneActivation, then replaces the
// scene on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
        private static string active = "";

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
            active = "";
        }

        public static void Register(string name, Action build)
        {
            scenes[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = active };
        }

        /// <summary>
        /// Destroys the scene's objects (not DontDestroyOnLoad ones, not assets), then builds the new
        /// one.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            foreach (GameObject go in Object.Live<GameObject>().Where(g => g && g.transform.parent == null && !g.dontDestroyOnLoad && !g.isAsset).ToArray())
                Engine.DestroyNow(go);
            pending.Clear();
            active = name;
            Engine.Build(build);
        }

        public static AsyncOperation LoadSceneAsync(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return null;
            }
            AsyncOperation operation = new AsyncOperation { scene = name };
            pending.Add(operation);
            return operation;
        }

        internal static void ActivatePending()
        {
            AsyncOperation ready = pending.FirstOrDefault(o => o.allowSceneActivation);
            if (ready == null)
                return;
            LoadScene(ready.scene);
            ready.isDone = true;
        }
    }
}
