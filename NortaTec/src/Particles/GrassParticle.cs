/*
 * Configures a leaf particle effect: each trigger emits 5 to 6 particles that fly upward with a
 * random sideways spread, fading in and out while shrinking. InitializeParticle uses its own
 * literal ranges for speed, lifetime and scale rather than the min and max values set in
 * InitializeConstants, and Draw derives alpha, scale and rotation from each particle's normalized
 * lifetime.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace NortaTec.Particles
{
    public class GrassParticle : ParticleSystem
    {
        public GrassParticle(int howManyEffects) : base(howManyEffects) { }

        protected override void InitializeConstants()
        
        {
            textureFilename = "Particles/listek";
            minInitialSpeed = 40;
            maxInitialSpeed = 60;
            minAcceleration = 0;
            maxAcceleration = 0;
             minLifetime = 0.5f;
            maxLifetime = 1f;
            minScale =  1f;
            maxScale =  1.5f;
            // number of particles that are created when this effect is triggered
            minNumParticles =  5;
            maxNumParticles =  6;
            minRotationSpeed = (float)-Math.PI / 2.0f;
            maxRotationSpeed = (float)Math.PI / 2.0f;

            blendState = BlendState.Additive;
        }
           protected override void InitializeParticle(Particle p, Vector2 where)
                {
                    // Direction X lies in -10..10 and Y between -4 and -1, so the velocity always
                    // points up; for example (5,-2) times a speed of 4 gives (20,-8). Acceleration
                    // is drawn between 0 and 0, so it is zero.
                    Vector2 direction =
                        new Vector2(Common.RandomBetween(-10, 10),
                                    Common.RandomBetween(-1, -4));

                    float velocity =
                        Common.RandomBetween(3, 6);
                    float acceleration =
                        Common.RandomBetween(minAcceleration, 0);
                    float lifetime =
                        Common.RandomBetween(1, 2);
                    float scale =
                       Common.RandomBetween(1.5f, 2f);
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
                    // alpha = 4t(1-t) is 0 at birth and at death and peaks at 1 halfway, so t =
                    // 0.25 gives 0.75; the same 0.75 factor that shrinks the scale also reduces
                    // the drawn rotation.
                    float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);
                    Color particleColor = Color.White * alpha;

                    // make sure particles start big and end up small
                    float particleScale = p.Scale * (1 + -0.75f * normalizedLifetime);
                    float particleRotation = p.Rotation * (1 + -0.75f * normalizedLifetime);

                    EngineManager.Instance.spriteBatch.Draw(
                    texture, p.Position, null, particleColor,
                    particleRotation, origin,
                    particleScale, SpriteEffects.None, 0.9f);
                }
            }
        }
    }
}
