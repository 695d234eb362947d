/*
 * Configures a snow particle effect: each trigger emits 5 to 7 flakes that live 20 to 35 seconds
 * at full white while their scale and drawn rotation shrink. A single drift vector, gravity, is
 * drawn in InitializeConstants and then scales the direction of every flake this instance spawns,
 * so all its flakes drift the same general way.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace NortaTec.Particles
{
    public class Snowing : ParticleSystem
    {
        private Vector2 gravity;

        public Snowing(int howManyEffects) : base(howManyEffects) { }

        protected override void InitializeConstants()
        
        {
            textureFilename = "Particles/snieg-hd";
            minInitialSpeed = 1f;
            maxInitialSpeed = 3f;
            // gravity X lies in -5..5 and Y between -4 and -2, and stays fixed for this instance.
            gravity = new Vector2(Common.RandomBetween(-5, 5), Common.RandomBetween(-2, -4));
            minAcceleration = 0;
            maxAcceleration = 0;
            minLifetime = 20f;
            maxLifetime = 35f;
            minScale =  0.4f;
            maxScale =  0.7f;
            // number of particles that are created when this effect is triggered
            minNumParticles =  5;
            maxNumParticles =  7;
            minRotationSpeed = (float)-Math.PI / 2.0f;
            maxRotationSpeed = (float)Math.PI / 2.0f;

            blendState = BlendState.Additive;
        }
           protected override void InitializeParticle(Particle p, Vector2 where)
                {
                    // Each axis of gravity is scaled separately, X by -3..3 and Y by 2..4, so Y
                    // stays negative: gravity (2,-3) with factors (1.5,3) gives (3,-9), and a
                    // speed of 2 gives a velocity of (6,-18). Acceleration is drawn between 0 and
                    // 0, so it is zero.
                    Vector2 direction = gravity * new Vector2(Common.RandomBetween(-3, 3),
                                    Common.RandomBetween(2, 4));

                    float velocity =
                        Common.RandomBetween(minInitialSpeed, maxInitialSpeed);
                    float acceleration =
                        Common.RandomBetween(minAcceleration, 0);
                    float lifetime =
                        Common.RandomBetween(minLifetime, maxLifetime);
                    float scale =
                       Common.RandomBetween(minScale, maxScale);
                    float rotationSpeed =
                        Common.RandomBetween(
                            minRotationSpeed, maxRotationSpeed);

                    p.Initialize(where, velocity * direction,
                                     acceleration * direction, lifetime, scale, rotationSpeed);
                    

        }


        public override void Draw(GameTime gameTime)
        {
            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    float normalizedLifetime = p.TimeSinceStart / p.Lifetime;
                    // Color stays full white, so flakes never fade; the 0.75 factor brings scale
                    // and drawn rotation down to a quarter at the end of life.
                    Color particleColor = Color.White;
                    // make sure particles start big and end up small
                    float particleScale = p.Scale * (1 + -0.75f * normalizedLifetime);
                    float particleRotation = p.Rotation * (1 + -0.75f * normalizedLifetime);

                    EngineManager.Instance.spriteBatch.Draw(
                    texture, p.Position, null, particleColor,
                    particleRotation, origin,
                    particleScale, SpriteEffects.None, 0.8f);
                }
            }
        }
    }
}
