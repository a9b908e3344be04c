/*
 * Plays a random clip at each collision whose estimated impulse exceeds a threshold. A Burst job
 * filters the step's collision events and packs the contact position into xyz and the impulse into
 * w. The next update completes that job, plays one sound per entry at a volume of impulse times
 * volumeMult, clears the list and schedules a new job. The CollisionSounds MonoBehaviour supplies
 * the clips and settings through its static e, set in Awake. Without it, no job is scheduled and
 * the system returns inputDeps unchanged.
 */
using UnityEngine;
using Unity.Physics;
using Unity.Physics.Systems;
using Unity.Entities;
using Unity.Collections;
using Unity.Burst;
using Unity.Assertions;
using Unity.Jobs;
using Unity.Mathematics;

[DisableAutoCreation]
[UpdateAfter(typeof(StepPhysicsWorld)), UpdateBefore(typeof(EndFramePhysicsSystem))]
public class CollisionSoundsSystem : JobComponentSystem
{
    private BuildPhysicsWorld m_BuildPhysicsWorldSystem;
    private StepPhysicsWorld m_StepPhysicsWorldSystem;
    private EndFramePhysicsSystem m_EndFramePhysicsSystem;
    /// <summary>
    /// Each entry is a contact position in xyz and the estimated impulse in w.
    /// </summary>
    private NativeList<float4> contactsList;
    private JobHandle handle;

    protected override void OnCreate()
    {
        contactsList = new NativeList<float4>(64, Allocator.Persistent);
        m_BuildPhysicsWorldSystem = World.GetOrCreateSystem<BuildPhysicsWorld>();
        m_StepPhysicsWorldSystem = World.GetOrCreateSystem<StepPhysicsWorld>();
        m_EndFramePhysicsSystem = World.GetOrCreateSystem<EndFramePhysicsSystem>();
    }

    protected override void OnDestroy()
    {
        contactsList.Dispose();
    }

    [BurstCompile]
    struct CollisionJob : ICollisionEventsJob
    {
        [ReadOnly] public PhysicsWorld physicsWorld;
        [WriteOnly] public NativeList<float4> contactsList;
        /// <summary>
        /// The comparison is strict: with a threshold of 50, an impulse of exactly 50 is dropped
        /// and one of 50.1 is kept.
        /// </summary>
        public float impulseThreshold;

        public void Execute(CollisionEvent collisionEvent)
        {
            var details = collisionEvent.CalculateDetails(ref physicsWorld);

            if (details.EstimatedImpulse > impulseThreshold)
            {
                contactsList.Add(new float4(details.AverageContactPointPosition, details.EstimatedImpulse));
            }
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        // Finishes the previous step's job so its entries can be read on the main thread.
        handle.Complete();

        if (contactsList.Length > 0)
        {
            Debug.Log("Collisions: " + contactsList.Length);
        }

        // The Unity null check also covers a destroyed CollisionSounds component.
        if (CollisionSounds.e)
        {
            for (int i = 0; i < contactsList.Length; i++)
            {
                // The integer Range excludes its maximum, so the index is one of 0 to Length-1.
                var clip = CollisionSounds.e.clips[UnityEngine.Random.Range(0, CollisionSounds.e.clips.Length)];
                var contactEntry = contactsList[i];
                // Volume scales with impulse; for example, an impulse of 80 with volumeMult 0.01
                // plays at 0.8.
                NAudio.Play(clip, contactEntry.xyz, contactsList[i].w * CollisionSounds.e.volumeMult);
            }
        }

        contactsList.Clear();

        // With no CollisionSounds present, the list stays empty and the stored handle remains the
        // one already completed above.
        if (!CollisionSounds.e)
            return inputDeps;

        var deps = JobHandle.CombineDependencies(inputDeps, m_BuildPhysicsWorldSystem.FinalJobHandle,
            m_StepPhysicsWorldSystem.FinalSimulationJobHandle);

        handle = new CollisionJob
        {
            contactsList = contactsList,
            physicsWorld = m_BuildPhysicsWorldSystem.PhysicsWorld,
            impulseThreshold = CollisionSounds.e.impulseThreshold
        }.Schedule(m_StepPhysicsWorldSystem.Simulation,
            ref m_BuildPhysicsWorldSystem.PhysicsWorld, deps);

        m_EndFramePhysicsSystem.HandlesToWaitFor.Add(handle);

        return handle;
    }
}
public class CollisionSounds : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several instances exist, the last one to wake is used.
    /// </summary>
    public static CollisionSounds e;
    public AudioClip[] clips;
    public float impulseThreshold = 50f;
    public float volumeMult = 1f;

    void Awake()
    {
        e = this;
    }
}
