// Part of the stand-in for the Unity engine: scenes and async operations.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly SceneData _data;
        internal Scene(SceneData data) { _data = data; }
        public string name => _data?.name;
        public bool isLoaded => _data != null && _data.loaded;
        public bool IsValid() => _data != null;
        public int handle => _data?.handle ?? 0;
        public static bool operator ==(Scene a, Scene b) => a._data == b._data;
        public static bool operator !=(Scene a, Scene b) => a._data != b._data;
        public override bool Equals(object o) => o is Scene s && s._data == _data;
        public override int GetHashCode() => _data?.handle ?? 0;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.s_loaded.Count;
        public static void LoadScene(string sceneName) => Engine.QueueLoad(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.QueueUnload(sceneName);
        public static Scene GetActiveScene() => new Scene(Engine.s_loaded.Count > 0 ? Engine.s_loaded[0] : null);
        public static Scene GetSceneAt(int index) => new Scene(Engine.s_loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(Engine.FindLoaded(name));
    }
}
