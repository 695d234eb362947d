using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.Particles
{
    /// <summary>
    /// A short burst of star particles that spread out and slow down.
    /// </summary>
    public class ParticleStarHard : ParticleSystem
    {
        public ParticleStarHard(int howManyEffects)
            : base(howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "Particles/partiklstar-hd";
            minInitialSpeed = 40;
            maxInitialSpeed = 80;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 0.5f;
            maxLifetime = 1.0f;

            minScale = 0.5f;
            maxScale = 0.7f;

            minNumParticles = 10;
            maxNumParticles = 12;

            minRotationSpeed = -MathHelper.PiOver2;
            maxRotationSpeed = MathHelper.PiOver2;

            blendState = BlendState.Additive;
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            // First, call the default behavior. This automatically sets the velocity,
            // acceleration, lifetime, scale, etc.
            base.InitializeParticle(p, where);

            // Constant deceleration that brings each particle to rest exactly when its lifetime
            // ends.
            p.Acceleration = -p.Velocity / p.Lifetime;

        }
    }
}
