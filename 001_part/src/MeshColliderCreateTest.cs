/*
 * Test that pressing A turns the assigned mesh into a Unity Physics mesh collider inside a Burst
 * job, logs the collider type, then frees everything. Vertices and triangles are copied into
 * native arrays first. The job runs synchronously, and the collider comes back through a
 * one-element array.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Physics;
using UnityEngine;

public class MeshColliderCreateTest : MonoBehaviour
{
    public Mesh mesh;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
            Do();
    }

    private void Do()
    {
        var vertices = new NativeArray<float3>(mesh.vertexCount, Allocator.TempJob);
        var indicesFlat = mesh.triangles;
        // mesh.triangles is a flat list of indices, so every three entries form one int3 triangle.
        var indices = new NativeArray<int3>(indicesFlat.Length / 3, Allocator.TempJob);

        for (int i = 0; i < mesh.vertexCount; i++)
        {
            vertices[i] = mesh.vertices[i];
        }

        for (int i = 0; i < indices.Length; i++)
        {
            indices[i] = new int3(indicesFlat[i * 3], indicesFlat[i * 3 + 1], indicesFlat[i * 3 + 2]);
        }

        // A job cannot return a value, so the collider is written into this single slot.
        var wrapped = new NativeArray<BlobAssetReference<Collider>>(1, Allocator.TempJob);
        var job = new MakeMeshColliderJob
        {
            vertices = vertices,
            indices = indices,
            wrappedCollider = wrapped
        };
        var handle = new JobHandle();
        handle = job.Schedule(handle);
        // Complete must finish before wrapped[0] is read.
        handle.Complete();

        var result = wrapped[0];
        Debug.Log(result.Value.Type);
        // The collider blob and every TempJob array are disposed in the same call.
        result.Dispose();
        vertices.Dispose();
        indices.Dispose();
        wrapped.Dispose();
    }
}

[BurstCompile]
public struct MakeMeshColliderJob : IJob
{
    [ReadOnly] public NativeArray<float3> vertices;
    [ReadOnly] public NativeArray<int3> indices;
    [WriteOnly] public NativeArray<BlobAssetReference<Collider>> wrappedCollider;

    public void Execute()
    {
        var collider = MeshCollider.Create(vertices, indices);
        wrappedCollider[0] = collider;
    }
}
