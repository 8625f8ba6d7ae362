// Stand-in for UnityEngine.SceneManagement: the scenes exist only as Unity assets, so the host registers a
// builder for each scene name; loading one destroys what is not kept by DontDestroyOnLoad and runs the builder,
// with the lifecycle deferred until it is done, as when Unity loads a scene. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Host: the code that builds each scene's objects.</summary>
        public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static string active = "";

        internal static void reset() { active = ""; }

        public static void LoadScene(string sceneName)
        {
            if (!sceneBuilders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: the host has no such scene");
                return;
            }
            foreach (GameObject go in EngineHost.roots.ToArray())
                if (!go.dontDestroy) Object.Destroy(go);
            EngineHost.flushDestroyed();
            active = sceneName;
            EngineHost.log("scene: " + sceneName);
            EngineHost.beginBuild();
            try { build(); }
            finally { EngineHost.endBuild(); }
        }

        /// <summary>Reaches 0.9 at the next frame, then loads once allowSceneActivation is true, as Unity's load.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Action step = null;
            step = () =>
            {
                op.progressValue = 0.9f;
                if (!op.allowSceneActivation) { EngineHost.post(step); return; }
                LoadScene(sceneName);
                op.progressValue = 1f;
                op.isDone = true;
            };
            EngineHost.post(step);
            return op;
        }
    }
}
