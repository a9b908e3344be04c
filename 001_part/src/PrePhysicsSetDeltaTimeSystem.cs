using Unity.Entities;
using Unity.Physics.Systems;
using UnityEngine;

[UpdateBefore(typeof(BuildPhysicsWorld))]
public class PrePhysicsSetDeltaTimeSystem : ComponentSystem
{
    public float timeScale = 1f;
    public bool isRealTimeStep = false;

    public float previousDeltaTime;

    protected override void OnUpdate()
    {
        // Keeps the fixed step for PostPhysicsResetDeltaTimeSystem, then sets this frame's physics
        // step: the frame's delta time in real-time mode, the fixed step otherwise, times timeScale.
        previousDeltaTime = UnityEngine.Time.fixedDeltaTime;
        UnityEngine.Time.fixedDeltaTime = (isRealTimeStep ? UnityEngine.Time.deltaTime : previousDeltaTime) * timeScale;
    }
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
        UnityEngine.Time.fixedDeltaTime = preSystem.previousDeltaTime;
    }
}
