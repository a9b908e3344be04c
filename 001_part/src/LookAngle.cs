using Unity.Entities;
using Unity.Mathematics;

/// <summary>
/// Holds two angles together in one float2.
/// </summary>
struct LookAngle : IComponentData
{
    public float2 value;
}
