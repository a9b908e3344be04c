/*
 * Plays a one-shot explosion effect at a chosen point. Awake publishes the instance in a static
 * field. Start records the first burst count of this system and of each child system. Explode then
 * emits those counts.
 */
using UnityEngine;

public class ExplosionParticles : MonoBehaviour
{
    public static ExplosionParticles e;

    ParticleSystem _particles;
    ParticleSystem[] allSystems;
    int[] burstCounts;

    void Awake()
    {
        e = this;
    }

    ParticleSystem particles
    {
        get
        {
            if (!_particles)
            {
                _particles = GetComponent<ParticleSystem>();
            }
            return _particles;
        }
    }

    void Start()
    {
        allSystems = GetComponentsInChildren<ParticleSystem>();
        burstCounts = new int[allSystems.Length];
        for (int i = 0; i < allSystems.Length; ++i)
        {
            burstCounts[i] = (int)allSystems[i].emission.GetBurst(0).count.constant;
        }
    }

    public void Explode(Vector3 position)
    {
        // Moving this transform carries the child systems along, so they all emit at this point.
        particles.transform.position = position;

        for (int i = 0; i < allSystems.Length; ++i)
        {
            allSystems[i].Emit(burstCounts[i]);
        }
    }
}
