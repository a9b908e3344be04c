using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Physics.Systems;
using UnityEngine;

[DisableAutoCreation]
public class SetGlobalsSystem : ComponentSystem
{
    PrePhysicsSetDeltaTimeSystem deltaTimeSetSystem;
    StepPhysicsWorld stepSystem;

    protected override void OnCreate()
    {
        stepSystem = World.GetExistingSystem<StepPhysicsWorld>();
        deltaTimeSetSystem = World.GetExistingSystem<PrePhysicsSetDeltaTimeSystem>();
    }
    bool first = true;
    protected override void OnUpdate()
    {
        // On the first update the globals are seeded from the scene's PhysicsStep, so the values
        // written back below start out unchanged.
        if (first)
        {
            Entities.ForEach((ref PhysicsStep step) =>
            {
                Globals.substepCount = step.SolverIterationCount;
                Globals.gravity = step.Gravity.y;
            });
            first = false;
        }

        // Every later update pushes the globals back, so GUI edits take effect on the next frame;
        // gravity keeps only its y component.
        Entities.ForEach((ref PhysicsStep step) =>
        {
            step.SolverIterationCount = Globals.substepCount;
            step.Gravity = new float3(0, Globals.gravity, 0);
        });

        deltaTimeSetSystem.timeScale = Globals.timeStepMult;
        deltaTimeSetSystem.isRealTimeStep = Globals.realTimeStep;
    }
}
