/*
 * Sets up a sprite particle effect by overriding the base ParticleSystem's setup hooks, giving
 * each particle a randomized, mostly upward velocity. Draw renders each active particle so that it
 * fades in and out while it shrinks and its rotation eases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using NortaTec.Base;


namespace NortaTec.Particles
{
    public class World4Particle:ParticleSystem
    {
       
        public World4Particle(int howManyEffects)
            : base(howManyEffects)
		{
		}

        protected override void InitializeConstants()
		{
			textureFilename = "Particles/swiat-4-particl";

			minInitialSpeed = 40;
			maxInitialSpeed = 60;

			minAcceleration = 0;
			maxAcceleration = 0;

			minLifetime = 0.5f;
			maxLifetime = 1.0f;

			minScale =  0.50f;
			maxScale =  1.0f;

			minNumParticles = 5;
			maxNumParticles = 6;

			minRotationSpeed = -MathHelper.PiOver2;
			maxRotationSpeed = +MathHelper.PiOver2;

			blendState = BlendState.AlphaBlend;
		}

        protected override void InitializeParticle(Particle p, Vector2 where)
		{
			// Y is always between -1 and -4, so particles rise in screen coordinates. With
			// direction (5,-2) and speed 4, the velocity is (20,-8). Acceleration is
			// RandomBetween(0,0), which is 0, so velocity stays constant.
			Vector2 direction = new Vector2(Common.RandomBetween(-10.0f, +10.0f), Common.RandomBetween(-1.0f, -4.0f)); //podniesienie czasteczek

            float speed = Common.RandomBetween(3.0f, +6.0f);

			float acceleration = Common.RandomBetween(minAcceleration, 0);

			float lifetime = Common.RandomBetween(0.5f, 1.2f);

			float scale = Common.RandomBetween(0.5f, 1.0f);

			float rotationSpeed = Common.RandomBetween(minRotationSpeed, maxRotationSpeed);

			p.Initialize(where, speed * direction, acceleration * direction, lifetime, scale, rotationSpeed);
		}

		public override void Draw(GameTime gameTime)
		{
			foreach (Particle p in particles)
			{
				if (p.Active)
				{
					float normalizedLifetime = p.TimeSinceStart / p.Lifetime;

					// Alpha is 4t(1-t). It is 0 at birth and at death and peaks at 1 when t=0.5.
					// For example, t=0.25 gives 0.75.
					float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);
					Color color = Color.White * alpha;

					// Scale and rotation fall linearly to 25% of their stored values at end of
					// life.
					float scale = p.Scale * (1.0f+ -0.75f * normalizedLifetime);
                    float rotation = p.Rotation * (1.0f+ -0.75f * normalizedLifetime);

                    EngineManager.Instance.spriteBatch.Draw(texture, p.Position, null, color,
                        rotation, origin, scale, SpriteEffects.None, 0.9F);
				}
			}
		}

    }
}
