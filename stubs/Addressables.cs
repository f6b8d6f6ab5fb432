// Stand-in for Unity's Addressables package (it cannot be had here): a reference leads to a
// placeholder asset the host's part made; loads complete on a later frame, and a reference to
// nothing fails.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>
    /// This is a class here, while Unity's AsyncOperationHandle&lt;T&gt; is a struct.
    /// </summary>
    public class AsyncOperationHandle<T>
    {
        public AsyncOperationStatus Status { get; private set; }
        public T Result { get; private set; }
        public event Action<AsyncOperationHandle<T>> Completed;

        internal void Complete(T result)
        {
            Result = result;
            Status = result == null ? AsyncOperationStatus.Failed : AsyncOperationStatus.Succeeded;
            Completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    /// <summary>
    /// Built from the asset object itself, while Unity's AssetReference is built from the asset's
    /// GUID string.
    /// </summary>
    public class AssetReference(Object asset = null)
    {
        internal readonly Object asset = asset;
        public AsyncOperationHandle<T> LoadAssetAsync<T>() where T : class => Addressables.Load(() => asset as T);
    }

    public class AssetReferenceGameObject(GameObject asset = null) : AssetReference(asset) { }

    public static class Addressables
    {
        public static AsyncOperationHandle<GameObject> InstantiateAsync(AssetReference reference, Transform parent) => Load(() =>
        {
            if (!(reference.asset is GameObject prefab)) return null;
            var instance = Object.Instantiate(prefab);
            instance.transform.SetParent(parent);
            return instance;
        });

        internal static AsyncOperationHandle<T> Load<T>(Func<T> load)
        {
            var handle = new AsyncOperationHandle<T>();
            Engine.NextFrame(() => handle.Complete(load()));
            return handle;
        }
    }
}
