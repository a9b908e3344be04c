/*
 * Turns mouse motion into the player's look angles. x is yaw and is applied to the entity's
 * rotation. y is pitch, clamped just short of straight up or down, and is left for the camera
 * system to apply.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

public class MouseLookSystem : JobComponentSystem
{
    [BurstCompile]
    [RequireComponentTag(typeof(Player))]
    struct MouseLookSystemJob : IJobForEach<Rotation, LookAngle>
    {
        const float LIMIT = 89.82f * Mathf.Deg2Rad;
        public float2 mouseDelta;
        public float dt;

        public void Execute(ref Rotation rotation, ref LookAngle lookAngle)
        {
            // Sensitivity is 5 times the mouse axis value per second of frame time.
            lookAngle.value += mouseDelta * dt * 5;
            lookAngle.value.y = math.clamp(lookAngle.value.y, -LIMIT, LIMIT);
            rotation.Value = quaternion.AxisAngle(math.up(), lookAngle.value.x);
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        var job = new MouseLookSystemJob
        {
            mouseDelta = new float2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")),
            dt = Time.DeltaTime
        }.Schedule(this, inputDeps);

        return job;
    }
}
