// Stand-in for Unity's ParticleSystem: Play emits one particle at the emitter, Stop clears them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
        }

        readonly List<Particle> particles = new List<Particle>();
        public bool isPlaying { get; private set; }
        public int particleCount => particles.Count;

        public void Play(bool withChildren = true)
        {
            if (isPlaying) return;
            isPlaying = true;
            particles.Add(new Particle { position = transform.position });
        }

        public void Stop(bool withChildren = true)
        {
            isPlaying = false;
            // All particles are cleared here; Unity's Stop by default only halts emission and lets
            // live particles finish.
            particles.Clear();
        }

        public int GetParticles(Particle[] buffer)
        {
            int count = System.Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (int i = 0; i < size; i++) particles.Add(buffer[i]);
        }
    }
}
