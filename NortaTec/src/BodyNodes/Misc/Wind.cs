/*
 * An empty BodyNode subclass: its parameterless constructor sets nothing and it declares no other
 * members.
 */
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace NortaTec.BodyNodes.Misc{
    class Wind:BodyNode{

        public Wind(){
        }
    }
}
