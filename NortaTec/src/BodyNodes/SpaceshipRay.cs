/*
 * A BadGuy beam tied to a Spaceship. initWithBody makes a fresh body at the given body's position,
 * gives the given body a kinematic sensor circle, welds the two and wraps the fresh body in a
 * SpaceshipRay. createRay and destroyRay switch the ray body between a beam shape and a bare
 * circle. The first hero touch locks the parent ship, calls the hero's scaleHero with the ray's
 * position and, after a delay, passes on to the base class's touch handling.
 */
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using System.Xml.Serialization;
using NortaTec.Actions;

using NortaTec.BodyNodes;

namespace NortaTec.BodyNodes {
    public class SpaceshipRay :BadGuy {
        /// <summary>
        /// Set on the first touch so later touches do nothing.
        /// </summary>
        bool dead_ = false;
        Spaceship parentShip_;
        public static SpaceshipRay initWithBody(FarseerPhysics.Dynamics.Body body, GameNode game, Spaceship spaceship) {
            Body rayBody;
            CircleShape shape = new CircleShape(0.25f, 10.0f);
            rayBody = BodyFactory.CreateBody(game.world);
            rayBody.Position = body.Position;

            // The circle fixture goes on the passed-in body, not on rayBody, and that body is made
            // kinematic; rayBody gets its fixtures from createRay.
            FarseerPhysics.Dynamics.Fixture fixture = body.CreateFixture(shape);
            fixture.Friction = 0;
            fixture.Restitution = 0.1f;
            fixture.IsSensor = true;
            fixture.Body.BodyType = BodyType.Kinematic;

            game.world.AddJoint(JointFactory.CreateWeldJoint(rayBody, body, rayBody.WorldCenter));

            return new SpaceshipRay(rayBody, game, spaceship);

            
        }

        public SpaceshipRay(FarseerPhysics.Dynamics.Body body, GameNode game, Spaceship spaceship )
            
            : base(body, game) {

            body_.IsSensor = true;

            parentShip_ = spaceship;
            reportContacts = 0;
            dead_ = false;
            body_.BodyType = BodyType.Dynamic;
            
        }

        public void createRay() {

            // create body first fixture
            // Rotation is read before the fixtures are rebuilt and written back at the end, so the
            // beam keeps its facing.
            float rot = body_.Rotation;

            // FixtureList[0] and [1] below mean the circle and the beam only because all fixtures
            // are destroyed first and these two are created in that order.
            DestroyAllFixturesFromBody(body_);
            body_.CreateFixture(new CircleShape(0.1f, 1)); 
            body_.FixtureList[0].Friction = 1.0f;
            body_.FixtureList[0].Restitution = 0.0f;
            body_.FixtureList[0].Body.BodyType = BodyType.Dynamic;

            // run body second fixture
            Vertices vert = new Vertices(4);
            // The beam is a 0.1-wide, 1.5-long rectangle starting at the body origin and running
            // along local +Y.
            vert.Add(new Vector2(0.0f, 0.0f));
            vert.Add(new Vector2(0.1f, 0.0f));
            vert.Add(new Vector2(0.1f, 1.5f));
            vert.Add(new Vector2(0.0f, 1.5f));

            body_.CreateFixture(new PolygonShape(vert, 1.0f));
            // As a sensor the beam detects overlap without any collision response.
            body_.FixtureList[1].IsSensor = true;
            body_.FixtureList[1].Body.BodyType = BodyType.Dynamic;

            body_.Rotation = rot;
              
        }

        public void destroyRay() {

            // Leaves only the small circle, the same first fixture createRay builds, so the beam
            // can be rebuilt later.
            DestroyAllFixturesFromBody(body_);
            DestroyAllFixturesFromBody(body_);
            body_.CreateFixture(new CircleShape(0.1f, 1)); 
            body_.FixtureList[0].Friction = 1.0f;
            body_.FixtureList[0].Restitution = 0.0f;
            body_.FixtureList[0].Body.BodyType = BodyType.Dynamic; 
        }

        public override void touchedByHero() {
            if (!dead_) {
                EngineManager.Instance.musicManager.PlaySoundEffect("ufo_beam_suck");
                parentShip_.locked_ = true;
                game_.hero.scaleHero(body_.Position);
                // restart runs after a DelayTime of 9 in a Sequence on this node; the base class's
                // touch handling happens only then.
                ActionManager.Instance.AddAction(Sequence.Construct(new DelayTime(9), new CallFunc(restart)), this);
                dead_ = true;
            }
        }

        public void removeBullet() {
            // Removal of the ray body is handed to the GameNode.
            game_.removeB2Body(body_);
        }

        public void restart() {
            base.touchedByHero();
        }

    }
}
