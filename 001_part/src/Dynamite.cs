using Unity.Entities;
using Unity.Mathematics;

/// <summary>
/// Component marking an entity as explosive, with its power.
/// </summary>
public struct Dynamite : IComponentData
{
    public float power;
}
