using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.Particles
{
    /// <summary>
    /// Base of the particle effects: a fixed pool of particles, sized for howManyEffects bursts at
    /// once. Subclasses fill in the ranges in InitializeConstants.
    /// </summary>
    public abstract class ParticleSystem
    {
        protected string textureFilename;
        protected float minInitialSpeed, maxInitialSpeed;
        protected float minAcceleration, maxAcceleration;
        protected float minLifetime, maxLifetime;
        protected float minScale, maxScale;
        protected float minRotationSpeed, maxRotationSpeed;
        protected int minNumParticles, maxNumParticles;
        /// <summary>
        /// Set by every effect, but they all draw inside the scene's SpriteBatch.Begin, so it is
        /// not applied.
        /// </summary>
        protected BlendState blendState;

        protected Particle[] particles;
        Queue<Particle> freeParticles;
        Texture2D tex;

        /// <summary>
        /// Loaded from Content on the first draw.
        /// </summary>
        protected Texture2D texture
        {
            get { return tex ?? (tex = EngineManager.Instance.Content.Load<Texture2D>(textureFilename)); }
        }

        protected Vector2 origin
        {
            get { return new Vector2(texture.Width / 2, texture.Height / 2); }
        }

        protected ParticleSystem(int howManyEffects)
        {
            InitializeConstants();
            particles = new Particle[howManyEffects * maxNumParticles];
            freeParticles = new Queue<Particle>(particles.Length);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }
        }

        protected abstract void InitializeConstants();

        /// <summary>
        /// Starts min to max particles at where; with the pool used up, fewer start.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            int numParticles = Common.Random.Next(minNumParticles, maxNumParticles + 1);
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                InitializeParticle(freeParticles.Dequeue(), where);
            }
        }

        /// <summary>
        /// Random direction, with speed, acceleration, lifetime, scale and spin picked in range.
        /// </summary>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            float angle = Common.RandomBetween(0, MathHelper.TwoPi);
            Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

            float velocity = Common.RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = Common.RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = Common.RandomBetween(minLifetime, maxLifetime);
            float scale = Common.RandomBetween(minScale, maxScale);
            float rotationSpeed = Common.RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, velocity * direction, acceleration * direction, lifetime, scale, rotationSpeed);
        }

        public virtual void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    p.Update(dt);
                    if (!p.Active)
                        freeParticles.Enqueue(p);
                }
            }
        }

        /// <summary>
        /// Fades in and out over the lifetime and grows a little; drawn in world space at layer 0.9
        /// like the effects that draw themselves.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    float normalizedLifetime = p.TimeSinceStart / p.Lifetime;
                    float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);
                    float scale = p.Scale * (0.75f + 0.25f * normalizedLifetime);

                    EngineManager.Instance.spriteBatch.Draw(texture, p.Position, null, Color.White * alpha,
                        p.Rotation, origin, scale, SpriteEffects.None, 0.9f);
                }
            }
        }
    }
}
