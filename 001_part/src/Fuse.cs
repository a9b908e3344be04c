/*
 * Component recording when a fuse was lit and how long it burns.
 */
using Unity.Entities;

public struct Fuse : IComponentData
{
    public float timePlaced;
    public float fuseDuration;

    public bool FuseHasExpired(float currentTime)
    {
        return (currentTime - timePlaced > fuseDuration);
    }
}
