using System.Collections.Generic;
using Unity.Entities;
using Unity.Rendering;
using Unity.Mathematics;
using UnityEngine;
using Material = UnityEngine.Material;
using Unity.Physics;

public struct Brick
{
    public int t_id;
    public int r_id;
    public float3 pos;
    public float3 rot;
}

public struct BrickRenderer
{
    public int r_id;
    public Color color;
}

/// <summary>
/// Other code reaches this through the static e. The last instance to run Awake wins.
/// </summary>
public class TowerBuilder : MonoBehaviour
{
    // tower builder
    public static TowerBuilder e;

    // Hybrid ECS resources
    private EntityManager manager;
    private EntityArchetype brickArch;

    // Graphics
    public Material material;
    public Mesh mesh;

    // Entities
    List<Entity> entities;

    void Awake()
    {
        e = this;
    }

    /// <summary>
    /// Destroys only the entities that Build created. Does nothing if Build has never run.
    /// </summary>
    public void Clear()
    {
        if (entities == null)
        {
            return;
        }

        for (int i = 0; i < entities.Count; i++)
        {
            manager.DestroyEntity(entities[i]);
        }

        entities.Clear();
    }

    public void Build(BrickType[] brickTypes, BrickRenderer[] brickRenderers, Brick[] bricks)
    {
        if (entities == null)
        {
            entities = new List<Entity>();
        }

        // Every Build adds to entities. Earlier towers stay until Clear is called.
        brickArch = new ArchetypeBulder().AddRendering().AddTransforms().AddPhysics().Build();
        manager = World.DefaultGameObjectInjectionWorld.EntityManager;

        // There is one collider per brick type and one render mesh per renderer. Each brick's t_id
        // and r_id must be valid indices into these arrays.
        var brickColliders = new BlobAssetReference<Collider>[brickTypes.Length];

        for (int i = 0; i < brickTypes.Length; i++)
        {
            brickColliders[i] = StackSpawner.GetBoxColliderAsset(brickTypes[i].dim, 0.01f);
        }

        var brickRenderMeshes = new RenderMesh[brickRenderers.Length];

        for (int i = 0; i < brickRenderMeshes.Length; i++)
        {
            // Each renderer gets its own copy of the material, so setting its colour leaves the
            // shared material unchanged.
            Material m = new Material(material);
            m.color = brickRenderers[i].color;
            brickRenderMeshes[i] = DOTSUtils.CreateRenderMesh(m, mesh);
        }

        for (int i = 0; i < bricks.Length; i++)
        {
            int t_id = bricks[i].t_id;
            int r_id = bricks[i].r_id;

            Entity bEntity = manager.CreateEntity(brickArch);

            DOTSUtils.SetRendering(bEntity, brickRenderMeshes[r_id]);
            var collider = brickColliders[t_id];

            DOTSUtils.SetPhysics(bEntity, collider, collider.Value.MassProperties, 1.0f);

            // rot holds Euler angles in degrees.
            DOTSUtils.SetTransform(bEntity, bricks[i].pos, quaternion.Euler(math.radians(bricks[i].rot)), brickTypes[t_id].dim);

            entities.Add(bEntity);
        }
    }
}
