/*
 * A PlatfromNode that shows the "empty" sprite from the platforms sheet and leaves parameter
 * handling to its base.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using System.Collections.Generic;

namespace NortaTec.BodyNodes
{
    class Platform : PlatfromNode
    {
        public Platform(Body body, GameNode game)
            : base(body, game)
        {
            setSprite("empty", "Content/Sprites/platforms.xml");
        }

        public override void setParameters(Dictionary<string, string> parameters)
        {
            base.setParameters(parameters);
        }
    }
}
