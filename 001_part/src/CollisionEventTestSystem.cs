/*
 * Schedules a collision-events job with an empty Execute on each update, using the same dependency
 * setup as the other collision systems but reading nothing. It is not auto-created and runs
 * between StepPhysicsWorld and EndFramePhysicsSystem. The latest handle is stored so OnDestroy can
 * finish it, and it is also handed to EndFramePhysicsSystem.
 */
using Unity.Entities;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Physics;
using Unity.Physics.Extensions;
using Unity.Physics.Systems;
using Unity.Transforms;

[DisableAutoCreation]
[UpdateAfter(typeof(StepPhysicsWorld)), UpdateBefore(typeof(EndFramePhysicsSystem))]
public class CollisionEventTestSystem : JobComponentSystem
{
    private BuildPhysicsWorld m_BuildPhysicsWorldSystem;
    private StepPhysicsWorld m_StepPhysicsWorldSystem;
    private EndFramePhysicsSystem m_EndFramePhysicsSystem;
    private JobHandle handle;

    protected override void OnCreate()
    {
        // Cache the physics systems;
        m_BuildPhysicsWorldSystem = World.GetOrCreateSystem<BuildPhysicsWorld>();
        m_StepPhysicsWorldSystem = World.GetOrCreateSystem<StepPhysicsWorld>();
        m_EndFramePhysicsSystem = World.GetOrCreateSystem<EndFramePhysicsSystem>();
    }

    protected override void OnDestroy()
    {
        // Waits for the last scheduled job before the system goes away.
        handle.Complete();
    }

    struct CollisionJob : ICollisionEventsJob
    {
        public void Execute(CollisionEvent collisionEvent) { }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        // The job needs both the built world and the finished simulation step before it can
        // iterate the events.
        JobHandle deps = JobHandle.CombineDependencies(inputDeps, m_BuildPhysicsWorldSystem.FinalJobHandle,
            m_StepPhysicsWorldSystem.FinalSimulationJobHandle);

        handle = new CollisionJob().Schedule(m_StepPhysicsWorldSystem.Simulation, ref m_BuildPhysicsWorldSystem.PhysicsWorld, deps);
        // Lets the end-of-frame physics system wait on this job.
        m_EndFramePhysicsSystem.HandlesToWaitFor.Add(handle);

        return handle;
    }
}
