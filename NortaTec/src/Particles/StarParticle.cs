using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.Particles
{
    public class StarParticle : ParticleSystem
    {
        public StarParticle(int howManyEffects) : base(howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "Particles/particleStarHard";

            minInitialSpeed = 40;
            maxInitialSpeed = 60;

            minAcceleration = 0.0f;
            maxAcceleration = 0.0f;

            minLifetime = 0.50f;
            maxLifetime = 1.0f;

            minScale = 1f;
            maxScale = 1.5f;

            // number of particles that will appear per effect
            minNumParticles = 10;
            maxNumParticles = 12;

            // Rotation speed of the particles
            minRotationSpeed = -MathHelper.PiOver2;
            maxRotationSpeed = MathHelper.PiOver2;


            // Sets how the particles will be blended. Additive blending is very
            // fast for the CPU but will by overdrawn heavily

            //  Current possibility additive and alpha
            blendState = BlendState.Additive;
        }
        
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);
            // Slows each particle to a stop exactly at the end of its life, for example 50 px/s
            // over 0.5 s gives -100 px/s².
            p.Acceleration = -p.Velocity / p.Lifetime;
        }

    }
}
