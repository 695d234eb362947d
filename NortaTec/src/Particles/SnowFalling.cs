/*
 * Animates 200 snowflakes without a particle system. Flake i waits 0.15*i seconds, so the last one
 * starts after 29.85, and Draw both advances and draws every flake.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace NortaTec.Particles
{
    public class SnowFalling
    {
        List<ParticleParams> snowParticles;
        Texture2D texture;
        public SnowFalling()
        {
           
            texture = EngineManager.Instance.Content.Load<Texture2D>("Particles/snieg-hd");
            snowParticles = new List<ParticleParams>();
            for (int i = 0; i < 200; i++)
            {
                snowParticles.Add(new ParticleParams(0.15f * i));

            }
        }
        public void Draw(GameTime gameTime)
        {
            foreach (ParticleParams p in snowParticles)
            {
                p.timePast += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Movement is per frame, not scaled by time: Y grows by speed.Y (0.4-0.6) and
                // wraps to -20 once past 810, and X sways by at most 0.2.
                if (p.timeDelay < p.timePast)
                    p.position = new Vector2(p.position.X + (float)Math.Sin((p.position.Y + p.speed.X) / p.sinX) / 5.0f,
                        p.position.Y > 830 + p.startPosition.Y ? p.startPosition.Y : p.position.Y + p.speed.Y);
                EngineManager.Instance.spriteBatch.Draw(texture, p.position, null, Color.White, p.rotation, new Vector2(0.5f, 0.5f), p.scale, SpriteEffects.None, 0.8f);

            }
        }
    }
}
