// Stand-in for the engine's UnityEngine.SceneManagement.SceneManager: loads a scene the host registered.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene loading.
    /// </summary>
    public static class SceneManager
    {
        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the scene registered
        /// with Engine.RegisterScene (Awake/OnEnable of its scripts after the build, Start before their first Update).</summary>
        public static void LoadScene(string _sceneName) => Engine.LoadScene(_sceneName);
    }
}
