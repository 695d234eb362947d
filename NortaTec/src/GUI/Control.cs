/*
 * Base for GUI elements built on Sprite. Each constructor first asks the subclass to load its
 * content, then sets position, size, scale, visibility and a white tint. The scale and texture
 * setters keep size and ContentSize in step. Click and mouse-over events are raised through
 * protected methods that fire only when handlers are attached.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NortaTec.Base;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Devices.Sensors;

namespace NortaTec.GUI
{
	public abstract class Control : Sprite
	{
		protected Vector2 size { get; set; }
		/// <summary>
		/// Bounds built from Position and size, with fractions dropped by the int casts. For
		/// example, Position (10.7, 5.2) and size (50.5, 20) give (10, 5, 50, 20).
		/// </summary>
		protected Rectangle Rectangle { get { return new Rectangle ((int)Position.X, (int)Position.Y, (int)size.X, (int)size.Y); } }
		/// <summary>
		/// Static, so one flag is shared by every control rather than held per instance.
		/// </summary>
		public static bool isClicked;
		protected Texture2D clicked { get; set; }

		public abstract void onHandleInput (GameTime gameTime);
		protected abstract void loadContent ();

		public Control (Vector2 position)
		{
			// The subclass override runs before the derived constructor body. A texture set there
			// is already available to the size check below, but fields assigned only in the
			// derived constructor are not yet set.
			loadContent ();
			Position = position;
			if (texture != null) {
				size = new Vector2 (texture.Width, texture.Height);
			}
			ContentSize = size;
			Scale = Vector2.One;
			Visible = true;
			Color = Color.White;
		}

		public Control (Vector2 position, Vector2 size)
		{
			loadContent ();
			this.Position = position;
			this.size = new Vector2 (size.X, size.Y);
			this.ContentSize = size;
			this.anchor = new Vector2 (0.5f, 0.5f);
			Scale = Vector2.One;
			Visible = true;
			Color = Color.White;
		}

		public void setScale (Vector2 scale)
		{
			SetScale (scale.X, scale.Y);
			this.Scale = scale;
			this.ScaleX = scale.X;
			this.ScaleY = scale.Y;
			// Scaling compounds on size: a 100x40 control scaled by 2 becomes 200x80, and a second
			// call with 2 makes it 400x160.
			size *= scale;	
			this.ContentSize = size;
		}

		public void setScale (float scale)
		{
			this.Scale = new Vector2 (scale, scale);
			SetScale (scale, scale);
			this.ScaleX = scale;
			this.ScaleY = scale;
			size *= this.Scale;	
			this.ContentSize = size;
		}

		public virtual void setTexture (string source)
		{
			string file = Path.Combine ("GUI_Textures", source);
			this.texture = EngineManager.Instance.Content.Load<Texture2D> (file);
	
			// Size restarts from the new texture's pixels and then takes the current Scale, so a
			// 64x32 texture at scale 2 gives 128x64. The anchor then follows as origin times that
			// size.
			this.size = new Vector2 (texture.Width, texture.Height);
			size *= this.Scale;
			this.ContentSize = size;
			this.anchor = this.origin * size;
			this.textureRectangle_ = texture.Bounds;
		}

		public override void onDraw (GameTime gameTime)
		{
			base.onDraw (gameTime);
		}

		#region Events
		public event OnClickEventHandler Clicked;
		public event OnMouseOverEventHandler MouseOver;

		protected virtual void OnClicked (EventArgs e)
		{
			if (Clicked != null)
				Clicked (this, e);
		}

		protected virtual void OnMouseOver (EventArgs e)
		{
			if (MouseOver != null)
				MouseOver (this, e);
		}
		#endregion
	}
}
