using Unity.Entities;

/// <summary>
/// Tag component marking the entity that the player systems move, turn and follow with the camera.
/// </summary>
public struct Player : IComponentData
{
}
