/*
 * Emits particleCount particles in a line along -forward over length, shrinking toward the tail.
 */
using UnityEngine;

public class ShotParticles : MonoBehaviour
{
    public float length;
    public int particleCount = 10;

    ParticleEmitter emitter;
    // Use this for initialization
    void Start()
    {
        emitter = particleEmitter;
        emitter.Emit(particleCount);
        Particle[] parts = emitter.particles;
        for (int i = 0; i < parts.Length; ++i)
        {
            // With 10 particles and length 5, particle 4 sits 2 units back; the last shrinks to
            // 20% of its size.
            parts[i].position = -Vector3.forward * ((float)i / particleCount) * length;
            parts[i].size = Mathf.Lerp(parts[i].size, parts[i].size * 0.2f, Mathf.Sqrt((float)(i + 1) / parts.Length));
        }
        emitter.particles = parts;
    }
}
