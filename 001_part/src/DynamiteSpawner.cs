/*
 * When throwable 1 is selected, a mouse press spawns a dynamite box thrown along the camera ray.
 * Start builds an archetype with a Dynamite component, plus a render mesh and a collider sized by
 * stickSize at that moment. Each spawned entity gets the current power, and in fuse mode 0 also a
 * Fuse stamped with the current time. Every entity is added to BodySpawner.entities so ClearAll
 * removes it. ExplodeAll runs ExplodeAllSystem once immediately.
 */
using Unity.Entities;
using Unity.Rendering;
using Unity.Physics;
using Unity.Transforms;
using Unity.Mathematics;
using UnityEngine;
using Material = UnityEngine.Material;
using static Unity.Mathematics.math;
using Nothke.ProtoGUI;

public class DynamiteSpawner : MonoBehaviour
{
    public Mesh mesh;
    public Material material;
    public static float power = 10000f;
    public static float fuseDuration = 3f;
    public static int fuseMode = 0;
    public static float stickSize = 0.5f;

    RenderMesh rm;
    EntityArchetype dynamiteArch;
    BlobAssetReference<Unity.Physics.Collider> collider;
    MassProperties massProps;

    void Start()
    {
        dynamiteArch = new ArchetypeBulder().AddRendering().AddTransforms().AddPhysics().Add(typeof(Dynamite)).Build();
        rm = DOTSUtils.CreateRenderMesh(material, mesh);
        // The collider is built once here, so later stickSize changes affect the render scale of
        // new sticks but not their collider.
        collider = DOTSUtils.GetBoxColliderAsset(float3(stickSize));
        massProps = collider.Value.MassProperties;
    }

    void Update()
    {
        if (Globals.selectedThrowable != 1)
        {
            return;
        }

        var pressed = Globals.onHold ? Input.GetMouseButton(0) : Input.GetMouseButtonDown(0);

        if (pressed)
        {
            if (GameWindow.IsMouseOverUI()) return;

            Ray r = MouseUtils.GetMouseRayFromCamera(0.01f, 5f);

            SpawnDynamite(r.origin, r.direction * Globals.throwableVelocity);
        }
    }

    void SpawnDynamite(float3 position, float3 direction)
    {
        var e = World.DefaultGameObjectInjectionWorld.EntityManager.CreateEntity(dynamiteArch);
        BodySpawner.entities.Add(e);

        var d = new Dynamite { power = power };
        World.DefaultGameObjectInjectionWorld.EntityManager.SetComponentData<Dynamite>(e, d);

        // For any other fuseMode value, no Fuse is added.
        if (fuseMode == 0) // Fuse
        {
            var f = new Fuse { fuseDuration = fuseDuration, timePlaced = Time.time };

            // Fuse is not part of dynamiteArch, so it must be added, which moves the entity to
            // another archetype, before its data can be set.
            World.DefaultGameObjectInjectionWorld.EntityManager.AddComponent(e, typeof(Fuse));
            World.DefaultGameObjectInjectionWorld.EntityManager.SetComponentData<Fuse>(e, f);
        }

        DOTSUtils.SetRendering(e, rm);
        // Mass 0.1 instead of the default 1.
        DOTSUtils.SetPhysics(e, collider, massProps, mass: 0.1f);
        DOTSUtils.SetTransform(e, position, quaternion.identity, float3(stickSize));
        // The argument named direction is already scaled by Globals.throwableVelocity in Update.
        DOTSUtils.SetVelocity(e, direction);
    }

    public static void ExplodeAll()
    {
        // Creates the system if needed and updates it once, outside the normal update loop.
        World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<ExplodeAllSystem>().Update();
    }
}
