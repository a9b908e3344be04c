/*
 * Every update, sets the inverse inertia of each player body to zero, so contacts can't give it
 * angular velocity; its facing comes only from the look system.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Transforms;
using UnityEngine;

public class PlayerKillMassSystem : JobComponentSystem
{
    [BurstCompile]
    [RequireComponentTag(typeof(Player))]
    struct PlayerKillMassSystemJob : IJobForEach<PhysicsMass>
    {
        public void Execute(ref PhysicsMass mass)
        {
            mass.InverseInertia = 0;
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        var job = new PlayerKillMassSystemJob
        {
        }.Schedule(this, inputDeps);

        return job;
    }
}
