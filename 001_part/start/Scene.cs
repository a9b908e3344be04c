// The game's start: builds the scene that the Unity editor would have saved, then hands it to the console player.
using System;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Transforms;
using UnityEngine;
using Material = UnityEngine.Material;

public static class Scene
{
    /// <summary>
    /// Build runs first and fills the scene, and only then is the console player handed standard
    /// input and output.
    /// </summary>
    static void Main()
    {
        Build();
        ConsolePlayer.Run(Console.In, Console.Out);
    }

    /// <summary>One GameObject for each of the game's MonoBehaviours, with the fields a scene sets; meshes and materials are blank placeholders.</summary>
    public static void Build()
    {
        var cube = new Mesh { name = "Cube" };
        var corners = new Vector3[8];
        // Bit 0 of i picks x, bit 1 picks y and bit 2 picks z, each giving -0.5 or 0.5, so the
        // eight corners form a unit cube centred on the origin; for i = 5 (binary 101) the corner
        // is (0.5, -0.5, 0.5).
        for (int i = 0; i < 8; i++) corners[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
        cube.vertices = corners;
        // Thirty-six indices make twelve triangles, two for each face; the first pair, 0 2 3 and 0
        // 3 1, covers the face at z = -0.5, where corners 0 to 3 all have bit 2 clear.
        cube.triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
        var brick = new Material { name = "Brick" };

        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Globals").AddComponent<Globals>();

        var code = new GameObject("Code");
        code.AddComponent<CodeHandler>();
        var codeGUI = code.AddComponent<CodeGUI>();
        // The code window and its save/load window both start with Enabled off, and the loader's
        // window is placed 400 along x.
        codeGUI.Enabled = false;
        codeGUI.fileLoader = new GameObject("Save/Load").AddComponent<FileLoaderGUI>();
        codeGUI.fileLoader.Enabled = false;
        codeGUI.fileLoader.windowRect.x = 400;

        var tower = new GameObject("Tower").AddComponent<TowerBuilder>();
        (tower.material, tower.mesh) = (brick, cube);

        var stack = new GameObject("Stack");
        var spawner = stack.AddComponent<StackSpawner>();
        (spawner.material, spawner.material2, spawner.mesh) = (new Material { name = "Block" }, new Material { name = "Block 2", color = new Color(0.5f, 0.5f, 0.5f) }, cube);
        var toolbox = stack.AddComponent<StackSpawnerGUI>();
        // The toolbox is linked to two more windows, for MagicaVoxel loading and for settings, and
        // both start with Enabled off at x 400.
        toolbox.magicaVoxelLoaderGUI = new GameObject("MagicaVoxel").AddComponent<MagicaVoxelLoaderGUI>();
        toolbox.magicaVoxelLoaderGUI.Enabled = false;
        toolbox.magicaVoxelLoaderGUI.windowRect.x = 400;
        toolbox.resolutionGUI = new GameObject("Settings").AddComponent<ResolutionWindow>();
        toolbox.resolutionGUI.Enabled = false;
        toolbox.resolutionGUI.windowRect.x = 400;

        var bodies = new GameObject("Bodies").AddComponent<BodySpawner>();
        (bodies.material, bodies.mesh) = (new Material { name = "Cube" }, cube);
        var dynamite = new GameObject("Dynamite").AddComponent<DynamiteSpawner>();
        (dynamite.material, dynamite.mesh) = (new Material { name = "Dynamite", color = Color.red }, cube);

        var explosion = new GameObject("Explosion");
        // The explosion has its own 50-particle burst; its Smoke and Sparks children have 20 and
        // 30, and each child is parented to it before its burst is added.
        AddBurst(explosion, 50);
        explosion.AddComponent<ExplosionParticles>();
        foreach (var (name, count) in new (string, short)[] { ("Smoke", 20), ("Sparks", 30) })
        {
            var child = new GameObject(name);
            child.transform.SetParent(explosion.transform);
            AddBurst(child, count);
        }

        new GameObject("UI").AddComponent<ToggleGUI>();
        new GameObject("Wind").AddComponent<WindGUI>().windowRect.x = 1550;
        var timeScale = new GameObject("Time Scale");
        timeScale.AddComponent<TMPro.TextMeshProUGUI>();
        timeScale.AddComponent<AdjustTimeScale>();
        new GameObject("Collision Sounds").AddComponent<CollisionSounds>().clips = new[] { new AudioClip { name = "blank" } };
        var joint = new GameObject("Joint Test").AddComponent<CreateJointTest>();
        (joint.material, joint.mesh) = (new Material { name = "Joint" }, cube);
        new GameObject("Mesh Collider Test").AddComponent<MeshColliderCreateTest>().mesh = cube;

        // In this program, the first use of the default world creates the world along with its
        // systems.
        var manager = World.DefaultGameObjectInjectionWorld.EntityManager;
        // A lone entity carries the default physics step settings.
        manager.SetComponentData(manager.CreateEntity(typeof(PhysicsStep)), PhysicsStep.Default);

        var player = manager.CreateEntity(typeof(LocalToWorld), typeof(Translation), typeof(Rotation),
            typeof(PhysicsCollider), typeof(PhysicsVelocity), typeof(PhysicsMass), typeof(PhysicsDamping));
        // The box is 1 by 2 by 1 and centred on the entity; with the entity at y = 1, half the box
        // height, the bottom of the box sits at y = 0.
        var body = Unity.Physics.BoxCollider.Create(new BoxGeometry { Size = new float3(1, 2, 1), Orientation = quaternion.identity });
        manager.SetComponentData(player, new Translation { Value = new float3(0, 1, -25) });
        manager.SetComponentData(player, new Rotation { Value = quaternion.identity });
        manager.SetComponentData(player, new PhysicsCollider { Value = body });
        // The dynamic mass is built from the box's own mass properties, with a mass of 70.
        manager.SetComponentData(player, PhysicsMass.CreateDynamic(body.Value.MassProperties, 70));
        // Convert is called directly on the prepared entity, with null in place of a conversion
        // system.
        new GameObject("Player").AddComponent<PlayerAuthoring>().Convert(player, manager, null);
    }

    /// <summary>
    /// Adds a particle system whose burst slot 0 emits count particles at time 0.
    /// </summary>
    static void AddBurst(GameObject go, short count) =>
        go.AddComponent<ParticleSystem>().emission.SetBurst(0, new ParticleSystem.Burst(0, count));
}
