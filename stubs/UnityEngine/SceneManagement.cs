// Engine stand-in: scene loading over the scenes that the player registers.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name { get { return sceneName; } }
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded != null) sceneLoaded(scene, LoadSceneMode.Single);
        }

        /// <summary>The scene is built at the end of this frame, after the old one is gone.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!Engine.sceneNames.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the build settings.");
                return;
            }
            Engine.pendingScene = sceneBuildIndex;
        }

        public static void LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }
    }
}
