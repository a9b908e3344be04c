/*
 * Static helpers that configure physics, collider, velocity, transform and rendering components on
 * entities in the default world. The Set methods only write data, so the entity must already have
 * those components, as an ArchetypeBulder archetype with rendering, transforms and physics does.
 * The EntityManager is cached on first use.
 */
using Unity.Entities;
using Unity.Physics;
using Unity.Mathematics;
using Unity.Rendering;
using Unity.Transforms;

public static class DOTSUtils
{
    static EntityManager _manager;
    public static EntityManager manager
    {
        get
        {
            // After the first access the cached manager is reused, so later calls keep the manager
            // of the world that was default at that time.
            if (_manager == null)
            {
                _manager = World.DefaultGameObjectInjectionWorld.EntityManager;
            }

            return _manager;
        }
    }

    public static void SetPhysics(Entity e, BlobAssetReference<Collider> colliderAsset, MassProperties massProperties, float mass = 1f)
    {
        // CreateDynamic combines the collider's mass properties with the given mass, which
        // defaults to 1.
        var physicsMass = PhysicsMass.CreateDynamic(massProperties, mass);

        manager.SetComponentData<PhysicsMass>(e, physicsMass);
        manager.SetComponentData<PhysicsCollider>(e, new PhysicsCollider { Value = colliderAsset });
        manager.SetComponentData<PhysicsDamping>(e, new PhysicsDamping { Linear = 0f });
        // Velocity starts at zero; callers such as DynamiteSpawner call SetVelocity afterwards to
        // launch the body.
        manager.SetComponentData<PhysicsVelocity>(e, new PhysicsVelocity { Linear = float3.zero });
    }

    public static BlobAssetReference<Collider> GetBoxColliderAsset(float3 blockDimensions, float bevelRadius = 0.01f)
    {
        return BoxCollider.Create(new BoxGeometry
        {
            BevelRadius = bevelRadius,
            Size = blockDimensions,
            Center = float3.zero,
            Orientation = quaternion.identity
        });
    }

    /// <summary>
    /// Angular velocity defaults to zero when omitted.
    /// </summary>
    public static void SetVelocity(Entity e, float3 velocity, float3 angularVelocity = default(float3))
    {
        manager.SetComponentData<PhysicsVelocity>(e, new PhysicsVelocity { Linear = velocity, Angular = angularVelocity });
    }

    public static void SetTransform(Entity e, float3 position, quaternion rotation, float3 scale)
    {
        manager.SetComponentData<Translation>(e, new Translation { Value = position });
        manager.SetComponentData<Rotation>(e, new Rotation { Value = rotation });
        // Writes NonUniformScale, so this fails on entities built with Scale, such as
        // BodySpawner's.
        manager.SetComponentData<NonUniformScale>(e, new NonUniformScale { Value = scale });
    }

    public static RenderMesh CreateRenderMesh(UnityEngine.Material material, UnityEngine.Mesh mesh)
    {
        return new RenderMesh
        {
            material = material,
            mesh = mesh,
            castShadows = UnityEngine.Rendering.ShadowCastingMode.On,
            receiveShadows = true
        };
    }

    public static void SetRendering(Entity e, RenderMesh rm)
    {
        manager.SetSharedComponentData<RenderMesh>(e, rm);
        // Bounds come from the unscaled mesh; the transform scale is not applied here.
        manager.SetComponentData<RenderBounds>(e, new RenderBounds { Value = rm.mesh.bounds.ToAABB() });
    }
}
