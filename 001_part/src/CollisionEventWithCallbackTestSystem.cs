/*
 * Schedules an empty collision-events job on each update. It also enqueues a callback on
 * StepPhysicsWorld that schedules the same job inside the step at the PostCreateDispatchPairs
 * phase. Unlike the other collision systems here, this one has no update-order attributes and
 * keeps no handle between updates.
 */
using Unity.Entities;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Physics.Extensions;
using Unity.Physics.Systems;
using Unity.Transforms;
using UnityEngine.Assertions;

[DisableAutoCreation]
public class CollisionEventWithCallbackTestSystem : JobComponentSystem
{
    private BuildPhysicsWorld m_BuildPhysicsWorldSystem;
    private StepPhysicsWorld m_StepPhysicsWorldSystem;
    private EndFramePhysicsSystem m_EndFramePhysicsSystem;

    protected override void OnCreate()
    {
        m_BuildPhysicsWorldSystem = World.GetOrCreateSystem<BuildPhysicsWorld>();
        m_StepPhysicsWorldSystem = World.GetOrCreateSystem<StepPhysicsWorld>();
        m_EndFramePhysicsSystem = World.GetOrCreateSystem<EndFramePhysicsSystem>();
    }

    struct CollisionJob : ICollisionEventsJob
    {
        public void Execute(CollisionEvent collisionEvent) { }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        var physicsJobDeps = JobHandle.CombineDependencies(inputDeps, m_BuildPhysicsWorldSystem.FinalJobHandle,
            m_StepPhysicsWorldSystem.FinalSimulationJobHandle);

        var handle = new CollisionJob().Schedule(m_StepPhysicsWorldSystem.Simulation,
            ref m_BuildPhysicsWorldSystem.PhysicsWorld, physicsJobDeps);

        // Callbacks:
        SimulationCallbacks.Callback callback = (ref ISimulation simulation, ref PhysicsWorld world, JobHandle inDeps) =>
        {
            var jobHandle = new CollisionJob().Schedule(m_StepPhysicsWorldSystem.Simulation,
                ref m_BuildPhysicsWorldSystem.PhysicsWorld, inDeps);
            // Completed on the spot, so the handle returned to the step is already finished.
            jobHandle.Complete();
            return jobHandle;
        };

        // Enqueued with inputDeps alone, not the combined physics handles used for the outer job.
        m_StepPhysicsWorldSystem.EnqueueCallback(SimulationCallbacks.Phase.PostCreateDispatchPairs, callback, inputDeps);

        return handle;
    }
}
