/*
 * Ground is declared without an access modifier, so it is internal to this assembly. Its only
 * member is a parameterless constructor that chains to BodyNode's, so any Ground instance behaves
 * exactly as a plain BodyNode.
 */
using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NortaTec.Base;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;

using System.Runtime.Serialization.Json;



namespace NortaTec.BodyNodes.Platforms
{
    /// <summary>
    /// Body node with no behaviour of its own beyond BodyNode.
    /// </summary>
    class Ground:BodyNode
    {
        public Ground()
            : base()
        {
            
        }
    }
}
