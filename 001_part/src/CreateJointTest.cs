/*
 * On Start, creates two dynamic unit cubes at the same spot and links them with a fixed joint held
 * on a third entity. The archetype comes from ArchetypeBulder, so it has NonUniformScale for
 * DOTSUtils.SetTransform to write. Both cubes share one collider asset and one render mesh.
 */
using UnityEngine;
using Material = UnityEngine.Material;
using Unity.Entities;
using Unity.Rendering;
using Unity.Physics;
using Unity.Transforms;
using Unity.Mathematics;
using static Unity.Mathematics.math;

public class CreateJointTest : MonoBehaviour
{
    public Mesh mesh;
    public Material material;

    void Start()
    {
        var manager = World.DefaultGameObjectInjectionWorld.EntityManager;
        var builder = new ArchetypeBulder().AddTransforms().AddRendering().AddPhysics();
        var archetype = builder.Build();

        quaternion orientation = quaternion.identity;

        var renderMesh = DOTSUtils.CreateRenderMesh(material, mesh);
        var collider = DOTSUtils.GetBoxColliderAsset(math.float3(1f, 1f, 1f), 0.01f);

        var e1 = World.DefaultGameObjectInjectionWorld.EntityManager.CreateEntity(archetype);
        DOTSUtils.SetPhysics(e1, collider, collider.Value.MassProperties);
        DOTSUtils.SetTransform(e1, math.float3(0, 1f, 0), orientation, math.float3(1));
        DOTSUtils.SetRendering(e1, renderMesh);

        var e2 = World.DefaultGameObjectInjectionWorld.EntityManager.CreateEntity(archetype);
        DOTSUtils.SetPhysics(e2, collider, collider.Value.MassProperties);
        DOTSUtils.SetTransform(e2, math.float3(0, 1f, 0), orientation, math.float3(1));
        DOTSUtils.SetRendering(e2, renderMesh);

        // The pivot on A sits at its bottom face and the pivot on B at its top face, so the fixed
        // joint holds B one unit below A. Both start at y = 1, so the solver has to pull them
        // apart to satisfy it.
        var jointData = JointData.CreateFixed(math.float3(0f, -0.5f, 0f), math.float3(0f, 0.5f, 0f), orientation, orientation);

        var joint = new PhysicsJoint
        {
            JointData = jointData,
            EnableCollision = 0,
            EntityA = e1,
            EntityB = e2
        };

        // The joint lives on its own entity whose only component is PhysicsJoint.
        var ej = World.DefaultGameObjectInjectionWorld.EntityManager.CreateEntity(typeof(PhysicsJoint));

        manager.SetComponentData<PhysicsJoint>(ej, joint);
    }
}
