// Stand-in for Unity's ResourceManagement async operations: a handle to a load that completes on a later frame, with Status, Result and a Completed event (a handler added after completion runs at once).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly LoadOperation<TObject> op;

        internal AsyncOperationHandle(LoadOperation<TObject> op)
        {
            this.op = op;
        }

        /// <summary>
        /// On a default handle this stub gives None and a default Result, while Addressables throws
        /// for any invalid handle.
        /// </summary>
        public AsyncOperationStatus Status => op == null ? AsyncOperationStatus.None : op.Status;
        public TObject Result => op == null ? default : op.Result;
        public bool IsDone => op != null && op.Status != AsyncOperationStatus.None;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { op?.AddCompleted(value); }
            remove { op?.RemoveCompleted(value); }
        }
    }

    internal interface IPendingLoad
    {
        int Frame { get; }
        object Owner { get; }
        void Complete();
    }

    internal sealed class LoadOperation<TObject> : IPendingLoad
    {
        private readonly string key;
        private readonly Func<string, UnityEngine.Object> lookup;
        private readonly Action<UnityEngine.Object> onSucceeded;
        private List<Action<AsyncOperationHandle<TObject>>> completed = new List<Action<AsyncOperationHandle<TObject>>>();

        public LoadOperation(string key, int frame, object owner, Func<string, UnityEngine.Object> lookup, Action<UnityEngine.Object> onSucceeded)
        {
            this.key = key;
            Frame = frame;
            Owner = owner;
            this.lookup = lookup;
            this.onSucceeded = onSucceeded;
        }

        public int Frame { get; }
        public object Owner { get; }
        public AsyncOperationStatus Status { get; private set; }
        public TObject Result { get; private set; }

        public void AddCompleted(Action<AsyncOperationHandle<TObject>> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (Status == AsyncOperationStatus.None)
            {
                completed.Add(handler);
            }
            else
            {
                Run(handler);
            }
        }

        public void RemoveCompleted(Action<AsyncOperationHandle<TObject>> handler)
        {
            completed.Remove(handler);
        }

        public void Complete()
        {
            UnityEngine.Object asset = lookup(key);
            if (asset is TObject result)
            {
                Result = result;
                Status = AsyncOperationStatus.Succeeded;
                onSucceeded?.Invoke(asset);
            }
            else
            {
                // A missing key only logs a warning here; Addressables logs an error and sets
                // OperationException, which this handle does not offer.
                Status = AsyncOperationStatus.Failed;
                Debug.LogWarning("Addressables: nothing of type " + typeof(TObject).Name + " is registered under the key '" + key + "'.");
            }
            List<Action<AsyncOperationHandle<TObject>>> handlers = completed;
            completed = new List<Action<AsyncOperationHandle<TObject>>>();
            foreach (Action<AsyncOperationHandle<TObject>> handler in handlers)
            {
                Run(handler);
            }
        }

        private void Run(Action<AsyncOperationHandle<TObject>> handler)
        {
            try
            {
                handler(new AsyncOperationHandle<TObject>(this));
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }
    }
}
