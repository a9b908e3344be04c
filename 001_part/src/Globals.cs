/*
 * Shared static settings, plus a switch that pauses the physics step, wind and fuse simulation by
 * disabling those ECS systems in the default world.
 */
using Unity.Entities;
using Unity.Physics.Systems;
using UnityEngine;

public class Globals : MonoBehaviour
{
    public static float speedOfSound = 343;
    public static int selectedThrowable = 0;
    public static bool onHold = true;
    public static float throwableVelocity = 100;

    public static float timeStepMult = 1;
    public static int substepCount;
    public static float gravity;
    public static bool realTimeStep;

    static System.Type[] systemTypesToDisable = new System.Type[]
    {
        typeof(StepPhysicsWorld), typeof(LaminarWindSystem), typeof(TurbulentWindSystem), typeof(RunFuseSystem)
    };

    private static ComponentSystemBase[] systemsToDisable;

    public static void PausePhysics(bool pause)
    {
        // The systems are looked up in the default world and cached on the first call; later calls
        // only toggle Enabled.
        if (systemsToDisable == null)
        {
            systemsToDisable = new ComponentSystemBase[systemTypesToDisable.Length];
            for (int i = 0; i < systemsToDisable.Length; i++)
            {
                systemsToDisable[i] = World.DefaultGameObjectInjectionWorld.GetExistingSystem(systemTypesToDisable[i]);
            }
        }

        foreach (var system in systemsToDisable)
        {
            system.Enabled = !pause;
        }
    }
}
