/*
 * Draws lines by stretching one white 1x1 texture with the engine's shared SpriteBatch: the
 * texture is rotated to the line's angle and scaled to its length along X and its thickness along
 * Y. The constructor builds the texture and takes the batch from EngineManager, so the engine's
 * device and sprite batch must exist first, and draw calls belong between the batch's Begin and
 * End.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.Base
{
    public class Line
    {
        private Texture2D pixel;
        private SpriteBatch batch;
        public Line()
        {
            pixel = new Texture2D(EngineManager.Instance.device, 1, 1);
            pixel.SetData<Color>(new[] { Color.White });
            batch = EngineManager.Instance.spriteBatch;
        }

        /// <summary>
        /// Places segments every spacing pixels along Y, from start.Y up to end.Y, each at X 240
        /// and spacing/2 pixels long (integer division: spacing 10 gives 5-pixel dashes every 10
        /// pixels). The angle is computed once, before start is overwritten inside the loop.
        /// </summary>
        public void DrawDottedLine(float width, Color color, Vector2 start, Vector2 end,int spacing)
        {
            float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);

            for (int i = (int)start.Y; i < end.Y; i = i + spacing)
            {
                float distance = Vector2.Distance(start, new Vector2(i,spacing));
                
                start = new Vector2(240, i);
               
                batch.Draw(pixel, start, null, color, angle, Vector2.Zero, new Vector2((spacing / 2), width), SpriteEffects.None, 1.0f);
                
            }

        }

        public void DrawLine(float width, Color color, Vector2 start, Vector2 end)
        {
            // Atan2 turns the offset into a rotation, and the distance becomes the X scale. From
            // (0,0) to (3,4) this gives about 0.93 rad and a length of 5, drawn about start
            // because the origin is zero.
            float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);
            float dist = Vector2.Distance(start, end);

            batch.Draw(pixel, start, null, color, angle, Vector2.Zero, new Vector2(dist, width), SpriteEffects.None, 1.0f);
        }

        public void DrawLine(Color color, Vector2 start, Vector2 end)
        {
            float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);
            float dist = Vector2.Distance(start, end);

            // Same as the width overload, with the thickness fixed at one pixel.
            batch.Draw(pixel, start, null, color, angle, Vector2.Zero, new Vector2(dist, 1.0f), SpriteEffects.None, 1.0f);
        }

        public void DrawLine(Vector2 start, Vector2 end)
        {
            float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);
            float dist = Vector2.Distance(start, end);

            // One pixel thick and always black.
            batch.Draw(pixel, start, null, Color.Black, angle, Vector2.Zero, new Vector2(dist, 1.0f), SpriteEffects.None, 1.0f);
        }
    }
}
