// Stand-in for Unity (Unity.Jobs, Unity.Collections, Unity.Burst): jobs run at once on the calling thread.
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Method)]
    public class BurstCompileAttribute : Attribute { }
}

namespace Unity.Jobs
{
    public struct JobHandle
    {
        public void Complete() { }
        public static JobHandle CombineDependencies(JobHandle a, JobHandle b, JobHandle c) => default;
    }

    public interface IJob { void Execute(); }

    public static class IJobExtensions
    {
        /// <summary>Runs the job at once.</summary>
        public static JobHandle Schedule<T>(this T job, JobHandle dependsOn = default) where T : struct, IJob
        {
            // dependsOn is ignored and the job runs here on the calling thread, unlike Unity,
            // which queues it for worker threads once dependsOn completes.
            job.Execute();
            return default;
        }
    }
}

namespace Unity.Collections
{
    public enum Allocator { None, Temp, TempJob, Persistent }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)] public class ReadOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class WriteOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class DeallocateOnJobCompletionAttribute : Attribute { }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] items;
        public NativeArray(int length, Allocator allocator) { items = new T[length]; }
        public int Length => items.Length;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public void Dispose() => items = null;
    }

    public struct NativeList<T> : IDisposable where T : struct
    {
        List<T> items;
        public NativeList(int capacity, Allocator allocator) { items = new List<T>(capacity); }
        public int Length => items.Count;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public void Add(T item) => items.Add(item);
        public void Clear() => items.Clear();
        public void Dispose() => items = null;
    }
}
