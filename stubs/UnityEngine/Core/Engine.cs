// Stand-in for the Unity engine's player loop: the host's frame entry (Engine.Frame/Reset), object registry, activation and destruction.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly List<GameObject> pending = new List<GameObject>();
        private static readonly HashSet<GameObject> pendingSet = new HashSet<GameObject>();
        private static int suspended;
        private static GameObject prefabRoot;

        internal static bool InFrame { get; private set; }

        public static event Action OnReset;

        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool RethrowExceptions { get; set; }

        public static Transform PrefabRoot
        {
            get
            {
                if (!prefabRoot)
                {
                    prefabRoot = new GameObject("Prefabs");
                    prefabRoot.SetActive(false);
                    Object.DontDestroyOnLoad(prefabRoot);
                }
                return prefabRoot.transform;
            }
        }

        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);

        public static void Frame(float deltaTime)
        {
            if (InFrame)
            {
                throw new InvalidOperationException("Engine.Frame cannot be called from inside a frame.");
            }
            InFrame = true;
            try
            {
                ProcessDestroyQueue();
                Time.Advance(deltaTime);
                ProcessPending();
                RunStarts();
                int steps = 0;
                while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6 && Time.fixedDeltaTime > 0f)
                {
                    // Catch-up stops after 50 fixed steps in one frame, and fixed time then jumps
                    // to the current time. Unity limits catch-up by Time.maximumDeltaTime, not by
                    // a step count.
                    if (++steps > 50)
                    {
                        Time.fixedTimeD = Time.timeD;
                        break;
                    }
                    Time.fixedTimeD += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    try
                    {
                        RunMessage("FixedUpdate");
                        Coroutines.FixedStep();
                    }
                    finally
                    {
                        Time.inFixedStep = false;
                    }
                }
                RunMessage("Update");
                Coroutines.Resume(false);
                Invokes.Run();
                RunMessage("LateUpdate");
                Coroutines.Resume(true);
                ProcessDestroyQueue();
                SceneManager.ProcessOperations();
                ProcessDestroyQueue();
                gameObjects.RemoveAll(g => g.isDestroyed);
                behaviours.RemoveAll(b => b.isDestroyed);
                scriptables.RemoveAll(s => s.isDestroyed);
            }
            finally
            {
                InFrame = false;
            }
        }

        public static void Reset()
        {
            suspended = 0;
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.isDestroyed && go.transformRef.parentRef == null)
                {
                    DestroyGameObject(go);
                }
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.isDestroyed)
                {
                    DestroyGameObject(go);
                }
            }
            foreach (ScriptableObject so in scriptables.ToArray())
            {
                DestroyNow(so);
            }
            gameObjects.Clear();
            behaviours.Clear();
            scriptables.Clear();
            destroyQueue.Clear();
            pending.Clear();
            pendingSet.Clear();
            prefabRoot = null;
            Coroutines.Clear();
            Invokes.Clear();
            SceneManager.Reset();
            Time.Reset();
            PlayerPrefs.DeleteAll();
            Application.Reset();
            Screen.Reset();
            Resources.Clear();
            Random.ResetState();
            Exceptions.Clear();
            OnReset?.Invoke();
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null)
            {
                e = tie.InnerException;
            }
            Exceptions.Add(e);
            Debug.LogException(e);
            if (RethrowExceptions)
            {
                ExceptionDispatchInfo.Capture(e).Throw();
            }
        }

        internal static void RegisterGameObject(GameObject go) => gameObjects.Add(go);

        internal static void RegisterBehaviour(MonoBehaviour b) => behaviours.Add(b);

        internal static void RegisterScriptableObject(ScriptableObject so) => scriptables.Add(so);

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.isDestroyed)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
            foreach (ScriptableObject so in scriptables.ToArray())
            {
                if (!so.isDestroyed && type.IsInstanceOfType(so))
                {
                    yield return so;
                }
            }
        }

        internal static void Suspend() => suspended++;

        internal static void Resume()
        {
            if (--suspended <= 0)
            {
                suspended = 0;
                ProcessPending();
            }
        }

        internal static void MarkPending(GameObject go)
        {
            if (pendingSet.Add(go))
            {
                pending.Add(go);
            }
        }

        private static void ProcessPending()
        {
            while (pending.Count > 0 && suspended == 0)
            {
                GameObject[] list = pending.ToArray();
                pending.Clear();
                pendingSet.Clear();
                foreach (GameObject go in list)
                {
                    if (go.isDestroyed)
                    {
                        continue;
                    }
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Refresh(mb);
                        }
                    }
                }
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.isDestroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Refresh(mb);
                }
            }
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void Refresh(MonoBehaviour b)
        {
            GameObject go = b.gameObjectRef;
            if (b.isDestroyed || go == null || go.destroying)
            {
                return;
            }
            if (suspended > 0)
            {
                MarkPending(go);
                return;
            }
            if (!go.activeInHierarchy)
            {
                if (b.isOn)
                {
                    b.isOn = false;
                    Messages.Send(b, "OnDisable");
                }
                Coroutines.StopAll(b);
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Send(b, "Awake");
                if (b.isDestroyed || !go.activeInHierarchy)
                {
                    Refresh(b);
                    return;
                }
            }
            if (b.enabledFlag && !b.isOn)
            {
                b.isOn = true;
                Messages.Send(b, "OnEnable");
            }
            else if (!b.enabledFlag && b.isOn)
            {
                b.isOn = false;
                Messages.Send(b, "OnDisable");
            }
        }

        internal static void Wake(ScriptableObject so)
        {
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.isDestroyed && b.isOn && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    object result = Messages.Send(b, "Start");
                    if (result is System.Collections.IEnumerator routine && !b.isDestroyed && b.gameObjectRef.activeInHierarchy)
                    {
                        Coroutines.Start(b, routine, "Start");
                    }
                }
            }
        }

        private static void RunMessage(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.isDestroyed && b.isOn && b.started && b.isActiveAndEnabled)
                {
                    Messages.Send(b, message);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeD + Math.Max(0f, delay)));
        }

        private static void ProcessDestroyQueue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < destroyQueue.Count; i++)
                {
                    if (Object.IsNull(destroyQueue[i].Key))
                    {
                        destroyQueue.RemoveAt(i--);
                    }
                    else if (destroyQueue[i].Value <= Time.timeD + 1e-6)
                    {
                        due.Add(destroyQueue[i].Key);
                        destroyQueue.RemoveAt(i--);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                // Destroying a Transform here destroys its whole game object. Unity refuses to
                // destroy a Transform component and logs an error instead.
                DestroyGameObject(((Transform)obj).gameObject);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.isOn)
                    {
                        b.isOn = false;
                        Messages.Send(b, "OnDisable");
                    }
                    if (b.awoken)
                    {
                        Messages.Send(b, "OnDestroy");
                    }
                    Coroutines.StopAll(b);
                    Invokes.Cancel(b, null);
                }
                c.gameObjectRef?.RemoveComponent(c);
                c.isDestroyed = true;
            }
            else if (obj is ScriptableObject so)
            {
                Messages.Send(so, "OnDisable");
                Messages.Send(so, "OnDestroy");
                so.isDestroyed = true;
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.isDestroyed || go.destroying)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>(go.Subtree(true));
            foreach (GameObject g in all)
            {
                g.destroying = true;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour b && b.isOn)
                    {
                        b.isOn = false;
                        Messages.Send(b, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour b)
                    {
                        if (b.awoken)
                        {
                            Messages.Send(b, "OnDestroy");
                        }
                        Coroutines.StopAll(b);
                        Invokes.Cancel(b, null);
                    }
                }
            }
            Transform t = go.transformRef;
            if (t.parentRef != null)
            {
                t.parentRef.children.Remove(t);
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    c.isDestroyed = true;
                }
                g.isDestroyed = true;
            }
        }
    }

    internal static class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (!cache.TryGetValue(type, out Dictionary<string, MethodInfo> methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                cache[type] = methods;
            }
            if (methods.TryGetValue(name, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            methods[name] = found;
            return found;
        }

        internal static object Send(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, null);
            }
            catch (Exception e)
            {
                Engine.Report(e);
                return null;
            }
        }

        internal static object CallByName(Object target, string name)
        {
            if (Find(target.GetType(), name) == null)
            {
                Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " which could not be found.");
                return null;
            }
            return Send(target, name);
        }
    }

    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
            public int frame;
            public bool cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            entries.Add(new Entry { owner = owner, method = method, due = Time.timeD + Math.Max(0f, delay), repeat = repeat, frame = Time.frameCount });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in entries)
            {
                if (e.owner == owner && (method == null || e.method == method))
                {
                    e.cancelled = true;
                }
            }
            entries.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return entries.Exists(e => !e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }

        internal static void Run()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (e.cancelled || e.owner.isDestroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (e.frame >= Time.frameCount || e.due > Time.timeD + 1e-6)
                {
                    continue;
                }
                if (e.repeat > 0f)
                {
                    e.due += e.repeat;
                }
                else
                {
                    e.cancelled = true;
                }
                e.frame = Time.frameCount;
                Messages.CallByName(e.owner, e.method);
            }
            entries.RemoveAll(e => e.cancelled);
        }

        internal static void Clear() => entries.Clear();
    }
}
