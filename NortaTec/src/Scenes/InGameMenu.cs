/*
 * Menu node holding one button with the "small_bg" texture. The button is built at the origin and
 * then moved to half of windowWidthHeight, the centre of the screen. No input handling is attached
 * to it here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using NortaTec.GUI;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using NortaTec.Actions;
using NortaTec.Base;
using NortaTec.BodyNodes;
using FarseerPhysics.Dynamics;
using System.Runtime.Serialization.Json;

using System.Windows;
using Microsoft.Xna.Framework.GamerServices;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;

namespace NortaTec.Scenes
{
    public class InGameMenu : Node
    {
        public InGameMenu()
        {
            NortaTec.GUI.Button menuButton = new NortaTec.GUI.Button(Vector2.Zero);
            menuButton.setTexture("small_bg");
            menuButton.SetPosition(EngineManager.Instance.windowWidthHeight / 2);
            AddChild(menuButton);
        }
    }
}
