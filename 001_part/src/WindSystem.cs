using Unity.Entities;
using Unity.Jobs;
using Unity.Physics;
using Unity.Burst;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;
using Nothke.ProtoGUI;

public class WindGUI : WindowGUI
{
    TurbulentWindSystem tursys;

    public override string WindowLabel => "Wind";

    void Start()
    {
        tursys = World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<TurbulentWindSystem>();

        windowRect.width = 360;
        labelWidth = 60;
        sliderNumberWidth = 30;
    }

    protected override void Window()
    {
        GUILayout.Label("Turbulent");
        // Slider writes straight into the system's fields, so changes apply on the system's next
        // update.
        Slider("Frequency", ref tursys.frequency, 0.01f, 2);
        Slider("Gain", ref tursys.gain, 0, 20);
    }
}

public class LaminarWindSystem : JobComponentSystem
{
    public float gain;
    public float azimuth;

    [BurstCompile]
    struct WindSystemJob : IJobForEach<PhysicsVelocity>
    {
        public float gain;
        public float azimuth;

        public void Execute(ref PhysicsVelocity velocity)
        {
            // Azimuth is in degrees on the XZ plane: 0 blows along +X and 90 along +Z.
            math.sincos(math.radians(azimuth), out float s, out float c);
            var wind = math.float3(c, 0, s);

            // The gain is added on every update with no delta time, so the push grows with the
            // update rate.
            velocity.Linear += wind * gain;
        }
    }


    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        // A gain of zero or less skips scheduling, so there is no reverse wind.
        if (gain <= 0) return inputDeps;

        var job = new WindSystemJob { gain = gain, azimuth = azimuth };

        return job.Schedule(this, inputDeps);
    }
}

public class TurbulentWindSystem : JobComponentSystem
{
    public float frequency = 0.1f;
    public float gain;

    [BurstCompile]
    struct TurbulentWindSystemJob : IJobForEach<PhysicsVelocity, Unity.Transforms.Translation>
    {
        public float frequency;
        public float gain;

        public void Execute(ref PhysicsVelocity velocity, ref Unity.Transforms.Translation translation)
        {
            // cnoise returns one float, which is added equally to x, y and z. With frequency 0.1,
            // a body at (10,0,0) samples the noise at (1,0,0).
            velocity.Linear += noise.cnoise(translation.Value * frequency) * gain;
        }
    }

    protected override JobHandle OnUpdate(JobHandle inputDeps)
    {
        if (gain <= 0) return inputDeps;

        var job = new TurbulentWindSystemJob() { frequency = frequency, gain = gain };

        return job.Schedule(this, inputDeps);
    }
}
