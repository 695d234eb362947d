/*
 * Draws one string in a font chosen from the current culture, centred on its position by default.
 * Setting Text measures the string and turns the anchor into a pixel origin, which onDraw passes
 * to SpriteBatch.DrawString with the values from getParentPosition, getParentRotation and
 * getParentScale.
 */
using NortaTec.Base;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Globalization;

namespace NortaTec.GUI
{
	/// <summary>
	/// Basic text element - you can set font and color
	/// </summary>
	public class StaticText : Control
	{
		private SpriteFont font;
		private Vector2 fontOrigin = new Vector2(0,0);
		private string text;

		/// <summary>
		/// Gets the sprite font for this StaticText field
		/// </summary>
		public SpriteFont Font
		{
			get { return font; }
		}

		/// <summary>
		/// Gets or sets the text of this StaticText field
		/// </summary>
		public string Text
		{
			get { return text; }
			set {
				text = value;
				// The origin is measured size times anchor; with the default anchor (0.5, 0.5), a
				// string measuring 200 × 80 gets origin (100, 40). Changing anchor later leaves
				// the origin unchanged until Text is set again.
				fontOrigin = font.MeasureString(text) * anchor;
			}
		}

		public StaticText(Vector2 position, Vector2 size)
            : base(position, Vector2.Zero)
		{
			//load the resources
			if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ja"))
			{
				font = EngineManager.Instance.Content.Load<SpriteFont>("Fonts/test");
			} else if(CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("zh"))
			{
				font = EngineManager.Instance.Content.Load<SpriteFont>("Fonts/test2");
			} else if(CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ko"))
			{
				font = EngineManager.Instance.Content.Load<SpriteFont>("Fonts/test");
			}
			else {
				font = EngineManager.Instance.Content.Load<SpriteFont>("Fonts/DionFont");
                font.LineSpacing = 80;
			}
			anchor = new Vector2(0.5f, 0.5f);
			this.size = Vector2.Zero;
            zOrder = 0.9f;
		}

		public override void onDraw(GameTime gameTime)
		{
			Vector2 parentScale = getParentScale();
			Vector2 parentPosition = getParentPosition();
			float parentRotation = getParentRotation();
			// SpriteBatch layer depth must lie between 0 and 1, so a larger zOrder is clamped to
			// 1.
			if (zOrder > 1)
				zOrder = 1;
			if (Visible)
			{
				EngineManager.Instance.spriteBatch.DrawString(
				   font,
				   Text,
					parentPosition,
				   this.Color,parentRotation,
				   fontOrigin,
                   parentScale,
				   SpriteEffects.None,
				   zOrder
				);
			}
		}

		public override void onUpdate(GameTime gameTime)
		{}

		public override void onHandleInput(GameTime gameTime)
		{
		}

		protected override void loadContent()
		{}
	}
}
