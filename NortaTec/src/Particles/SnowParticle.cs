/*
 * Sets the snow particle effect: each burst emits 10 to 12 particles of the snow texture at a
 * fixed start speed of 5, with no acceleration, a fixed lifetime of 1.5, scale between 1 and 1.5,
 * a constant rotation speed of minus pi/2, and additive blending.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.Particles
{
    public class SnowParticle : ParticleSystem
    {
        public SnowParticle(int howManyEffects)
            : base(howManyEffects)
        {

        }


        protected override void InitializeConstants()
        {
            textureFilename = "Particles/snieg-hd";

            minInitialSpeed = 5f;
            // When min equals max, the value is fixed for every particle.
            maxInitialSpeed = minInitialSpeed;

            minAcceleration = 0f;
            maxAcceleration = minAcceleration;

            minLifetime = 1.5f;
            maxLifetime = minLifetime;


            minScale = 1f;
            maxScale = 1.5f;

            minNumParticles = 10;
            maxNumParticles = 12;

            minRotationSpeed = -MathHelper.PiOver2;
            maxRotationSpeed = -MathHelper.PiOver2;

            blendState = BlendState.Additive;
        }


    }
}
