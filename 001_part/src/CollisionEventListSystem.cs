/*
 * Collects the average contact point of every collision event into a persistent list and logs how
 * many there were. The system is not auto-created and runs after StepPhysicsWorld and before
 * EndFramePhysicsSystem. Each update first completes the previous job, logs and clears what it
 * gathered, then schedules a new job for this step's events. As a result, the logged count always
 * refers to the previous step.
 */
using Unity.Entities;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Physics;
using Unity.Physics.Extensions;
using Unity.Physics.Systems;
using Unity.Transforms;
using Unity.Mathematics;
using UnityEngine;

[DisableAutoCreation]
[UpdateAfter(typeof(StepPhysicsWorld)), UpdateBefore(typeof(EndFramePhysicsSystem))]
public class CollisionEventListSystem : JobComponentSystem
{
    private BuildPhysicsWorld m_BuildPhysicsWorldSystem;
    private StepPhysicsWorld m_StepPhysicsWorldSystem;
    private EndFramePhysicsSystem m_EndFramePhysicsSystem;
    private NativeList<float3> contactsList;
    private JobHandle handle;

    protected override void OnCreate()
    {
        // Starts with room for 64 entries and grows as needed; released in OnDestroy.
        contactsList = new NativeList<float3>(64, Allocator.Persistent);
        m_BuildPhysicsWorldSystem = World.GetOrCreateSystem<BuildPhysicsWorld>();
        m_StepPhysicsWorldSystem = World.GetOrCreateSystem<StepPhysicsWorld>();
        m_EndFramePhysicsSystem = World.GetOrCreateSystem<EndFramePhysicsSystem>();
    }

    protected override void OnDestroy()
    {
        contactsList.Dispose();
    }

    struct CollisionJob : ICollisionEventsJob
    {
        [ReadOnly] public PhysicsWorld physicsWorld;
        [WriteOnly] public NativeList<float3> contactsList;

        public void Execute(CollisionEvent collisionEvent)
        {
            var details = collisionEvent.CalculateDetails(ref physicsWorld);
            contactsList.Add(details.AverageContactPointPosition);
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        // The previous job writes into contactsList, so it must finish before the list is read or
        // cleared.
        handle.Complete();

        if (contactsList.Length > 0)
        {
            Debug.Log("Collisions: " + contactsList.Length);
        }

        contactsList.Clear();

        // The job reads the built and stepped physics world, so it waits for both of their final
        // handles as well as the incoming dependencies.
        var deps = JobHandle.CombineDependencies(inputDeps, m_BuildPhysicsWorldSystem.FinalJobHandle,
            m_StepPhysicsWorldSystem.FinalSimulationJobHandle);

        handle = new CollisionJob
        {
            contactsList = contactsList,
            physicsWorld = m_BuildPhysicsWorldSystem.PhysicsWorld
        }.Schedule(m_StepPhysicsWorldSystem.Simulation,
            ref m_BuildPhysicsWorldSystem.PhysicsWorld, deps);

        // Registering the handle makes EndFramePhysicsSystem wait for this job before the physics
        // world is changed again.
        m_EndFramePhysicsSystem.HandlesToWaitFor.Add(handle);

        return handle;
    }
}
