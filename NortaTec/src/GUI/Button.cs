/*
 * Defines a clickable GUI control that checks, on every update, whether the touch press and
 * release points both fall inside its bounds. When a texture is set, the bounds are the texture's
 * size centred on the parent position; otherwise they come from Position and size. A press inside
 * raises MouseOver. A release inside while the mouse button is up raises Clicked once, plays a
 * click sound unless the parent is a SubMenuScene, and marks the touch invalid so it is used up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using NortaTec.Scenes;
using System.IO;

namespace NortaTec.GUI
{
    public class Button : Control
    {
        public Boolean use2ndTex { get; set; }

        public Texture2D textureOnButton;
        protected Vector2 buttonOnTextureOrigin;

        private Boolean inArea = false;

        public virtual void setOnButtonTexture(String source)
        {
            String combinedFilenamePath = Path.Combine("GUI_Textures",source);
            // Loads from the GUI_Textures content folder, with source as a path inside it.
            textureOnButton = EngineManager.Instance.Content.Load<Texture2D>(combinedFilenamePath);
            this.buttonOnTextureOrigin = new Vector2(textureOnButton.Width, textureOnButton.Height);
        }
        
        [Obsolete("old version, uses size")]
        public Button(Vector2 position, Vector2 size) : base(position)
        {
            Position = position;
            this.size = size;

            // Only this obsolete constructor hooks Clicked to the texture swap; the float
            // constructor hooks only MouseOver, and the Vector2 constructor hooks neither.
            Clicked += new OnClickEventHandler(buttonClicked);
            MouseOver += new OnMouseOverEventHandler(buttonOver);
            loadContent();

            zOrder = 0.8f;
            Color = Color.White;
        }

        public Button(Vector2 position):base(position)
        {
            zOrder = 0.8f;
            use2ndTex = false;

            Color = Color.White;
        }


        public Button(float x,float y) : base(new Vector2(x, y))
        {
            zOrder = 0.8f;
            use2ndTex = false;

            Color = Color.White;
            MouseOver += new OnMouseOverEventHandler(buttonOver);
        }

        protected override void loadContent()
        {
        }

        public override void onHandleInput(GameTime gameTime)
        {
            // Reset on every update, so the hover tint from buttonOver lasts only while the press
            // point stays inside.
            Color = Color.White;
            float bound = 0;
            Vector2 clickPoint = EngineManager.Instance.touchManager.clickPoint;
            Vector2 releasePoint = EngineManager.Instance.touchManager.releasedPoint;
            Rectangle rect;

            Vector2 parentPosition = getParentPosition();

            if (texture_ != null)
            {
                Vector2 rectSize = new Vector2(texture_.size_.X, texture_.size_.Y);
                // An atlas frame stored rotated has its width and height swapped before the hit
                // box is built.
                if (texture_.rotate_)
                {
                    rectSize = new Vector2(rectSize.Y, rectSize.X);
                }
                // The box is centred on the parent position; bound is 0, so there is no padding.
                rect = new Rectangle((int)(parentPosition.X - rectSize.X * 0.5f - bound), (int)(parentPosition.Y - rectSize.Y * 0.5f - bound), (int)(rectSize.X + bound), (int)(rectSize.Y + bound));
            }
            else
            {
                rect = new Rectangle((int)(Position.X - (size.X * 0.5f)), (int)(Position.Y - (size.Y * 0.5f)), (int)size.X, (int)size.Y);
            }


            if (rect.Contains((int)clickPoint.X, (int)clickPoint.Y))
            {
                // When the touch has already been used up, the button does nothing this update and
                // gets no hover tint.
                if (!EngineManager.Instance.touchManager.valid)
                    return;

                inArea = true;
                OnMouseOver(EventArgs.Empty);

                // While isClicked stays set, this button fires no further clicks.
                if (!isClicked && Visible && inArea)
                {
                    if (rect.Contains((int)clickPoint.X, (int)clickPoint.Y))
                    {
                        MouseState mouse = EngineManager.Instance.mouseManager.currentMouseState;
                        if (mouse.LeftButton == ButtonState.Released && rect.Contains((int)releasePoint.X, (int)releasePoint.Y))
                        {
                            isClicked = true;

                            if(!(this.Parent is SubMenuScene))
                                EngineManager.Instance.musicManager.PlaySoundEffect("menu_clik");

                            OnClicked(EventArgs.Empty);
                            // Marks the touch as used, so any control that checks valid, this one
                            // included, ignores the same touch afterwards.
                            EngineManager.Instance.touchManager.valid = false;
                        }
                    }
                }
            }
            inArea = false;
        }

        private void buttonClicked(object sender, System.EventArgs e)
        {
            // Swaps the normal and clicked textures, so each click toggles between them.
            Texture2D temp = texture;
            texture = clicked;
            clicked = temp;
        }

        private void buttonOver(object sender, System.EventArgs e)
        {
            // Color was just reset to white, so the alpha taken from its blue channel is 255 and
            // the tint is an opaque grey.
            Color = new Color(180, 180, 180, (int)Color.B);
        }

        public override void onUpdate(GameTime gameTime)
        {
            onHandleInput(gameTime);
        }

    }
}
