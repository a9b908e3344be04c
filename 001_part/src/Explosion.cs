using Unity.Entities;
using Unity.Mathematics;

/// <summary>
/// Records an explosion's power, where it happened and when.
/// </summary>
public struct Explosion : IComponentData
{
    public float power;
    public float3 explosionPoint;
    public float timeExploded;
}
