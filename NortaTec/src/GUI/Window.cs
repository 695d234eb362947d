/*
 * Window is a container control that keeps its own list of controls alongside its node Children,
 * and passes drawing and colour on to both. Each update handles input for the listed controls and
 * then advances the window's camera. A 1x1 black texture is built at construction for fading. A
 * static helper stacks nodes vertically, centred on zero.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Xml.Serialization;
using NortaTec.Base;

namespace NortaTec.GUI
{
	public class Window : Control
	{
		public ScreenState ScreenState { get; set; }
		public Node Node { get; set; }
		public Camera2D Camera { get; set; }
		private List<Control> controls;
        public Texture2D fadeTex;
        protected float fadeOut;
		public Window (Vector2 position, Vector2 size, FILL_TYPE _type)
			: base (position, size)
		{
			controls = new List<Control> ();
			this.ScreenState = ScreenState.Active;
			this.Camera = new Camera2D ();
            fadeTex = new Texture2D(EngineManager.Instance.device, 1, 1);
            fadeTex.SetData(new Color[] { Color.Black });
		}

		protected override void loadContent ()
		{
		}

		public override void onDraw (GameTime gameTime)
		{
			// Controls are drawn before node children, so the children appear over them.
			foreach (Control c in this.controls)
				c.onDraw (gameTime);
			
			foreach (Node n in this.Children)
				n.onDraw (gameTime);
		}

		public override void onUpdate (GameTime gameTime)
		{
			// Within each update, input is processed before the camera moves.
			onHandleInput (gameTime);
			this.Camera.Update (gameTime);
		}

		public override void onHandleInput (GameTime gameTime)
		{
			foreach (Control c in this.controls)
				c.onHandleInput (gameTime);
		}

		public void addControl (Control c)
		{
			this.controls.Add (c);
		}

		public override void setColor (Color color)
		{
			this.Color = color;
			foreach (Control c in this.controls) {
				c.Color = color;
				// Each control's child nodes also get the colour. The null check skips controls
				// that have no Children list.
				if (c.Children != null) {
				foreach (Node n in 	c.Children)
					n.setColor (color);
				}
			}

			foreach (Node n in this.Children) {
				n.Color = color;
				n.setColor (color);
			}

			base.setColor (color);
		}

		public static void alignItemsVerticallyWithPadding (IList<Node> controls, float padding, Vector2 contentsize)
		{
			// Starting at minus padding leaves padding only between items. For example, two nodes
			// 20 high at scale 1 with padding 10 give -10 + 30 + 30 = 50.
			float height = -padding;
			foreach (Node n in controls)
				height += (((Sprite)n).texture_.GetTextureRect ().Height * (n.ScaleY)) + padding;

			// Starting at half the total centres the stack on y = 0. Continuing the example, the
			// first node sits at 25 - 10 = 15 and the second at -5 - 10 = -15, with y falling for
			// each later item.
			float y = height / 2f;
			foreach (Node n in controls) {
                Rectangle rect = ((Sprite)n).texture_.GetTextureRect ();
                Vector2 size = new Vector2(rect.Width, rect.Height);
				n.Position = new Vector2 (0f, y - size.Y * n.ScaleY / 2);
				y -= size.Y * n.ScaleY + padding;
			}
		}
	}
}
