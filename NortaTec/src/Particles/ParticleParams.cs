using Microsoft.Xna.Framework;

namespace NortaTec.Particles
{
    public class ParticleParams
    {
        public Vector2 startPosition;
        public Vector2 position;
        public Vector2 speed;
        public float rotation;
        public Vector2 scale;
        public float timeDelay;
        public float timePast;
        public float sinX;

        /// <summary>
        /// delay is the time in seconds before this flake starts moving. Flakes start at a random X
        /// from 0 to 480, 20 pixels above the top edge.
        /// </summary>
        public ParticleParams(float delay)
        {
            startPosition = position = new Vector2(Common.RandomBetween(0, 480), -20);
            // speed.X is only a sine phase offset for the sway; speed.Y is the fall step in pixels
            // per Draw call.
            speed = new Vector2(Common.RandomBetween(0, 600), Common.RandomBetween(0.4f, 0.6f));
            sinX = Common.RandomBetween(10, 30);
            float flakeScale = Common.RandomBetween(0.2f, 0.4f);
            scale = new Vector2(flakeScale, flakeScale);
            rotation = Common.RandomBetween(-MathHelper.Pi, MathHelper.Pi);
            timeDelay = delay;
        }
    }
}
