using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.Particles
{
    public class World5Particle : ParticleSystem
    {
        public World5Particle(int howManyEffects)
            : base(howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "Particles/particl-swiat-5";

            minInitialSpeed = 5;
            maxInitialSpeed = 5;

            minAcceleration = 0.0f;
            maxAcceleration = 0.0f;

            minLifetime = 1.5f;
            // Fixed speed and lifetime make each particle drift the same 7.5 px.
            maxLifetime = 1.5f;

            minScale = 1.0f;
            maxScale = 2.0f;

            // number of particles that will appear per effect
            minNumParticles = 2;
            maxNumParticles = 5;

            // Rotation speed of the particles
            minRotationSpeed = -MathHelper.PiOver2;
            // Both bounds are equal, so every particle spins at the same -π/2 rad/s.
            maxRotationSpeed = -MathHelper.PiOver2;

            // Sets how the particles will be blended. Additive blending is very
            // fast for the CPU but will by overdrawn heavily
            blendState = BlendState.AlphaBlend;            
        }
    }
}
