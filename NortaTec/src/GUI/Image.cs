/*
 * Shows a fixed texture stretched into the control's Rectangle, with no update or input handling.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace NortaTec.GUI
{
    public class Image : Control
    {
        public Image(Vector2 position) : base(position)
        {
        }
        public override void onDraw(GameTime gameTime)
        {
            // Drawn at layer depth 0.8, with anchor as the origin and no rotation.
            EngineManager.Instance.spriteBatch.Draw(texture, Rectangle, null, Color, 0f, anchor, SpriteEffects.None, 0.8f);
        }

        public override void onUpdate(GameTime gameTime)
        {
        }

        public override void onHandleInput(GameTime gameTime)
        {

        }

        protected override void loadContent()
        {
            // Default texture, loaded from the Other content folder.
            texture = EngineManager.Instance.Content.Load<Texture2D>("Other\\lod1");
        }

        public override void setTexture(string source)
        {
            string combinedFilenamePath = Path.Combine("Other", source);
            texture = EngineManager.Instance.Content.Load<Texture2D>(combinedFilenamePath);
            // The size is taken from the loaded texture's pixel dimensions.
            this.size = new Vector2(texture.Width, texture.Height);
        }
    }
}
