// Stand-in for Unity (Unity.Entities, Unity.Transforms, Unity.Core): worlds, systems, entities and their storage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Collections;
using Unity.Core;
using Unity.Jobs;

namespace Unity.Core
{
    public struct TimeData
    {
        public float DeltaTime;
    }
}

namespace Unity.Entities
{
    public interface IComponentData { }
    public interface ISharedComponentData { }

    public struct Entity : IEquatable<Entity>
    {
        public int Index, Version;
        public bool Equals(Entity o) => Index == o.Index && Version == o.Version;
        public override bool Equals(object o) => o is Entity e && Equals(e);
        public override int GetHashCode() => HashCode.Combine(Index, Version);
        public override string ToString() => $"Entity({Index}:{Version})";
    }

    public struct ComponentType
    {
        public Type Type;
        public bool IsChunkComponent;
        public static implicit operator ComponentType(Type t) => new ComponentType { Type = t };
        public static ComponentType ReadWrite<T>() => typeof(T);
        public static ComponentType ChunkComponent<T>() => new ComponentType { Type = typeof(T), IsChunkComponent = true };
    }

    internal class Archetype
    {
        public Type[] Types;
        public readonly List<Entity> Entities = new List<Entity>();
        /// <summary>One chunk an archetype here, so each chunk component has one value.</summary>
        public readonly Dictionary<Type, object> ChunkData = new Dictionary<Type, object>();
        public bool Has(IEnumerable<Type> types) => types.All(Types.Contains);
    }

    public struct EntityArchetype
    {
        internal Archetype Archetype;
    }

    public class EntityManager
    {
        class Record { public Archetype Archetype; public int Version; public Dictionary<Type, object> Values; }

        readonly Dictionary<string, Archetype> archetypes = new Dictionary<string, Archetype>();
        readonly Dictionary<int, Record> records = new Dictionary<int, Record>();
        int nextIndex;

        public EntityArchetype CreateArchetype(params ComponentType[] types)
        {
            string key = string.Join(",", types.Select(t => (t.IsChunkComponent ? "chunk:" : "") + t.Type.FullName).Distinct().OrderBy(s => s));
            if (!archetypes.TryGetValue(key, out var a))
            {
                a = archetypes[key] = new Archetype { Types = types.Where(t => !t.IsChunkComponent).Select(t => t.Type).Distinct().ToArray() };
                foreach (var t in types.Where(t => t.IsChunkComponent)) a.ChunkData[t.Type] = Activator.CreateInstance(t.Type);
            }
            return new EntityArchetype { Archetype = a };
        }

        public Entity CreateEntity(params ComponentType[] types) => CreateEntity(CreateArchetype(types));

        public Entity CreateEntity(EntityArchetype archetype)
        {
            // Indices only grow, and every entity starts at version 1, so the index of a destroyed
            // entity is never reused, unlike Unity, which recycles indices and bumps the version.
            var e = new Entity { Index = ++nextIndex, Version = 1 };
            var a = archetype.Archetype;
            records[e.Index] = new Record { Archetype = a, Version = 1, Values = a.Types.ToDictionary(t => t, t => Activator.CreateInstance(t)) };
            a.Entities.Add(e);
            return e;
        }

        public bool Exists(Entity e) => records.TryGetValue(e.Index, out var r) && r.Version == e.Version;

        public void DestroyEntity(Entity e)
        {
            var r = Get(e);
            r.Archetype.Entities.Remove(e);
            records.Remove(e.Index);
        }

        public void AddComponent<T>(Entity e) => AddComponent(e, typeof(T));

        /// <summary>Moves the entity to the archetype with the added type, keeping its values.</summary>
        public void AddComponent(Entity e, ComponentType type)
        {
            var r = Get(e);
            if (r.Archetype.Types.Contains(type.Type)) return;
            var old = r.Archetype;
            var chunkTypes = old.ChunkData.Keys.Select(t => new ComponentType { Type = t, IsChunkComponent = true });
            r.Archetype = CreateArchetype(old.Types.Select(t => (ComponentType)t).Concat(chunkTypes).Append(type).ToArray()).Archetype;
            old.Entities.Remove(e);
            r.Archetype.Entities.Add(e);
            r.Values[type.Type] = Activator.CreateInstance(type.Type);
        }

        public bool HasComponent<T>(Entity e) => Get(e).Archetype.Types.Contains(typeof(T));
        public T GetComponentData<T>(Entity e) where T : struct, IComponentData => (T)GetValue(e, typeof(T));
        public void SetComponentData<T>(Entity e, T value) where T : struct, IComponentData => SetValue(e, value);
        public T GetSharedComponentData<T>(Entity e) where T : struct, ISharedComponentData => (T)GetValue(e, typeof(T));
        public void SetSharedComponentData<T>(Entity e, T value) where T : struct, ISharedComponentData => SetValue(e, value);

        internal object GetValue(Entity e, Type t) =>
            Get(e).Values.TryGetValue(t, out var v) ? v : throw new ArgumentException($"{e} has no {t.Name}");

        internal void SetValue<T>(Entity e, T value)
        {
            var r = Get(e);
            if (!r.Values.ContainsKey(typeof(T))) throw new ArgumentException($"{e} has no {typeof(T).Name}");
            r.Values[typeof(T)] = value;
        }

        Record Get(Entity e) =>
            records.TryGetValue(e.Index, out var r) && r.Version == e.Version ? r : throw new ArgumentException($"{e} does not exist");

        /// <summary>The entities that have every one of the types, in archetype then creation order; a copy, so callers may change the world.</summary>
        internal List<Entity> Query(IEnumerable<Type> types) =>
            archetypes.Values.Where(a => a.Has(types)).SelectMany(a => a.Entities).ToList();

        /// <summary>The living entities with their component types, for the console player.</summary>
        internal IEnumerable<(Entity, Type[])> All => archetypes.Values.SelectMany(a => a.Entities.Select(e => (e, a.Types)));
    }

    public struct EntityQuery
    {
        internal EntityManager Manager;
        internal Type[] Types;
        public int CalculateEntityCount() => Manager.Query(Types).Count;

        public NativeArray<T> ToComponentDataArray<T>(Allocator allocator) where T : struct, IComponentData
        {
            var list = Manager.Query(Types);
            var array = new NativeArray<T>(list.Count, allocator);
            for (int i = 0; i < list.Count; i++) array[i] = Manager.GetComponentData<T>(list[i]);
            return array;
        }
    }

    public struct BlobAssetReference<T> where T : struct
    {
        T[] box;
        public static BlobAssetReference<T> Create(T value) => new BlobAssetReference<T> { box = new[] { value } };
        public ref T Value => ref box[0];
        public void Dispose() => box = null;
        public override string ToString() => box == null ? "null" : $"Blob({box[0]})";
    }

    [AttributeUsage(AttributeTargets.Class)] public class DisableAutoCreationAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class RequiresEntityConversionAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class UpdateBeforeAttribute : Attribute { public Type SystemType; public UpdateBeforeAttribute(Type t) { SystemType = t; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class UpdateAfterAttribute : Attribute { public Type SystemType; public UpdateAfterAttribute(Type t) { SystemType = t; } }

    [AttributeUsage(AttributeTargets.Class)]
    public class UpdateInGroupAttribute : Attribute { public Type GroupType; public UpdateInGroupAttribute(Type t) { GroupType = t; } }

    [AttributeUsage(AttributeTargets.Struct)]
    public class RequireComponentTagAttribute : Attribute { public Type[] TagComponents; public RequireComponentTagAttribute(params Type[] t) { TagComponents = t; } }

    public class GameObjectConversionSystem { }

    public interface IConvertGameObjectToEntity
    {
        void Convert(Entity entity, EntityManager dstManager, GameObjectConversionSystem conversionSystem);
    }

    public class World
    {
        static World defaultWorld;
        readonly Dictionary<Type, ComponentSystemBase> systems = new Dictionary<Type, ComponentSystemBase>();
        public EntityManager EntityManager { get; } = new EntityManager();

        /// <summary>Made on first use, holding every system class of the loaded assemblies that lacks [DisableAutoCreation].</summary>
        public static World DefaultGameObjectInjectionWorld
        {
            get
            {
                // In this stub, the world is made lazily on first read; in Unity, the startup
                // bootstrap sets up the default world, and this getter does not create it.
                if (defaultWorld == null)
                {
                    defaultWorld = new World();
                    defaultWorld.CreateDefaultSystems();
                }
                return defaultWorld;
            }
        }

        void CreateDefaultSystems()
        {
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == typeof(World).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine"))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(ComponentSystemBase)) && !t.IsAbstract && !t.ContainsGenericParameters
                    && t.GetCustomAttribute<DisableAutoCreationAttribute>() == null)
                .OrderBy(t => t.FullName).ToList();
            foreach (var t in types) GetOrCreateSystem(t);
            foreach (var t in types.Where(t => !t.IsSubclassOf(typeof(ComponentSystemGroup)) || t.GetCustomAttribute<UpdateInGroupAttribute>() != null))
            {
                var group = t.GetCustomAttribute<UpdateInGroupAttribute>()?.GroupType ?? typeof(SimulationSystemGroup);
                ((ComponentSystemGroup)GetExistingSystem(group)).AddSystemToUpdateList(systems[t]);
            }
        }

        public T GetOrCreateSystem<T>() where T : ComponentSystemBase => (T)GetOrCreateSystem(typeof(T));
        public T GetExistingSystem<T>() where T : ComponentSystemBase => (T)GetExistingSystem(typeof(T));
        public ComponentSystemBase GetExistingSystem(Type type) => systems.TryGetValue(type, out var s) ? s : null;

        public ComponentSystemBase GetOrCreateSystem(Type type)
        {
            if (systems.TryGetValue(type, out var s)) return s;
            s = (ComponentSystemBase)Activator.CreateInstance(type, true);
            systems[type] = s;
            s.Create(this);
            return s;
        }

        /// <summary>One frame of the default groups: simulation, then presentation.</summary>
        public void Update()
        {
            // Only the simulation and presentation groups run here; unlike Unity's default world,
            // there is no initialization group.
            GetExistingSystem<SimulationSystemGroup>().Update();
            GetExistingSystem<PresentationSystemGroup>().Update();
        }
    }

    public abstract class ComponentSystemBase
    {
        public World World { get; private set; }
        public EntityManager EntityManager => World.EntityManager;
        public bool Enabled { get; set; } = true;
        public TimeData Time => new TimeData { DeltaTime = UnityEngine.Time.deltaTime };

        internal void Create(World world)
        {
            World = world;
            OnCreate();
        }

        protected virtual void OnCreate() { }
        /// <summary>
        /// This is never called in this stub, which has no way to dispose a world or destroy a
        /// system; Unity calls it when the system is destroyed.
        /// </summary>
        protected virtual void OnDestroy() { }

        /// <summary>Runs the system once, unless it is disabled.</summary>
        public void Update()
        {
            // A system runs whenever it is enabled, even if its queries match no entities, unlike
            // Unity, which skips such a system unless it is marked to always update.
            if (Enabled) UpdateSystem();
        }

        internal abstract void UpdateSystem();

        protected EntityQuery GetEntityQuery(params ComponentType[] types) =>
            new EntityQuery { Manager = EntityManager, Types = types.Select(t => t.Type).ToArray() };
    }

    public abstract class ComponentSystem : ComponentSystemBase
    {
        protected EntityQueryBuilder Entities => new EntityQueryBuilder { Manager = EntityManager };
        protected abstract void OnUpdate();
        internal override void UpdateSystem() => OnUpdate();
    }

    public abstract class JobComponentSystem : ComponentSystemBase
    {
        protected abstract JobHandle OnUpdate(JobHandle inputDeps);
        /// <summary>
        /// The returned job handle is completed at once, whereas Unity passes it on as a dependency
        /// without waiting.
        /// </summary>
        internal override void UpdateSystem() => OnUpdate(default).Complete();
    }

    public delegate void EntityQueryBuilderF<T0>(ref T0 c0);
    public delegate void EntityQueryBuilderF<T0, T1>(ref T0 c0, ref T1 c1);
    public delegate void EntityQueryBuilderF<T0, T1, T2>(ref T0 c0, ref T1 c1, ref T2 c2);

    /// <summary>Runs a lambda over each entity with the lambda's component types and writes the refs back.</summary>
    public struct EntityQueryBuilder
    {
        internal EntityManager Manager;

        public void ForEach<T0>(EntityQueryBuilderF<T0> f) where T0 : struct, IComponentData
        {
            foreach (var e in Manager.Query(new[] { typeof(T0) }))
            {
                var c0 = Manager.GetComponentData<T0>(e);
                f(ref c0);
                Manager.SetValue(e, c0);
            }
        }

        public void ForEach<T0, T1>(EntityQueryBuilderF<T0, T1> f) where T0 : struct, IComponentData where T1 : struct, IComponentData
        {
            foreach (var e in Manager.Query(new[] { typeof(T0), typeof(T1) }))
            {
                var c0 = Manager.GetComponentData<T0>(e);
                var c1 = Manager.GetComponentData<T1>(e);
                f(ref c0, ref c1);
                Manager.SetValue(e, c0);
                Manager.SetValue(e, c1);
            }
        }

        public void ForEach<T0, T1, T2>(EntityQueryBuilderF<T0, T1, T2> f)
            where T0 : struct, IComponentData where T1 : struct, IComponentData where T2 : struct, IComponentData
        {
            foreach (var e in Manager.Query(new[] { typeof(T0), typeof(T1), typeof(T2) }))
            {
                var c0 = Manager.GetComponentData<T0>(e);
                var c1 = Manager.GetComponentData<T1>(e);
                var c2 = Manager.GetComponentData<T2>(e);
                f(ref c0, ref c1, ref c2);
                Manager.SetValue(e, c0);
                Manager.SetValue(e, c1);
                Manager.SetValue(e, c2);
            }
        }
    }

    /// <summary>Updates its systems in the order that UpdateBefore and UpdateAfter give among them.</summary>
    public abstract class ComponentSystemGroup : ComponentSystem
    {
        readonly List<ComponentSystemBase> list = new List<ComponentSystemBase>();
        bool sorted;

        public void AddSystemToUpdateList(ComponentSystemBase s)
        {
            list.Add(s);
            sorted = false;
        }

        protected override void OnUpdate()
        {
            if (!sorted) Sort();
            foreach (var s in list) s.Update();
        }

        void Sort()
        {
            var byType = list.ToDictionary(s => s.GetType());
            var after = list.ToDictionary(s => s, s => new HashSet<ComponentSystemBase>());
            foreach (var s in list)
            {
                foreach (var a in s.GetType().GetCustomAttributes<UpdateAfterAttribute>())
                    if (byType.TryGetValue(a.SystemType, out var o)) after[s].Add(o);
                foreach (var b in s.GetType().GetCustomAttributes<UpdateBeforeAttribute>())
                    if (byType.TryGetValue(b.SystemType, out var o)) after[o].Add(s);
            }
            var order = new List<ComponentSystemBase>();
            // Command buffer systems play back what the others recorded, so they go last.
            var pending = list.OrderBy(s => s is EntityCommandBufferSystem).ThenBy(s => s.GetType().FullName).ToList();
            while (pending.Count > 0)
            {
                var next = pending.FirstOrDefault(s => after[s].All(order.Contains))
                    ?? throw new InvalidOperationException("Circular UpdateBefore/UpdateAfter among " + string.Join(", ", pending));
                order.Add(next);
                pending.Remove(next);
            }
            list.Clear();
            list.AddRange(order);
            sorted = true;
        }
    }

    public class SimulationSystemGroup : ComponentSystemGroup { }
    public class PresentationSystemGroup : ComponentSystemGroup { }

    /// <summary>Records structural changes to play back later on the main thread.</summary>
    public class EntityCommandBuffer
    {
        readonly List<Action<EntityManager, Dictionary<int, Entity>>> commands = new List<Action<EntityManager, Dictionary<int, Entity>>>();
        int deferred;

        public Concurrent ToConcurrent() => new Concurrent { Buffer = this };

        public void Playback(EntityManager manager)
        {
            var created = new Dictionary<int, Entity>();
            foreach (var c in commands) c(manager, created);
            commands.Clear();
        }

        static Entity Resolve(Entity e, Dictionary<int, Entity> created) => e.Index < 0 ? created[e.Index] : e;

        public struct Concurrent
        {
            internal EntityCommandBuffer Buffer;

            /// <summary>
            /// jobIndex is ignored, and commands play back in the order they were recorded, unlike
            /// Unity, which uses jobIndex to sort commands that come from parallel jobs.
            /// </summary>
            public void DestroyEntity(int jobIndex, Entity e) => Buffer.commands.Add((m, c) => m.DestroyEntity(Resolve(e, c)));

            /// <summary>Returns a placeholder entity that later commands of this buffer may name.</summary>
            public Entity CreateEntity(int jobIndex, EntityArchetype archetype)
            {
                var placeholder = new Entity { Index = -++Buffer.deferred };
                Buffer.commands.Add((m, c) => c[placeholder.Index] = m.CreateEntity(archetype));
                return placeholder;
            }

            public void SetComponent<T>(int jobIndex, Entity e, T component) where T : struct, IComponentData =>
                Buffer.commands.Add((m, c) => m.SetComponentData(Resolve(e, c), component));
        }
    }

    public abstract class EntityCommandBufferSystem : ComponentSystem
    {
        readonly List<EntityCommandBuffer> buffers = new List<EntityCommandBuffer>();

        public EntityCommandBuffer CreateCommandBuffer()
        {
            var b = new EntityCommandBuffer();
            buffers.Add(b);
            return b;
        }

        /// <summary>
        /// This completes the job at once, whereas Unity keeps the handle and waits on it before
        /// playback.
        /// </summary>
        public void AddJobHandleForProducer(JobHandle producerJob) => producerJob.Complete();

        protected override void OnUpdate()
        {
            foreach (var b in buffers) b.Playback(EntityManager);
            buffers.Clear();
        }
    }

    public class EndSimulationEntityCommandBufferSystem : EntityCommandBufferSystem { }

    public interface IBaseJobForEach { }
    public interface IJobForEach<T0> : IBaseJobForEach where T0 : struct, IComponentData { void Execute(ref T0 c0); }
    public interface IJobForEach<T0, T1> : IBaseJobForEach where T0 : struct, IComponentData where T1 : struct, IComponentData { void Execute(ref T0 c0, ref T1 c1); }
    public interface IJobForEachWithEntity<T0> : IBaseJobForEach where T0 : struct, IComponentData { void Execute(Entity entity, int index, ref T0 c0); }
    public interface IJobForEachWithEntity<T0, T1> : IBaseJobForEach where T0 : struct, IComponentData where T1 : struct, IComponentData { void Execute(Entity entity, int index, ref T0 c0, ref T1 c1); }

    public static class JobForEachExtensions
    {
        /// <summary>Runs Execute at once over every entity with the job's component types and its [RequireComponentTag] types, writing the refs back.</summary>
        public static JobHandle Schedule<T>(this T job, ComponentSystemBase system, JobHandle dependsOn = default) where T : struct, IBaseJobForEach
        {
            dependsOn.Complete();
            var face = typeof(T).GetInterfaces().First(i => i.IsGenericType && typeof(IBaseJobForEach).IsAssignableFrom(i));
            var args = face.GetGenericArguments();
            var name = (face.Name.StartsWith("IJobForEachWithEntity") ? "RunWithEntity" : "Run") + args.Length;
            var tags = typeof(T).GetCustomAttribute<RequireComponentTagAttribute>()?.TagComponents ?? Type.EmptyTypes;
            var entities = system.EntityManager.Query(args.Concat(tags));
            typeof(JobForEachExtensions).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(new[] { typeof(T) }.Concat(args).ToArray())
                .Invoke(null, new object[] { job, system.EntityManager, entities });
            return default;
        }

        static void Run1<J, T0>(J job, EntityManager m, List<Entity> es) where J : struct, IJobForEach<T0> where T0 : struct, IComponentData
        {
            foreach (var e in es) { var c0 = m.GetComponentData<T0>(e); job.Execute(ref c0); m.SetValue(e, c0); }
        }

        static void Run2<J, T0, T1>(J job, EntityManager m, List<Entity> es) where J : struct, IJobForEach<T0, T1>
            where T0 : struct, IComponentData where T1 : struct, IComponentData
        {
            foreach (var e in es)
            {
                var c0 = m.GetComponentData<T0>(e);
                var c1 = m.GetComponentData<T1>(e);
                job.Execute(ref c0, ref c1);
                m.SetValue(e, c0);
                m.SetValue(e, c1);
            }
        }

        static void RunWithEntity1<J, T0>(J job, EntityManager m, List<Entity> es) where J : struct, IJobForEachWithEntity<T0> where T0 : struct, IComponentData
        {
            for (int i = 0; i < es.Count; i++) { var c0 = m.GetComponentData<T0>(es[i]); job.Execute(es[i], i, ref c0); m.SetValue(es[i], c0); }
        }

        static void RunWithEntity2<J, T0, T1>(J job, EntityManager m, List<Entity> es) where J : struct, IJobForEachWithEntity<T0, T1>
            where T0 : struct, IComponentData where T1 : struct, IComponentData
        {
            for (int i = 0; i < es.Count; i++)
            {
                var c0 = m.GetComponentData<T0>(es[i]);
                var c1 = m.GetComponentData<T1>(es[i]);
                job.Execute(es[i], i, ref c0, ref c1);
                m.SetValue(es[i], c0);
                m.SetValue(es[i], c1);
            }
        }
    }
}

namespace Unity.Transforms
{
    using Unity.Entities;
    using Unity.Mathematics;

    public struct Translation : IComponentData { public float3 Value; }
    public struct Rotation : IComponentData { public quaternion Value; }
    public struct NonUniformScale : IComponentData { public float3 Value; }
    public struct Scale : IComponentData { public float Value; }
    /// <summary>
    /// This struct has no matrix, unlike Unity's LocalToWorld, whose Value is a float4x4, and
    /// nothing here derives it from Translation and Rotation.
    /// </summary>
    public struct LocalToWorld : IComponentData { }
}
