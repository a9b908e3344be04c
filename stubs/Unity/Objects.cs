// Stand-in for Unity (UnityEngine): scene objects, components, assets and the helper libraries the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Mathematics;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene as a static list of GameObjects, each holding its Transform and its
    /// components in the order they were added. Lookups such as FindObjectOfType and GetComponent
    /// return the first match in that order.
    /// </summary>
    public class Object
    {
        public string name = "";
        /// <summary>
        /// Tests the reference only, so a non-null object is never false here. Unity's operator is
        /// also false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;

        public static T FindObjectOfType<T>() where T : Object =>
            GameObject.All.SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            All.Add(this);
        }

        /// <summary>Adds the component and, for a MonoBehaviour, calls its Awake at once.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            (c as MonoBehaviour)?.Call("Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    /// <summary>A parent carries its children along without turning them; local rotation is the rotation.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parent;
        public Vector3 localPosition;
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);
        public Quaternion localRotation { get => rotation; set => rotation = value; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            // Keeps localPosition, so the world position moves with the new parent, and leaves the
            // transform in any old parent's children. By default, Unity's SetParent keeps the
            // world position and takes the child out of its old parent.
            parent = newParent;
            newParent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Calls the engine message of that name (Awake, Start, Update, OnGUI...) if the script declares one.</summary>
        internal object Call(string message)
        {
            for (var t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m.Invoke(this, null) ?? DBNull.Value;
            }
            return null;
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Gives the first Camera found of any kind. Unity's Camera.main is the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        /// <summary>Perspective unprojection: screen pixels (origin bottom left) and z metres in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfH = p.z * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), halfW = halfH * Screen.width / Screen.height;
            var local = new Vector3((2 * p.x / Screen.width - 1) * halfW, (2 * p.y / Screen.height - 1) * halfH, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    /// <summary>Placeholder mesh: keeps vertices, triangles and the bounds of its vertices.</summary>
    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        public int vertexCount => _vertices.Length;

        public Vector3[] vertices
        {
            get => _vertices;
            set
            {
                _vertices = value;
                float3 min = value.Length > 0 ? value[0] : default, max = min;
                foreach (float3 v in value)
                {
                    min = math.min(min, v);
                    max = math.max(max, v);
                }
                bounds = new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    /// <summary>Placeholder material: keeps its colour.</summary>
    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class AudioClip : Object { }

    public class ScriptableObject : Object { }

    public class Gradient { }

    /// <summary>Stand-in for the renderer's particles: counts what is emitted and logs each emission.</summary>
    public class ParticleSystem : Component
    {
        Burst[] bursts = new Burst[1];
        public int particleCount { get; private set; }
        public EmissionModule emission => new EmissionModule(this);

        public void Emit(int count)
        {
            particleCount += count;
            Debug.Log($"[particles] {gameObject.name} emitted {count} at {transform.position}");
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem s) { system = s; }
            public Burst GetBurst(int index) => system.bursts[index];
            public void SetBurst(int index, Burst burst) => system.bursts[index] = burst;
        }

        public struct Burst
        {
            public MinMaxCurve count;
            public Burst(float time, short count) { this.count = new MinMaxCurve { constant = count }; }
        }

        public struct MinMaxCurve { public float constant; }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}

namespace NDraw
{
    /// <summary>Stand-in for the debug-drawing helper: lines in the world are not rendered here.</summary>
    public static class Draw
    {
        public static class World
        {
            public static void SetColor(UnityEngine.Color color) { }
            public static void Circle(UnityEngine.Vector3 center, float radius, UnityEngine.Vector3 normal) { }
        }
    }
}

/// <summary>Stand-in for the audio helper: no sound is played here.</summary>
public static class NAudio
{
    public static void Play(UnityEngine.AudioClip clip, UnityEngine.Vector3 position, float volume) { }
}
