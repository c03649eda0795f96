// Stand-in for Unity Addressables: asset references load the object the host registered under their key; the load completes on the next frame (Failed when nothing fits the key).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();
        private static readonly List<IPendingLoad> pending = new List<IPendingLoad>();
        private static AddressablesRunner runner;

        static Addressables()
        {
            Engine.OnReset += () =>
            {
                assets.Clear();
                pending.Clear();
            };
        }

        public static void Register(string key, UnityEngine.Object asset)
        {
            if (asset == null)
            {
                assets.Remove(key ?? "");
            }
            else
            {
                assets[key ?? ""] = asset;
            }
        }

        private static UnityEngine.Object Lookup(string key)
        {
            return assets.TryGetValue(key ?? "", out UnityEngine.Object asset) && asset ? asset : null;
        }

        /// <summary>
        /// Unlike Addressables, which resolves keys through its content catalog, this stub only
        /// finds what Register stored, and the handle is done no sooner than the next frame on
        /// which the runner ticks.
        /// </summary>
        internal static AsyncOperationHandle<TObject> Load<TObject>(string key, object owner, Action<UnityEngine.Object> onSucceeded)
        {
            LoadOperation<TObject> op = new LoadOperation<TObject>(key, Time.frameCount, owner, Lookup, onSucceeded);
            pending.Add(op);
            if (!runner)
            {
                GameObject go = new GameObject("AddressablesRunner");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<AddressablesRunner>();
            }
            return new AsyncOperationHandle<TObject>(op);
        }

        internal static void Cancel(object owner)
        {
            pending.RemoveAll(p => p.Owner == owner);
        }

        internal static void Tick()
        {
            int frame = Time.frameCount;
            List<IPendingLoad> due = pending.FindAll(p => p.Frame < frame);
            pending.RemoveAll(p => p.Frame < frame);
            foreach (IPendingLoad op in due)
            {
                op.Complete();
            }
        }
    }

    internal sealed class AddressablesRunner : MonoBehaviour
    {
        private void Update()
        {
            Addressables.Tick();
        }
    }
}
