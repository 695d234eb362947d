/*
 * A decoration ball whose physics body is rebuilt as one dynamic circle of radius 0.18 and density
 * 4.5, with no bounce and low friction. A second sprite is laid over it as a child, and its
 * rotation is set opposite to the ball's.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
namespace NortaTec.BodyNodes
{
    public class Snowball : BodyNode
    {
        Sprite lights_;
        public Snowball(Body body, GameNode game)
            : base(body, game)
        {
            setSprite("kula-01", "Content/Sprites/decoration.xml");
            // Old fixtures are removed first, so the circle is the only collision shape.
            DestroyAllFixturesFromBody(body);
            
            Fixture fixture = body.CreateFixture(new CircleShape(0.18f,4.5f));
            fixture.Body.BodyType = BodyType.Dynamic;
            
            body.BodyType = BodyType.Dynamic;
            body.Restitution = 0.0f;
            body.Friction = 0.2f;
            lights_ = new Sprite("kula-02", "Content/Sprites/decoration.xml");
            lights_.SetPosition(0f, 0f);
            AddChild(lights_);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
            // Runs after base.Update, so it negates the rotation that was just updated.
            lights_.Rotation = -Rotation;
        }
    }
}
