// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (messages by name, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject => gameObjectRef;

        public Transform transform => gameObjectRef?.transformRef;

        public string tag
        {
            get { return gameObjectRef.tag; }
            set { gameObjectRef.tag = value; }
        }

        internal override string GetName() => gameObjectRef == null ? base.GetName() : gameObjectRef.name;

        internal override void SetName(string value)
        {
            if (gameObjectRef == null)
            {
                base.SetName(value);
            }
            else
            {
                gameObjectRef.name = value;
            }
        }

        public bool CompareTag(string tag) => gameObjectRef.tag == tag;

        public T GetComponent<T>() => gameObjectRef.GetComponent<T>();

        public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => gameObjectRef.TryGetComponent(out component);

        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => gameObjectRef.GetComponents(results);

        public Component[] GetComponents(Type type) => gameObjectRef.GetComponents(type);

        public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type type) => gameObjectRef.GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive) => gameObjectRef.GetComponentInChildren(type, includeInactive);

        public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(List<T> results) => gameObjectRef.GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObjectRef.GetComponentsInChildren(includeInactive, results);

        public Component[] GetComponentsInChildren(Type type) => gameObjectRef.GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => gameObjectRef.GetComponentsInChildren(type, includeInactive);

        public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => gameObjectRef.GetComponentInParent<T>(includeInactive);

        public Component GetComponentInParent(Type type) => gameObjectRef.GetComponentInParent(type, false);

        public Component GetComponentInParent(Type type, bool includeInactive) => gameObjectRef.GetComponentInParent(type, includeInactive);

        public T[] GetComponentsInParent<T>() => gameObjectRef.GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive) => gameObjectRef.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (this is MonoBehaviour mb && !isDestroyed)
                {
                    Engine.Refresh(mb);
                }
            }
        }

        public bool isActiveAndEnabled => !isDestroyed && enabledFlag && gameObjectRef != null && gameObjectRef.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool isOn;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (isDestroyed || gameObjectRef == null || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = Messages.CallByName(this, methodName) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (isDestroyed || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);

        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);

        public void CancelInvoke() => Invokes.Cancel(this, null);

        public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);

        public bool IsInvoking() => Invokes.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Invokes.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
