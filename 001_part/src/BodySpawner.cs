/*
 * Spawns dynamic physics cubes from the camera when throwable 0 is selected and the left mouse
 * button is pressed. Init creates the archetype, render mesh, bounds and box collider once. Update
 * rebuilds the collider only when the static size has changed, then SpawnBody creates an entity
 * moving along the mouse ray at Globals.throwableVelocity. Each spawned entity goes into the
 * static entities list, which DynamiteSpawner also fills and ClearAll empties.
 */
using System.Collections.Generic;
using UnityEngine;
using Material = UnityEngine.Material;

using Unity.Entities;
using Unity.Physics;
using Unity.Rendering;
using Unity.Transforms;
using static Unity.Mathematics.math;
using Unity.Mathematics;

public class BodySpawner : MonoBehaviour
{
    /// <summary>
    /// Shared with DynamiteSpawner, which adds its dynamite entities here too, so ClearAll removes
    /// both kinds.
    /// </summary>
    public static List<Entity> entities = new List<Entity>();
    public static float mass = 1f;

    /// <summary>
    /// Both this and size start at 1, so the collider built in Init already matches the initial
    /// size and no rebuild happens on the first click.
    /// </summary>
    static float lastSize = 1f;
    public static float size= 1f;

    EntityManager manager;
    EntityArchetype bodyArchetype;

    BlobAssetReference<Unity.Physics.Collider> boxColliderAsset;
    RenderMesh rm;
    RenderBounds rbounds;
    MassProperties cubeMassProperties;
    public Material material;
    public Mesh mesh;

    void Start()
    {
        Init();
    }

    void Update()
    {
        if (Globals.selectedThrowable != 0)
        {
            return;
        }

        // With onHold set, a held button spawns a body every frame; otherwise it spawns only on
        // the frame of the click.
        var pressed = Globals.onHold ? Input.GetMouseButton(0) : Input.GetMouseButtonDown(0);

        if (pressed)
        {
            if(Nothke.ProtoGUI.GameWindow.IsMouseOverUI())
            {
                return;
            }

            // Only bodies spawned after a size change get the new collider; existing entities keep
            // the collider reference they were given.
            if (size != lastSize)
            {
                lastSize = size;
                GetBoxColliderAsset(size);
            }

            Ray r = MouseUtils.GetMouseRayFromCamera(0.01f, 5f);
            SpawnBody(r.origin, r.direction * Globals.throwableVelocity);
        }
    }

    void Init()
    {
        manager = World.DefaultGameObjectInjectionWorld.EntityManager;
        // Uses Scale instead of NonUniformScale, so this archetype is not the one ArchetypeBulder
        // produces and DOTSUtils.SetTransform cannot be used on these entities.
        bodyArchetype = manager.CreateArchetype(
            typeof(LocalToWorld),
            typeof(RenderMesh), typeof(RenderBounds),
            ComponentType.ReadWrite<WorldRenderBounds>(),
            ComponentType.ChunkComponent<ChunkWorldRenderBounds>(),
            typeof(Translation),
            typeof(Rotation),
            typeof(Scale),
            typeof(PhysicsCollider),
            typeof(PhysicsVelocity),
            typeof(PhysicsMass),
            typeof(PhysicsDamping)
        );

        rm = new RenderMesh
        {
            material = material,
            mesh = mesh,
            castShadows = UnityEngine.Rendering.ShadowCastingMode.On,
            receiveShadows = true
        };

        rbounds = new RenderBounds
        {
            Value = mesh.bounds.ToAABB()
        };

        // The collider and its mass properties must exist before the first SpawnBody call reads
        // them.
        GetBoxColliderAsset(size);
    }

    void GetBoxColliderAsset(float size)
    {
        boxColliderAsset = Unity.Physics.BoxCollider.Create(new BoxGeometry
        {
            BevelRadius = 0f,
            Size = math.float3(size),
            Center = math.float3(0),
            Orientation = quaternion.identity
        });

        // Mass properties come from the collider at the current size; SpawnBody combines them with
        // the static mass through PhysicsMass.CreateDynamic.
        cubeMassProperties = boxColliderAsset.Value.MassProperties;
    }


    public static void ClearAll()
    {
        // Works on the default world directly, since this method is static and does not use the
        // cached manager.
        for (int i = 0; i < entities.Count; i++)
        {
            // Exploded dynamite is already destroyed by ExplodeDynamiteSystem.
            if (World.DefaultGameObjectInjectionWorld.EntityManager.Exists(entities[i]))
                World.DefaultGameObjectInjectionWorld.EntityManager.DestroyEntity(entities[i]);
        }

        entities.Clear();
    }

    void SpawnBody(float3 position, float3 velocity)
    {
        Entity e = manager.CreateEntity(bodyArchetype);
        var bodyMass = PhysicsMass.CreateDynamic(cubeMassProperties, mass);

        entities.Add(e);

        // Transform
        manager.SetComponentData<Translation>(e, new Translation { Value = position });
        manager.SetComponentData<Rotation>(e, new Rotation { Value = quaternion.identity });
        // The render scale equals size, the same value the current collider was built with.
        manager.SetComponentData<Scale>(e, new Scale() { Value = size });

        // Physics
        manager.SetComponentData<PhysicsMass>(e, bodyMass);
        manager.SetComponentData<PhysicsCollider>(e, new PhysicsCollider { Value = boxColliderAsset });
        // Only linear damping is set to zero; angular damping keeps its default value.
        manager.SetComponentData<PhysicsDamping>(e, new PhysicsDamping { Linear = 0f });
        manager.SetComponentData<PhysicsVelocity>(e, new PhysicsVelocity { Linear = velocity });

        // Rendering
        manager.SetSharedComponentData<RenderMesh>(e, rm);
        // Bounds come from the unscaled mesh, computed once in Init.
        manager.SetComponentData<RenderBounds>(e, rbounds);
    }
}
