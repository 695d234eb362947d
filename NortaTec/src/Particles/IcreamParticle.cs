using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.Particles
{
    /// <summary>
    /// A small burst of star particles that drift outward, slow down
    /// and fade out over time.
    /// </summary>
    public class IcreamParticle : ParticleSystem
    {
        public IcreamParticle(int howManyEffects)
            : base(howManyEffects)
        {
        }

        /// <summary>
        /// Set up the constants that will control the behavior of this particle system.
        /// </summary>
        protected override void InitializeConstants()
        {
            textureFilename = "Particles/star_plask-hd";

            minInitialSpeed = 20;
            maxInitialSpeed = 30;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 1.0f;
            maxLifetime = 2.0f;

            minScale = 0.5f;
            maxScale = 0.5f;

            minNumParticles = 6;
            maxNumParticles = 7;

            minRotationSpeed = -MathHelper.PiOver2;
            maxRotationSpeed = MathHelper.PiOver2;

            // Use additive blending.
            blendState = BlendState.Additive;
        }

        /// <summary>
        /// Initializes a particle.  The initialization is mostly done
        /// by the base class ParticleSystem.
        /// </summary>
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            // First, call the default behavior. This automatically sets the velocity,
            // acceleration, lifetime, scale, etc.
            base.InitializeParticle(p, where);

            // Decelerate so that the particle comes to rest at the end of its lifetime.
            p.Acceleration = -p.Velocity / p.Lifetime;
        }
    }
}
