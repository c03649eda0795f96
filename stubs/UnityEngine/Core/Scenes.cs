// Stand-in for the Unity engine's scenes: Scene, SceneManager (host-registered scene builders) and AsyncOperation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;
        internal Action onActivate;
        internal int createdFrame;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// priority is stored but ignored: ProcessOperations always takes the oldest queued
        /// operation first, whereas Unity uses priority to order pending async operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove
            {
                completedHandlers -= value;
            }
        }

        internal void Complete()
        {
            if (isDone)
            {
                return;
            }
            try
            {
                onActivate?.Invoke();
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
            progress = 1f;
            isDone = true;
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            handlers?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        private static int nextHandle;

        internal readonly string name;
        internal readonly int buildIndex;
        internal readonly int handle;
        internal bool loaded = true;

        internal SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
            handle = ++nextHandle;
        }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;
        public int buildIndex => data == null ? -1 : data.buildIndex;
        public int handle => data == null ? 0 : data.handle;
        public bool isLoaded => data != null && data.loaded;

        public bool IsValid() => data != null && data.loaded;

        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.transformRef.parentRef == null && go.sceneData == data && data != null)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<string> buildOrder = new List<string>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static SceneData active;
        private static SceneData building;

        internal static SceneData DontDestroyScene { get; private set; }

        internal static SceneData CurrentBuildScene => building ?? active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            Reset();
        }

        internal static void Register(string name, Action build)
        {
            if (!builders.ContainsKey(name))
            {
                buildOrder.Add(name);
            }
            builders[name] = build;
        }

        internal static void Reset()
        {
            builders.Clear();
            buildOrder.Clear();
            loaded.Clear();
            operations.Clear();
            building = null;
            DontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
            active = new SceneData("Main", 0);
            loaded.Add(active);
        }

        public static int sceneCount => loaded.Count;

        public static int sceneCountInBuildSettings => buildOrder.Count;

        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !loaded.Contains(scene.data))
            {
                return false;
            }
            active = scene.data;
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in loaded)
            {
                if (d.name == name)
                {
                    return new Scene(d);
                }
            }
            return default;
        }

        public static Scene CreateScene(string sceneName)
        {
            SceneData d = new SceneData(sceneName, -1);
            loaded.Add(d);
            return new Scene(d);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (!go || !scene.IsValid())
            {
                return;
            }
            if (go.transformRef.parentRef != null)
            {
                Debug.LogError("Gameobject is not a root in a scene");
                return;
            }
            go.sceneData = scene.data;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName ?? ""))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered with Engine.RegisterScene.");
                return;
            }
            if (Engine.InFrame)
            {
                AsyncOperation op = Queue(() => Load(sceneName, mode));
                op.createdFrame = int.MinValue;
            }
            else
            {
                Load(sceneName, mode);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName ?? ""))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered with Engine.RegisterScene.");
                return null;
            }
            return Queue(() => Load(sceneName, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || loaded.Count <= 1)
            {
                return null;
            }
            return Queue(() => Unload(scene.data));
        }

        private static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < buildOrder.Count ? buildOrder[buildIndex] : null;

        private static AsyncOperation Queue(Action run)
        {
            AsyncOperation op = new AsyncOperation { onActivate = run, createdFrame = Time.frameCount };
            operations.Add(op);
            return op;
        }

        internal static void ProcessOperations()
        {
            while (operations.Count > 0)
            {
                AsyncOperation op = operations[0];
                if (op.createdFrame >= Time.frameCount)
                {
                    return;
                }
                op.progress = 0.9f;
                if (!op.allowSceneActivation)
                {
                    return;
                }
                operations.RemoveAt(0);
                op.Complete();
            }
        }

        private static void Unload(SceneData data)
        {
            foreach (GameObject go in new Scene(data).GetRootGameObjects())
            {
                Engine.DestroyNow(go);
            }
            data.loaded = false;
            loaded.Remove(data);
            if (active == data)
            {
                active = loaded[0];
            }
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.AllGameObjects())
                {
                    if (!go.isDestroyed && go.transformRef.parentRef == null && go.sceneData != DontDestroyScene)
                    {
                        Engine.DestroyNow(go);
                    }
                }
                foreach (SceneData d in loaded.ToArray())
                {
                    d.loaded = false;
                }
                loaded.Clear();
            }
            SceneData data = new SceneData(sceneName, buildOrder.IndexOf(sceneName));
            loaded.Add(data);
            if (mode == LoadSceneMode.Single)
            {
                active = data;
                Time.levelLoadD = Time.timeD;
            }
            SceneData outer = building;
            building = data;
            Engine.Suspend();
            try
            {
                builders[sceneName]();
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
            finally
            {
                building = outer;
                Engine.Resume();
            }
            sceneLoaded?.Invoke(new Scene(data), mode);
        }
    }
}
