using Unity.Entities;
using Unity.Transforms;
using Unity.Rendering;
using Unity.Mathematics;
using UnityEngine;


/// <summary>
/// This is DEPRECATED
/// Because its incompatible with Unity registered GO camera
/// Use "SetCameraToPlayerHeadSystem" instead
/// </summary>
[DisableAutoCreation]
[UpdateAfter(typeof(PlayerMovementSystem))]
public class AttachCamera : ComponentSystem
{
    protected override void OnUpdate()
    {
        Transform camt = Camera.main.transform; // Since entities aren't GO's, we use unity legacy camera
        Entities.ForEach((ref Translation translation, ref Rotation rotation, ref Player player) =>
        {
            camt.position = translation.Value + new float3(0, 0.8f, 0);
            camt.rotation = rotation.Value;
        });
    }
}

[UpdateAfter(typeof(RenderMeshSystemV2))]
[UpdateInGroup(typeof(PresentationSystemGroup))]
public class SetCameraToPlayerHeadSystem : ComponentSystem
{
    protected override void OnUpdate()
    {
        Transform camt = Camera.main.transform; // Since entities aren't GO's, we use Unity legacy camera

        Entities.ForEach((ref Translation translation, ref LookAngle lookAngle, ref Player player) =>
        {
            camt.position = translation.Value + new float3(0, 0.8f, 0);

            quaternion rotX = quaternion.AxisAngle(math.up(), lookAngle.value.x);
            camt.rotation = math.mul(rotX, quaternion.AxisAngle(new float3(-1, 0, 0), lookAngle.value.y));
        });
    }
}

/// <summary>
/// This is DEPRECATED, because the rotation is now happening in MouseLookSystem directly
/// </summary>
[UpdateAfter(typeof(AttachCamera))]
[DisableAutoCreation]
public class PlayerLookSystem2 : ComponentSystem
{
    protected override void OnUpdate()
    {
        float2 mouseDelta = new float2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));

        Transform camt = Camera.main.transform;
        float limit = 88.2f * Mathf.Deg2Rad;

        Entities.ForEach((ref Rotation rotation, ref LookAngle lookAngle, ref Player player) =>
        {
            lookAngle.value += mouseDelta * Time.DeltaTime * 5;
            lookAngle.value.y = math.clamp(lookAngle.value.y, -limit, limit);
            rotation.Value = quaternion.AxisAngle(math.up(), lookAngle.value.x);

            camt.localRotation = math.mul(rotation.Value, quaternion.AxisAngle(new float3(-1, 0, 0), lookAngle.value.y));
        });
    }
}
