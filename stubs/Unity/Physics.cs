// Stand-in for Unity (Unity.Physics, Unity.Rendering): colliders, mass properties, body components and joints.
// The physics systems are plain stand-ins, not a physics engine: nothing steps and no contact arises, so no collision event.
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;

namespace Unity.Physics
{
    /// <summary>
    /// Builds colliders and joints as plain structs inside blob references and runs the physics
    /// systems' hooks without simulating anything. StepPhysicsWorld only replays queued callbacks
    /// once per update, against a simulation that has no events.
    /// </summary>
    public enum ColliderType { Box, Mesh }

    public struct CollisionFilter
    {
        public uint BelongsTo, CollidesWith;
        public static CollisionFilter Default => new CollisionFilter { BelongsTo = ~0u, CollidesWith = ~0u };
    }

    public struct Material
    {
        [Flags] public enum MaterialFlags : byte { EnableCollisionEvents = 2 }
        public MaterialFlags Flags;
        public static Material Default => default;
    }

    public struct BoxGeometry
    {
        public float3 Center, Size;
        public quaternion Orientation;
        public float BevelRadius;
    }

    public struct MassDistribution
    {
        /// <summary>Diagonal inertia of a unit mass about its centre.</summary>
        public float3 InertiaTensor;
    }

    public struct MassProperties
    {
        public MassDistribution MassDistribution;
        public float Volume;

        /// <summary>A solid box: volume x*y*z, inertia (y²+z², x²+z², x²+y²) / 12 a unit mass.</summary>
        internal static MassProperties Box(float3 s) => new MassProperties
        {
            Volume = s.x * s.y * s.z,
            MassDistribution = new MassDistribution { InertiaTensor = new float3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (1f / 12f) },
        };
    }

    public struct Collider
    {
        public ColliderType Type;
        public CollisionFilter Filter;
        public Material Material;
        public MassProperties MassProperties;
        public BoxGeometry Geometry;
        public float3[] Vertices;
        public int3[] Triangles;
        public override string ToString() => Type == ColliderType.Box ? $"Box {Geometry.Size}" : $"Mesh {Triangles.Length} triangles";
    }

    public struct BoxCollider
    {
        public static BlobAssetReference<Collider> Create(BoxGeometry geometry) => Create(geometry, CollisionFilter.Default, Material.Default);

        public static BlobAssetReference<Collider> Create(BoxGeometry geometry, CollisionFilter filter, Material material) =>
            BlobAssetReference<Collider>.Create(new Collider
            {
                Type = ColliderType.Box, Geometry = geometry, Filter = filter, Material = material,
                MassProperties = MassProperties.Box(geometry.Size),
            });
    }

    public struct MeshCollider
    {
        /// <summary>Keeps the triangles; the mass properties are those of the vertices' bounding box.</summary>
        public static BlobAssetReference<Collider> Create(NativeArray<float3> vertices, NativeArray<int3> triangles)
        {
            var v = new float3[vertices.Length];
            var t = new int3[triangles.Length];
            float3 min = new float3(float.MaxValue), max = new float3(float.MinValue);
            for (int i = 0; i < v.Length; i++)
            {
                v[i] = vertices[i];
                min = math.min(min, v[i]);
                max = math.max(max, v[i]);
            }
            for (int i = 0; i < t.Length; i++) t[i] = triangles[i];
            return BlobAssetReference<Collider>.Create(new Collider
            {
                Type = ColliderType.Mesh, Vertices = v, Triangles = t, Filter = CollisionFilter.Default,
                MassProperties = MassProperties.Box(v.Length > 0 ? max - min : float3.zero),
            });
        }
    }

    public struct PhysicsCollider : IComponentData { public BlobAssetReference<Collider> Value; }
    public struct PhysicsVelocity : IComponentData { public float3 Linear, Angular; }
    public struct PhysicsDamping : IComponentData { public float Linear, Angular; }

    public struct PhysicsMass : IComponentData
    {
        public float InverseMass;
        public float3 InverseInertia;

        /// <summary>
        /// Sets only inverse mass and inverse inertia. Unity's PhysicsMass also carries the
        /// centre-of-mass transform and an angular expansion factor taken from the mass properties.
        /// </summary>
        public static PhysicsMass CreateDynamic(MassProperties massProperties, float mass) => new PhysicsMass
        {
            InverseMass = 1f / mass,
            InverseInertia = new float3(1f) / (massProperties.MassDistribution.InertiaTensor * mass),
        };
    }

    public struct PhysicsStep : IComponentData
    {
        public float3 Gravity;
        public int SolverIterationCount;
        public static readonly PhysicsStep Default = new PhysicsStep { Gravity = new float3(0, -9.81f, 0), SolverIterationCount = 4 };
    }

    /// <summary>Two bodies' frames that the joint holds together.</summary>
    public struct JointData
    {
        public float3 PositionAinA, PositionBinB;
        public quaternion OrientationAinA, OrientationBinB;

        public static BlobAssetReference<JointData> CreateFixed(float3 positionAinA, float3 positionBinB, quaternion orientationAinA, quaternion orientationBinB) =>
            BlobAssetReference<JointData>.Create(new JointData
            {
                PositionAinA = positionAinA, PositionBinB = positionBinB, OrientationAinA = orientationAinA, OrientationBinB = orientationBinB,
            });

        public override string ToString() => $"fixed A{PositionAinA} B{PositionBinB}";
    }

    public struct PhysicsJoint : IComponentData
    {
        public BlobAssetReference<JointData> JointData;
        public int EnableCollision;
        public Entity EntityA, EntityB;
    }

    public struct PhysicsWorld { }

    public interface ISimulation
    {
        IEnumerable<CollisionEvent> CollisionEvents { get; }
    }

    /// <summary>The stand-in simulation: it never steps, so it has no collision events.</summary>
    internal class Simulation : ISimulation
    {
        public IEnumerable<CollisionEvent> CollisionEvents => Array.Empty<CollisionEvent>();
    }

    public struct CollisionEvent
    {
        internal Details details;
        /// <summary>
        /// Returns the stored details and ignores the world. Unity computes them from the world's
        /// contacts.
        /// </summary>
        public Details CalculateDetails(ref PhysicsWorld world) => details;

        public struct Details
        {
            public float3 AverageContactPointPosition;
            public float EstimatedImpulse;
        }
    }

    public interface ICollisionEventsJob { void Execute(CollisionEvent collisionEvent); }

    public static class ICollisionEventsJobExtensions
    {
        public static JobHandle Schedule<T>(this T job, ISimulation simulation, ref PhysicsWorld world, JobHandle inputDeps) where T : struct, ICollisionEventsJob
        {
            // Calls Execute for each event at once on the calling thread instead of scheduling a
            // job. The default handle it returns has nothing to wait for.
            foreach (var e in simulation.CollisionEvents) job.Execute(e);
            return default;
        }
    }

    public static class SimulationCallbacks
    {
        public enum Phase { PostCreateDispatchPairs }
        public delegate JobHandle Callback(ref ISimulation simulation, ref PhysicsWorld world, JobHandle inputDeps);
    }
}

namespace Unity.Physics.Extensions
{
    /// <summary>Present because game files import the namespace.</summary>
    public static class PhysicsComponentExtensions { }
}

namespace Unity.Physics.Systems
{
    public class BuildPhysicsWorld : ComponentSystem
    {
        public PhysicsWorld PhysicsWorld;
        public JobHandle FinalJobHandle => default;
        /// <summary>
        /// Builds no world, so the PhysicsWorld that step callbacks receive stays an empty default.
        /// </summary>
        protected override void OnUpdate() { }
    }

    [UpdateAfter(typeof(BuildPhysicsWorld))]
    public class StepPhysicsWorld : ComponentSystem
    {
        readonly List<(SimulationCallbacks.Phase, SimulationCallbacks.Callback)> callbacks = new List<(SimulationCallbacks.Phase, SimulationCallbacks.Callback)>();
        public ISimulation Simulation { get; } = new Simulation();
        public JobHandle FinalSimulationJobHandle => default;

        /// <summary>
        /// Ignores the phase and the dependency, so every callback runs at the next update in the
        /// order it was queued.
        /// </summary>
        public void EnqueueCallback(SimulationCallbacks.Phase phase, SimulationCallbacks.Callback callback, JobHandle dependency = default) =>
            callbacks.Add((phase, callback));

        /// <summary>Runs the queued callbacks once, as a step would.</summary>
        protected override void OnUpdate()
        {
            var sim = Simulation;
            var world = World.GetExistingSystem<BuildPhysicsWorld>()?.PhysicsWorld ?? default;
            foreach (var (_, c) in callbacks) c(ref sim, ref world, default).Complete();
            callbacks.Clear();
        }
    }

    [UpdateAfter(typeof(StepPhysicsWorld))]
    public class ExportPhysicsWorld : ComponentSystem
    {
        protected override void OnUpdate() { }
    }

    [UpdateAfter(typeof(ExportPhysicsWorld))]
    public class EndFramePhysicsSystem : ComponentSystem
    {
        public NativeList<JobHandle> HandlesToWaitFor = new NativeList<JobHandle>(16, Allocator.Persistent);

        protected override void OnUpdate()
        {
            for (int i = 0; i < HandlesToWaitFor.Length; i++) HandlesToWaitFor[i].Complete();
            HandlesToWaitFor.Clear();
        }
    }
}

namespace Unity.Rendering
{
    using UnityEngine.Rendering;

    public struct RenderMesh : ISharedComponentData
    {
        public UnityEngine.Mesh mesh;
        public UnityEngine.Material material;
        public ShadowCastingMode castShadows;
        public bool receiveShadows;
        public override string ToString() => $"RenderMesh(material colour {material?.color})";
    }

    public struct RenderBounds : IComponentData { public AABB Value; }
    public struct WorldRenderBounds : IComponentData { }
    public struct ChunkWorldRenderBounds : IComponentData { }

    /// <summary>Stand-in for the renderer: draws nothing.</summary>
    [UpdateInGroup(typeof(PresentationSystemGroup))]
    public class RenderMeshSystemV2 : ComponentSystem
    {
        protected override void OnUpdate() { }
    }
}
