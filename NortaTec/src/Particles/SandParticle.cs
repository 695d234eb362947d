/*
 * Sets up a ParticleSystem for sand: each effect emits 3 to 5 alpha-blended particles at speeds 0
 * to 5 with no acceleration, lifetimes 0.5 to 1.5 and scales 1 to 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NortaTec.Base;


namespace NortaTec.Particles {
    public class SandParticle : ParticleSystem {
        public SandParticle(int howManyEffects)
            : base(howManyEffects) {
        }

        protected override void InitializeConstants() {
            textureFilename = "Particles/piasek-hd";
            minInitialSpeed = 0.0f;
            maxInitialSpeed = 5.0f;
            minAcceleration = 0.0f;



            maxAcceleration = 0.0f;

            minLifetime = 0.5f;
            maxLifetime = 1.5f;
            minScale = 1.0f;
            maxScale = 3.0f;
            minNumParticles = 3;
            maxNumParticles = 5;
            // Equal bounds give every particle the same rotation speed, −π/2.
            minRotationSpeed = -MathHelper.PiOver2;
            maxRotationSpeed = -MathHelper.PiOver2;
            blendState = BlendState.AlphaBlend;
        }
    }
}
