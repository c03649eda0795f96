// Stand-in for engine namespaces the scripts import: Unity.Collections' NativeArray (a view over managed memory), UnityEngine.Rendering's IndexFormat, and empty placeholders for namespaces imported but unused.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    // Views managed memory: writes go straight into the owner's memory (e.g. Texture2D.GetRawTextureData).
    public struct NativeArray<T> : IEnumerable<T> where T : struct
    {
        private readonly T[] buffer;

        internal NativeArray(T[] shared)
        {
            buffer = shared;
        }

        public int Length
        {
            get { return buffer == null ? 0 : buffer.Length; }
        }

        public bool IsCreated
        {
            get { return buffer != null; }
        }

        public T this[int index]
        {
            get { return buffer[index]; }
            set { buffer[index] = value; }
        }

        public T[] ToArray()
        {
            return (T[])buffer.Clone();
        }

        public void Dispose()
        {
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)buffer).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16,
        UInt32
    }
}

namespace UnityEngine.Playables
{
    internal static class PlayablesPlaceholder
    {
    }
}

namespace UnityEngine.SubsystemsImplementation
{
    internal static class SubsystemsPlaceholder
    {
    }
}

namespace UnityEngine.ParticleSystemJobs
{
    internal static class ParticleSystemJobsPlaceholder
    {
    }
}
