/*
 * Drives a physics-based enemy: a dynamic circle body drawn as a base sprite with head and bag
 * child sprites, which rolls under a regularly applied torque and reacts to what it hits. Update
 * plays an escape sound once, caps spin, adds torque at an interval and eases the head's tilt
 * toward a spin-derived angle. BeginContact calls touchedByEnemy on the other body's owner by
 * reflection, and touching a Princessbox starts scaleEnemy. That routine turns the body into a
 * kinematic sensor, pulls it toward the box, shrinks it and finally hands it to removeEnemy.
 */
using System;
using System.Reflection;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using NortaTec.Base;
using NortaTec.Actions;
namespace NortaTec.BodyNodes
{
    public class Enemy : BadGuy
    {
        public Sprite head_;
        public Sprite bag_;
        public float rotationOld = 0;
        private bool escapeSoundPlayed = false;
        /// <summary>
        /// Threshold compared against lastTimeForceApplied_, which grows by milliseconds/100 each
        /// frame.
        /// </summary>
        private static float kPhysicsHeroForceInterval = 0.6f;
        private float lastTimeForceApplied_ = 0;
        public Enemy(Body body, GameNode game)
            : base(body, game)
        {
            //to jest cialo

            DestroyAllFixturesFromBody(body);
            // All contact callbacks are requested so BeginContact below is invoked.
            reportContacts = (int)bn_contact.BN_CONTACT_ALL;
            FarseerPhysics.Collision.Shapes.CircleShape shape = new FarseerPhysics.Collision.Shapes.CircleShape(0.35f, 1f);
            Fixture fix = body.CreateFixture(shape);
            fix.Body.BodyType = BodyType.Dynamic;
            body.BodyType = BodyType.Dynamic;
            body.Restitution = 0;
            body.Friction = 0.9f;
            // BeginContact relies on this: it finds the enemy side of a contact by the UserData
            // type.
            body.UserData = this;

            setSprite("monkey01", "Content/Sprites/sprites.xml");
            head_ = new Sprite("monkey02", "Content/Sprites/sprites.xml");
            head_.SetPosition(0.0f, 0);

            bag_ = new Sprite("monkey03", "Content/Sprites/sprites.xml");
            bag_.effects = SpriteEffects.FlipHorizontally;
            bag_.anchor = new Vector2(0.5f, 0.7f);
            bag_.Rotation = MathHelper.ToRadians(40.0f);
            AddChild(bag_);
            AddChild(head_);
        }

        public override void touchedByHero()
        {
            
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!escapeSoundPlayed)
            {
                // Played on the first Update only, guarded by escapeSoundPlayed.
                EngineManager.Instance.musicManager.PlaySoundEffect("new_malpa_escape -");
                escapeSoundPlayed = true;
            }

            if (body_ == null) return;
            if (body_.BodyType == BodyType.Dynamic)
            {
                Vector2 velocity = body_.LinearVelocity;
                float bodyAngularVelocity = body_.AngularVelocity;
               

                // Spin is capped to the range -6 to 6; the head-angle calculation below depends on
                // this range.
                if (bodyAngularVelocity > 6.0f)
                {
                    body_.AngularVelocity = 6.0f;
                }

                if (bodyAngularVelocity < -6.0f)
                {
                    body_.AngularVelocity = -6.0f;
                }
                // At a 16 ms frame this adds 0.16, passing 0.6 on the fourth frame (0.64), so
                // torque is applied roughly every 64 ms.
                lastTimeForceApplied_ += (float)gameTime.ElapsedGameTime.Milliseconds / 100;

                if (lastTimeForceApplied_ > kPhysicsHeroForceInterval)
                {
                    lastTimeForceApplied_ = 0;
                    Vector2 direction = new Vector2(-1, 0);
                    // Applies a constant torque of -2 each interval, keeping the body rolling the
                    // same way.
                    body_.ApplyTorque(direction.X * 2);
                }
            }

            // Spin is scaled by 8 and clamped to ±45 degrees; a capped spin of 6 gives 48, clamped
            // to 45.
            float targetAngle = 8 * body_.AngularVelocity;
            if (targetAngle > 45.0f)
            {
                targetAngle = 45.0f;
            }
            else if (targetAngle < -45.0f)
            {
                targetAngle = -45.0f;
            }
            float headInertia = 0.05f;
            // Exponential smoothing: each frame moves 5% toward the target, e.g. from 0 toward 45
            // gives 2.25 after one frame.
            rotationOld = targetAngle * headInertia + rotationOld * (1.0f - headInertia);
            // Subtracting this node's Rotation offsets the head for the rolling body, leaving the
            // smoothed tilt; the bag gets a fixed 30 degrees the same way.
            head_.Rotation = -Rotation + MathHelper.ToRadians(rotationOld);
            bag_.Rotation = -Rotation + MathHelper.ToRadians(30.0f);
        }

        public override bool BeginContact(Contact contact)
        {
            bool enemyIsA = false;
            var fixtureA = contact.FixtureA;
            var fixtureB = contact.FixtureB;
            object userDataA = fixtureA.Body.UserData;
            object userDataB = fixtureB.Body.UserData;
            if (userDataA == null || userDataB == null) return true;

            Type typeA = userDataA.GetType();
            Type typeB = userDataB.GetType();

            // Only an exact Enemy type matches; if neither side matches, side A is treated as the
            // other party.
            if (typeA.Equals(typeof(Enemy)))
            {
                enemyIsA = true;
            }

            if (enemyIsA)
            {
                // InvokeMember throws MissingMethodException when the other object's type has no
                // touchedByEnemy method.
                typeB.InvokeMember("touchedByEnemy", BindingFlags.InvokeMethod, null, userDataB, new object[] { });
                if (typeB.Equals(typeof(Princessbox))) {
                    scaleEnemy(((BodyNode)userDataB).body_.Position);
                }
            }
            else
            {
                
                typeA.InvokeMember("touchedByEnemy", BindingFlags.InvokeMethod, null, userDataA, new object[] { });
                if (typeA.Equals(typeof(Princessbox)))
                {
                    scaleEnemy(((BodyNode)userDataA).body_.Position);
                }
            }
            // Returning true lets the contact go on to collision response.
            return true;
        }


        private void scaleEnemy(Vector2 boxPosition) {

            Vector2 position = body_.Position;
            // Dividing the offset by 0.5 gives a velocity that would cover the distance in half a
            // time unit, e.g. a box 1 unit to the right gives 2 units per time unit.
            Vector2 velocity = new Vector2((boxPosition.X - position.X) / 0.5f, (boxPosition.Y - position.Y) / 0.5f);
            reportContacts = 0;
            // Making the body a kinematic sensor stops gravity and collisions from moving it, so
            // only the set velocity applies; contact reporting is switched off at the same time.
            body_.IsSensor = true;
            body_.BodyType = BodyType.Kinematic;
            body_.LinearVelocity = velocity;

            // The node shrinks to 0.01 scale over 5 units, then removeEnemy runs from the same
            // sequence.
            ScaleTo scale = new ScaleTo(5f, 0.01f);
            CallFunc finish = new CallFunc(this.removeEnemy);
            var sequence = new Sequence(scale, finish);
            ActionManager.Instance.AddAction(sequence, this);
        }

        private void removeEnemy()
        {
            // Hidden and made static before the body is handed to removeB2Body.
            Visible = false;
            body_.BodyType = BodyType.Static;
            game_.removeB2Body(body_);
        }
        public override void EndContact(Contact contact)
        {

        }

        public override void PreSolve(Contact contact, ref Manifold oldManifold)
        {
        }

        public override void PostSolve(Contact contact, ContactConstraint impulse)
        {
        }
        
    }
}
