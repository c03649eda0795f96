// Stand-in for Addressables asset references: a key (AssetGUID) whose LoadAssetAsync loads what the host registered under it; ReleaseAsset drops the loaded asset and any load still pending.
using System;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = "";

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid ?? "";
        }

        public string AssetGUID => m_AssetGUID;
        public object RuntimeKey => m_AssetGUID;
        public UnityEngine.Object Asset { get; private set; }

        /// <summary>
        /// Unlike Addressables, which logs an error when the reference already holds a load, each
        /// call here starts another load.
        /// </summary>
        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            return Addressables.Load<TObject>(m_AssetGUID, this, asset => Asset = asset);
        }

        public void ReleaseAsset()
        {
            Addressables.Cancel(this);
            Asset = null;
        }
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : UnityEngine.Object
    {
        public AssetReferenceT()
        {
        }

        public AssetReferenceT(string guid) : base(guid)
        {
        }

        public AsyncOperationHandle<TObject> LoadAssetAsync()
        {
            return LoadAssetAsync<TObject>();
        }
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject()
        {
        }

        public AssetReferenceGameObject(string guid) : base(guid)
        {
        }
    }
}
