using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using Unity.Physics;
using Unity.Rendering;
using System.Collections.Generic;
using UnityEngine;

public partial class StackSpawner : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake. With several spawners, the last one to wake wins.
    /// </summary>
    public static StackSpawner e;

    private void Awake()
    {
        e = this;
    }

    #region Parameters

    public float3 blockDimensions = math.float3(2, 1, 1);
    public int widthBlocks = 6;
    public int lengthBlocks = 6;
    public int heightBlocks = 50;

    public UnityEngine.Material material;
    public UnityEngine.Material material2;
    public Mesh mesh;

    #endregion

    EntityManager manager;
    EntityArchetype bodyArchetype;

    BlobAssetReference<Unity.Physics.Collider> boxColliderAsset = default;

    RenderMesh rm;
    RenderMesh rm2;
    RenderBounds rbounds;

    MassProperties cubeMassProperties;

    void Start()
    {
        Init();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Respawn();
        }
    }

    /// <summary>
    /// Blocks are cleared before spawning, so afterwards activeBlocks holds only the new tower.
    /// </summary>
    public void Respawn()
    {
        CreateBoxColliderAsset();
        ClearBlocks();
        Spawn();
    }

    void Spawn()
    {
        Spawn4Walls(math.float3(0), widthBlocks, heightBlocks);
    }

    List<Entity> activeBlocks;

    /// <summary>
    /// Needs Init to have run, since activeBlocks is null until Start. Destroys only blocks this
    /// spawner created.
    /// </summary>
    public void ClearBlocks()
    {
        for (int i = 0; i < activeBlocks.Count; i++)
        {
            manager.DestroyEntity(activeBlocks[i]);
        }
        activeBlocks.Clear();
    }

    void Init()
    {
        activeBlocks = new List<Entity>();

        manager = World.DefaultGameObjectInjectionWorld.EntityManager;

        // The Hybrid Renderer draws from the render components. The physics components together
        // make each block a dynamic body.
        bodyArchetype = manager.CreateArchetype(
            typeof(LocalToWorld),
            typeof(Translation),
            typeof(Rotation),
            typeof(NonUniformScale),
            typeof(RenderMesh),
            typeof(RenderBounds),
            ComponentType.ReadWrite<WorldRenderBounds>(),
            ComponentType.ChunkComponent<ChunkWorldRenderBounds>(),
            typeof(PhysicsCollider),
            typeof(PhysicsVelocity),
            typeof(PhysicsMass),
            typeof(PhysicsDamping)
            );

        rm = GetRenderMesh(material, mesh);
        rm2 = GetRenderMesh(material2, mesh);
        rbounds = new RenderBounds { Value = mesh.bounds.ToAABB() };

        CreateBoxColliderAsset();

        // Read once here. Every block's mass in SetPhysics comes from these properties.
        cubeMassProperties = boxColliderAsset.Value.MassProperties;
    }

    public static BlobAssetReference<Unity.Physics.Collider> GetBoxColliderAsset(float3 blockDimensions, float bevelRadius = 0.01f)
    {
        Unity.Physics.Material mat = Unity.Physics.Material.Default;
        // Collision events are enabled so contacts with these blocks raise events.
        mat.Flags = Unity.Physics.Material.MaterialFlags.EnableCollisionEvents;

        return Unity.Physics.BoxCollider.Create(
            new BoxGeometry
            {
                BevelRadius = bevelRadius,
                Size = blockDimensions,
                Center = math.float3(0),
                Orientation = quaternion.identity
            },
            CollisionFilter.Default,
            mat
            );
    }

    RenderMesh GetRenderMesh(UnityEngine.Material material, Mesh mesh)
    {
        return new RenderMesh
        {
            material = material,
            mesh = mesh,
            receiveShadows = true,
            castShadows = UnityEngine.Rendering.ShadowCastingMode.On,
        };
    }

    #region Spawn methods

    void Spawn4Walls(float3 position, int widthBlocks, int heightBlocks)
    {
        // Both extents use blockDimensions.x because every wall lays blocks lengthwise along
        // itself. With x = 2 and 6 blocks, the wall sits 6 from the centre.
        float widthExtent = blockDimensions.x * widthBlocks * 0.5f;
        float lengthExtent = blockDimensions.x * lengthBlocks * 0.5f;
        // Half a block up, so the bottom row rests on position.y.
        float heightExtent = blockDimensions.y * 0.5f;
        // Odd rows shift by half a block length, giving a staggered bond.
        float oddOffset = blockDimensions.x * 0.5f;

        SpawnWallStack(position + math.float3(0, heightExtent, lengthExtent),
            math.float3(0, 0, 1), widthBlocks, heightBlocks, oddOffset);

        SpawnWallStack(position + math.float3(widthExtent, heightExtent, 0),
            math.float3(1, 0, 0), lengthBlocks, heightBlocks, oddOffset);

        SpawnWallStack(position + math.float3(0, heightExtent, -lengthExtent),
            math.float3(0, 0, -1), widthBlocks, heightBlocks, oddOffset);

        SpawnWallStack(position + math.float3(-widthExtent, heightExtent, 0),
            math.float3(-1, 0, 0), lengthBlocks, heightBlocks, oddOffset);
    }

    void SpawnWallStack(float3 position, float3 facingDir, int width, int height, float oddOffset)
    {
        quaternion rot = quaternion.LookRotation(facingDir, math.up());
        // Horizontal direction along the wall, at right angles to the facing.
        float3 wd = math.cross(facingDir, math.up());

        // Centres the row span, including the odd-row shift. With x = 2, width 6 and oddOffset 1:
        // (12 - 1) * 0.5 = 5.5, so even rows run -5.5..4.5 and odd rows -4.5..5.5.
        var widthOffset = ((blockDimensions.x * width) - oddOffset) * 0.5f;

        for (int h = 0; h < height; h++)
        {
            var heightPos = position.y + (h * blockDimensions.y);

            var odd = h % 2 == 0 ? 0 : oddOffset;

            for (int w = 0; w < width; w++)
            {
                var body = SpawnBlockEntity();

                SetPhysics(body);

                var widthPos = (w * blockDimensions.x) + odd;
                float3 pos = position + (wd * (-widthOffset + widthPos));
                // wd has no vertical part, so only y needs the row height added.
                pos.y = heightPos;
                // Scale sizes the rendered mesh. The collider already takes its size from
                // blockDimensions.
                SetTransform(body, pos, rot, blockDimensions);
                SetRendering(body, UnityEngine.Random.value > 0.5f ? rm : rm2);
            }
        }
    }

    #endregion

    #region Utility methods

    void CreateBoxColliderAsset()
    {
        boxColliderAsset = GetBoxColliderAsset(blockDimensions);
    }

    Entity SpawnBlockEntity()
    {
        var body = manager.CreateEntity(bodyArchetype);

        activeBlocks.Add(body);

        return body;
    }

    void SetPhysics(Entity e)
    {
        // Each block gets the collider's mass properties with a mass of 1.
        PhysicsMass pm = PhysicsMass.CreateDynamic(cubeMassProperties, 1);
        manager.SetComponentData(e, pm);

        manager.SetComponentData(e, new PhysicsCollider { Value = boxColliderAsset });

        // No linear damping, so blocks keep their speed until they hit something. Angular damping
        // is left at 0 too.
        manager.SetComponentData(e, new PhysicsDamping { Linear = 0 });

        manager.SetComponentData(e, new PhysicsVelocity { Linear = 0 });
    }

    void SetTransform(Entity e, float3 position, quaternion rotation, float3 scale)
    {
        manager.SetComponentData(e, new Translation { Value = position });
        manager.SetComponentData(e, new Rotation { Value = rotation });
        manager.SetComponentData(e, new NonUniformScale { Value = scale });
    }

    void SetRendering(Entity e, RenderMesh rm)
    {
        manager.SetSharedComponentData(e, rm);

        manager.SetComponentData(e, rbounds);
    }
    #endregion
}
