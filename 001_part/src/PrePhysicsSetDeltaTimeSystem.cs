using Unity.Entities;
using Unity.Physics.Systems;
using UnityEngine;

[UpdateBefore(typeof(BuildPhysicsWorld))]
public class PrePhysicsSetDeltaTimeSystem : ComponentSystem
{
    public float timeScale = 1f;
    public bool isRealTimeStep = false;

    public float previousDeltaTime;
}

[UpdateAfter(typeof(ExportPhysicsWorld))]
public class PostPhysicsResetDeltaTimeSystem : ComponentSystem
{
    public PrePhysicsSetDeltaTimeSystem preSystem;

    protected override void OnCreate()
    {
        preSystem = World.DefaultGameObjectInjectionWorld
            .GetOrCreateSystem<PrePhysicsSetDeltaTimeSystem>();
    }

    protected override void OnUpdate()
    {
        // Puts back the fixed step kept in previousDeltaTime once physics has exported, so later
        // systems see that value and not the physics one.
        Time.fixedDeltaTime = preSystem.previousDeltaTime;
    }
}
