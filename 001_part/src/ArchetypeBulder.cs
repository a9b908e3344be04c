/*
 * Collects ECS component types through chained calls and turns them into an entity archetype in
 * the default world. Each Add method appends to one shared list and returns the same builder, so
 * calls can be chained and finished with Build. Build reads the list as it stands at that moment.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Entities;
using Unity.Rendering;
using Unity.Physics;
using Unity.Transforms;
using Unity.Collections;

public class ArchetypeBulder
{
    List<ComponentType> types = new List<ComponentType>();

    public ArchetypeBulder AddRendering()
    {
        types.Add(typeof(RenderMesh));
        types.Add(typeof(LocalToWorld));
        types.Add(typeof(RenderBounds));
        types.Add(ComponentType.ReadWrite<WorldRenderBounds>());
        // A chunk component: one ChunkWorldRenderBounds value is stored per chunk, not per entity.
        types.Add(ComponentType.ChunkComponent<ChunkWorldRenderBounds>());

        return this;
    }

    public ArchetypeBulder AddTransforms()
    {
        types.Add(typeof(Translation));
        types.Add(typeof(Rotation));
        // NonUniformScale rather than Scale, which matches what DOTSUtils.SetTransform writes.
        types.Add(typeof(NonUniformScale));

        return this;
    }

    public ArchetypeBulder AddPhysics()
    {
        types.Add(typeof(PhysicsCollider));
        types.Add(typeof(PhysicsVelocity));
        types.Add(typeof(PhysicsMass));
        types.Add(typeof(PhysicsDamping));

        return this;
    }

    public ArchetypeBulder Add(ComponentType component)
    {
        types.Add(component);
        return this;
    }

    public EntityArchetype Build()
    {
        // ToArray passes the types collected so far to the default world's EntityManager.
        return World.DefaultGameObjectInjectionWorld.EntityManager.CreateArchetype(types.ToArray());
    }
}
