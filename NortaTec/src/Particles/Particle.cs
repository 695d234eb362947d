/*
 * Holds one particle's motion state. ParticleSystem resets it through Initialize when it takes the
 * particle from its free queue, then advances it with Update each frame until it is no longer
 * Active. Update changes velocity from acceleration before it moves the position, so the new
 * velocity already counts in the same step.
 */
using Microsoft.Xna.Framework;

namespace NortaTec.Particles
{
    /// <summary>
    /// One particle of a ParticleSystem; it is alive until TimeSinceStart reaches Lifetime.
    /// </summary>
    public class Particle
    {
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public Vector2 Acceleration { get; set; }
        public float Lifetime { get; set; }
        public float TimeSinceStart { get; set; }
        public float Scale { get; set; }
        public float Rotation { get; set; }
        public float RotationSpeed { get; set; }

        /// <summary>
        /// A Lifetime of zero or less makes the particle inactive straight after Initialize, so it
        /// is never updated or drawn.
        /// </summary>
        public bool Active
        {
            get { return TimeSinceStart < Lifetime; }
        }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            TimeSinceStart = 0.0f;
            Rotation = Common.RandomBetween(0, MathHelper.TwoPi);
        }

        /// <summary>
        /// dt in seconds.
        /// </summary>
        public void Update(float dt)
        {
            // For example, with velocity 0, acceleration (10, 0) and dt 0.5, velocity becomes (5,
            // 0) and position moves by (2.5, 0).
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            TimeSinceStart += dt;
        }
    }
}
