/*
 * Delegate signatures for GUI mouse-over and click events, each receiving a sender and EventArgs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

using NortaTec.InputMgr;

namespace NortaTec.GUI
{
	public delegate void OnMouseOverEventHandler(Object sender, EventArgs e);
	public delegate void OnClickEventHandler(Object sender, EventArgs e);
}
