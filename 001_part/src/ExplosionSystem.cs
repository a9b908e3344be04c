/*
 * Runs the dynamite-to-explosion chain, using a non-positive Dynamite power as the "detonated"
 * flag. RunFuseSystem negates power once a fuse expires. PreExplodeDynamiteSystem then plays
 * particles for such dynamite. ExplodeDynamiteSystem queues the dynamite's destruction and creates
 * an Explosion entity with the positive power. ExplosionSystem pushes physics bodies caught in
 * each explosion's expanding shell, and ExplosionKillerSystem removes explosions after 10 seconds.
 * Entity creation and destruction go through the end-of-simulation command buffer, so they take
 * effect only when that buffer plays back.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Rendering;
using Unity.Transforms;
using UnityEngine;

using quaternion = Unity.Mathematics.quaternion;
using Random = Unity.Mathematics.Random;

/// <summary>
/// Pushes away objects when a Explosion component is present
/// </summary>
public class ExplosionSystem : JobComponentSystem
{
    [BurstCompile]
    struct ExplosionSystemJob : IJobForEach<PhysicsVelocity, Translation>
    {
        /// <summary>
        /// The array is allocated with TempJob in OnUpdate and is freed automatically when this job
        /// finishes, so OnUpdate never disposes it.
        /// </summary>
        [ReadOnly, DeallocateOnJobCompletion]
        public NativeArray<Explosion> explosions;
        public float currentTime;
        public float speedOfSound;

        public void Execute(ref PhysicsVelocity velocity, [ReadOnly] ref Translation translation)
        {
            for (int i = 0; i < explosions.Length; i++)
            {
                float3 diff = translation.Value - explosions[i].explosionPoint;
                float3 forceDir = math.normalize(diff);

                // This is the shell radius r: elapsed seconds times speedOfSound.
                float distFromExpCenter = (currentTime - explosions[i].timeExploded) * speedOfSound;
                // The inner edge of the shell sits at 0.3r, so only bodies between 0.3r and r are
                // pushed.
                float shockwaveWidth = distFromExpCenter * 0.3f;

                float shockwaveDist = distFromExpCenter * distFromExpCenter;
                float lsq = math.lengthsq(diff);
                float sqrDistance = lsq / shockwaveDist;
                // The push is power * d² / r⁴. For example, with r = 10, d = 5 and power = 100,
                // the push is 100 * 0.25 / 100 = 0.25.
                float speedFactor = explosions[i].power * sqrDistance / shockwaveDist;

                // In the frame of the explosion r is 0, so speedFactor is not finite, but lsq < 0
                // is false and nothing is added. A body at the exact centre fails lsq > 0, so its
                // undefined normalized direction is never used.
                if (lsq < shockwaveDist && lsq > shockwaveWidth * shockwaveWidth)
                    velocity.Linear += forceDir * speedFactor;
            }
        }
    }

    EntityQuery query;

    protected override void OnCreate()
    {
        query = GetEntityQuery(typeof(Explosion));
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        // With no explosions, no array is allocated and no job is scheduled.
        if (query.CalculateEntityCount() <= 0)
            return inputDeps;

        NativeArray<Explosion> explosions = query.ToComponentDataArray<Explosion>(Allocator.TempJob);
        JobHandle jobHandle = new ExplosionSystemJob
        {
            explosions = explosions,
            currentTime = UnityEngine.Time.time,
            speedOfSound = Globals.speedOfSound
        }.Schedule(this, inputDeps);

        return jobHandle;
    }
}

public class ExplosionKillerSystem : JobComponentSystem
{
    [BurstCompile]
    struct ECBSystemJob : IJobForEachWithEntity<Explosion>
    {
        public EntityCommandBuffer.Concurrent ecb;
        public float currentTime;

        public void Execute(Entity entity, int index, ref Explosion explosion)
        {
            // UnityEngine.Time.time is in seconds, so each explosion lives just over 10 seconds
            // after timeExploded.
            if (currentTime - explosion.timeExploded > 10)
            {
                ecb.DestroyEntity(index, entity);
            }
        }
    }

    private EndSimulationEntityCommandBufferSystem commandBufferSystem;

    protected override void OnCreate()
    {
        commandBufferSystem = World.GetOrCreateSystem<EndSimulationEntityCommandBufferSystem>();
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        var job = new ECBSystemJob
        {
            ecb = commandBufferSystem.CreateCommandBuffer().ToConcurrent(),
            currentTime = UnityEngine.Time.time,
        }.Schedule(this, inputDeps);
        // Registers the job so the command buffer system waits for it before playing back the
        // queued destroys.
        commandBufferSystem.AddJobHandleForProducer(job);

        return job;
    }
}

[UpdateBefore(typeof(ExplodeDynamiteSystem))]
public class PreExplodeDynamiteSystem : ComponentSystem
{
    protected override void OnUpdate()
    {
        Entities.ForEach((ref Dynamite dyn, ref Translation translation) =>
        {
            if (dyn.power <= 0)
            {
                // Runs on the main thread every frame that power is non-positive. It runs before
                // ExplodeDynamiteSystem queues the entity's destruction.
                ExplosionParticles.e.Explode(translation.Value);
            }
        });
    }
}

[DisableAutoCreation]
public class DebugShockwaveSystem : ComponentSystem
{
    /// <summary>
    /// Holds whichever Explosion was visited last in the most recent update.
    /// </summary>
    public static Explosion explosion;
    protected override void OnUpdate()
    {
        NDraw.Draw.World.SetColor(Color.red);
        Entities.ForEach((ref Explosion _explosion) =>
        {
            explosion = _explosion;

            // The circle radius uses the same elapsed-time-times-speedOfSound formula as the shell
            // in ExplosionSystemJob.
            NDraw.Draw.World.Circle(explosion.explosionPoint, (UnityEngine.Time.time - explosion.timeExploded) * Globals.speedOfSound, Vector3.up);
        });
    }
}

[UpdateBefore(typeof(PreExplodeDynamiteSystem))]
public class RunFuseSystem : JobComponentSystem
{
    [BurstCompile]
    struct RunFuseSystemJob : IJobForEach<Fuse, Dynamite>
    {
        public float currentTime;

        public void Execute(ref Fuse fuse, ref Dynamite dynamite)
        {
            if (fuse.FuseHasExpired(currentTime))
            {
                // Flipping the sign marks the dynamite as detonated while keeping its magnitude
                // for the explosion.
                dynamite.power *= -1f;
            }
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        var job = new RunFuseSystemJob
        {
            currentTime = UnityEngine.Time.time
        }.Schedule(this, inputDeps);

        return job;
    }
}

public class ExplodeDynamiteSystem : JobComponentSystem
{
    struct ECBSystemJob : IJobForEachWithEntity<Dynamite, Translation>
    {
        public EntityCommandBuffer.Concurrent ecb;
        public EntityArchetype explosionArch;
        public float currentTime;

        public void Execute(Entity entity, int index, [ReadOnly] ref Dynamite dyn, [ReadOnly] ref Translation translation)
        {
            // Only dynamite flagged by a non-positive power detonates, and zero power counts too.
            if (dyn.power > 0) return;

            ecb.DestroyEntity(index, entity);

            // The new entity is deferred, so SetComponent must use the same buffer and the same
            // sort index.
            Entity newExplosion = ecb.CreateEntity(index, explosionArch);
            Explosion ex = new Explosion()
            {
                explosionPoint = translation.Value,
                power = -dyn.power,
                timeExploded = currentTime
            };
            ecb.SetComponent(index, newExplosion, ex);
        }
    }

    private EndSimulationEntityCommandBufferSystem commandBufferSystem;
    private EntityArchetype explosionArch;

    protected override void OnCreate()
    {
        commandBufferSystem = World.GetOrCreateSystem<EndSimulationEntityCommandBufferSystem>();
        // The archetype holds only Explosion, so explosion entities carry no transform or physics.
        explosionArch = EntityManager.CreateArchetype(typeof(Explosion));
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        var job = new ECBSystemJob
        {
            ecb = commandBufferSystem.CreateCommandBuffer().ToConcurrent(),
            currentTime = UnityEngine.Time.time,
            explosionArch = explosionArch
        }.Schedule(this, inputDeps);
        commandBufferSystem.AddJobHandleForProducer(job);

        return job;
    }
}

[DisableAutoCreation]
public class ExplodeAllSystem : JobComponentSystem
{
    [BurstCompile]
    struct ExplodeAllSystemJob : IJobForEach<Dynamite>
    {
        public void Execute(ref Dynamite dynamite)
        {
            // Negating every Dynamite makes all positive-power dynamite detonate through
            // ExplodeDynamiteSystem on the same frame.
            dynamite.power = -dynamite.power;
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        var job = new ExplodeAllSystemJob
        {
        }.Schedule(this, inputDeps);

        return job;
    }
}
