/*
 * Keeps up to eight particle systems and, driven by onUpdate each frame, drops the oldest every
 * two seconds of game time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NortaTec.Particles;
using Microsoft.Xna.Framework;

namespace NortaTec
{
    public class ParticleList : List<ParticleSystem>
    {
        /// <summary>
        /// Game time accumulated since the last removal; it does not advance while the list is
        /// empty.
        /// </summary>
        TimeSpan lastTime;

        public ParticleList()
        {
            lastTime = new TimeSpan();
        }

        public new void Add(ParticleSystem item)
        {
            // A ninth system is silently ignored rather than replacing an existing one.
            if (this.Count < 8)
                base.Add(item);
            else
                item = null;
        }

        public void onUpdate(GameTime gameTime)
        {
            if (this.Count > 0)
            {
                lastTime += gameTime.ElapsedGameTime; if (lastTime.TotalSeconds >= 2)
                {
                    // Index 0 holds the earliest added system, so the oldest goes first and the
                    // timer restarts.
                    lastTime = new TimeSpan(); this[0] = null; this.RemoveAt(0);
                }
            }
        }
    }
}
