/*
 * Drives every entity tagged Player from keyboard input. Each frame the movement job accelerates
 * the body along its facing direction using the raw horizontal and vertical axes. Afterwards, on
 * the frame Space is pressed, the jump job adds a fixed upward velocity.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Transforms;
using UnityEngine;

using quaternion = Unity.Mathematics.quaternion;

public class PlayerMovementSystem : JobComponentSystem
{
    [BurstCompile]
    [RequireComponentTag(typeof(Player))]
    struct PlayerSystemJob : IJobForEach<PhysicsVelocity, Rotation>
    {
        public float2 input;
        public float dt;

        public void Execute(ref PhysicsVelocity velocity, [ReadOnly] ref Rotation rotation)
        {
            var forward = math.forward(rotation.Value);
            // For a forward vector of (0,0,1), the cross product with up is (-1,0,0). Subtracting
            // left * input.x therefore moves right for positive horizontal input.
            var left = math.cross(forward, math.up());
            float3 dir = math.normalize(forward * input.y - left * input.x);

            // With no input, dir is the normalized zero vector and is undefined, so this check
            // keeps it from being applied.
            if (input.x != 0 || input.y != 0)
            {
                // The speed cap of 5 includes vertical velocity. Below the cap, the body gains 20
                // units per second squared along dir.
                if (math.length(velocity.Linear) < 5)
                {
                    velocity.Linear += dir * dt * 20;
                }
            }
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        var job = new PlayerSystemJob
        {
            input = new float2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")),
            dt = Time.DeltaTime
        }.Schedule(this, inputDeps);

        return job;
    }
}

[UpdateAfter(typeof(PlayerMovementSystem))]
public class PlayerJumpSystem : JobComponentSystem
{
    [BurstCompile]
    [RequireComponentTag(typeof(Player))]
    private struct PlayerJumpSystemJob : IJobForEach<PhysicsVelocity>
    {
        public float jumpVelocity;
        public void Execute(ref PhysicsVelocity velocity)
        {
            velocity.Linear += new float3(0, jumpVelocity, 0);
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        // GetKeyDown is true only on the press frame, so each press adds 6 to the vertical
        // velocity of every Player once.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            var job = new PlayerJumpSystemJob()
            {
                jumpVelocity = 6f,
            }.Schedule(this, inputDeps);

            return job;
        }

        return inputDeps;
    }
}
