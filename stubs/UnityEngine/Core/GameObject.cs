// Stand-in for the Unity engine's GameObject: components, activation (OnEnable/OnDisable propagation), tag, layer, scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfFlag = true;
        internal SceneData sceneData;
        internal bool destroying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            sceneData = SceneManager.CurrentBuildScene;
            Engine.RegisterGameObject(this);
            Attach(new Transform());
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public GameObject gameObject => this;

        public Transform transform => transformRef;

        /// <summary>
        /// Any string is stored as the tag in this stub, while Unity throws a UnityException when
        /// the tag is not defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored in this stub, while Unity logs an error and rejects a layer outside
        /// the range 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !activeSelfFlag)
                {
                    return false;
                }
                Transform p = transformRef == null ? null : transformRef.parentRef;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public Scene scene
        {
            get
            {
                Transform root = transformRef.root;
                return new Scene(root.gameObject.sceneData);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (isDestroyed || activeSelfFlag == value)
            {
                return;
            }
            activeSelfFlag = value;
            Engine.RefreshTree(this);
        }

        internal void Attach(Component c)
        {
            c.gameObjectRef = this;
            if (c is Transform t)
            {
                if (transformRef != null)
                {
                    components.Remove(transformRef);
                    transformRef.ReplaceWith(t);
                }
                transformRef = t;
                components.Insert(0, t);
                return;
            }
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.RegisterBehaviour(mb);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            // On a destroyed object this stub quietly returns null, while Unity throws a
            // MissingReferenceException for calls on a destroyed GameObject.
            if (isDestroyed)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transformRef is RectTransform))
                {
                    Attach(new RectTransform());
                    return transformRef;
                }
                Debug.LogWarning("A GameObject can only hold one Transform.");
                return transformRef is RectTransform || componentType == typeof(Transform) ? transformRef : null;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType + ".");
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null && !needed.IsAbstract)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                Engine.Refresh(mb);
            }
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            components.Remove(c);
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default : (T)(object)c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in components.ToArray())
            {
                if (!c.isDestroyed && c is T t)
                {
                    results.Add(t);
                }
            }
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in components.ToArray())
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Subtree(includeInactive))
            {
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (GameObject go in Subtree(includeInactive))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.isDestroyed && c is T t)
                    {
                        results.Add(t);
                    }
                }
            }
        }

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in Subtree(includeInactive))
            {
                list.AddRange(go.GetComponents(type));
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            Component c = GetComponentInParent(typeof(T), includeInactive);
            return c == null ? default : (T)(object)c;
        }

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    list.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return list.ToArray();
        }

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (isDestroyed || (!includeInactive && !activeInHierarchy))
            {
                yield break;
            }
            yield return this;
            foreach (Transform child in transformRef.children.ToArray())
            {
                foreach (GameObject go in child.gameObject.Subtree(includeInactive))
                {
                    yield return go;
                }
            }
        }
    }
}
