/*
 * Checks the Farseer physics world the game builds its levels on, at the game's scale: meters, 60
 * steps a second and a downward gravity of 5. Helpers make a fresh world, step it a given number
 * of times, and build the two shapes the tests use: a box whose origin is its top-left corner and
 * a 0.32 m ball with friction 1. Each test sets up bodies, joints or contact handlers, steps the
 * world, then checks positions, velocities or callback counts.
 */
using System;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Xunit;

namespace RollInTheHole.Tests
{
    /// <summary>The Farseer Physics stand-in in stubs/FarseerPhysics, at the game's scale (meters, 60 Hz).</summary>
    public class PhysicsTests
    {
        /// <summary>
        /// One 60 Hz frame, so 60 steps are one second of game time.
        /// </summary>
        const float Dt = 1 / 60f;

        /// <summary>
        /// Positive y points down the screen, so gravity (0, 5) pulls bodies down.
        /// </summary>
        static World NewWorld() { return new World(new Vector2(0, 5)); }

        static void Run(World w, int steps) { for (int i = 0; i < steps; i++) w.Step(Dt); }

        /// <summary>A box with its origin at the top-left corner, like SVGParser's rects.</summary>
        static Body Box(World w, float x, float y, float width, float height, BodyType type)
        {
            Body b = BodyFactory.CreateBody(w, new Vector2(x, y));
            Vertices v = new Vertices(4);
            // The vertices start at the body's origin, so (x, y) is the top-left corner and the
            // box reaches (x + width, y + height).
            v.Add(new Vector2(0, 0)); v.Add(new Vector2(width, 0)); v.Add(new Vector2(width, height)); v.Add(new Vector2(0, height));
            b.CreateFixture(new PolygonShape(v, 1f), null);
            b.BodyType = type;
            return b;
        }

        static Body Ball(World w, float x, float y)
        {
            Body b = BodyFactory.CreateBody(w, new Vector2(x, y));
            b.CreateFixture(new CircleShape(0.32f, 1f));
            b.BodyType = BodyType.Dynamic;
            b.Friction = 1;
            return b;
        }

        [Fact]
        public void BallDroppedOnStaticBoxComesToRestWithoutSinking()
        {
            World w = NewWorld();
            Box(w, -5, 2, 10, 0.5f, BodyType.Static);
            Body ball = Ball(w, 0, 0);
            Run(w, 240);
            float y = ball.Position.Y;
            // Resting on the box top at y = 2 puts the ball's center at 2 - 0.32 = 1.68; the range
            // allows it 0.02 m above that and at most 0.01 m sunk in.
            Assert.InRange(y, 2 - 0.32f - 0.02f, 2 - 0.32f + 0.01f);
            Run(w, 240);
            // Four more seconds may move it by no more than 2 mm, so the ball must stay put rather
            // than creep into the box.
            Assert.InRange(ball.Position.Y - y, -0.002f, 0.002f);
            Assert.True(ball.LinearVelocity.Length() < 0.01f);
        }

        [Fact]
        public void TorqueRollsTheBallAlongTheSurface()
        {
            World w = NewWorld();
            Box(w, -5, 2, 20, 0.5f, BodyType.Static);
            // Starts at 1.6, just above the rest height of 1.68, and settles for a second before
            // the torque is applied.
            Body ball = Ball(w, 0, 1.6f);
            Run(w, 60);
            // Torque is applied before every step for two seconds; positive torque must spin the
            // ball positively and roll it toward +x.
            for (int i = 0; i < 120; i++) { ball.ApplyTorque(5.3f); w.Step(Dt); }
            Assert.True(ball.Position.X > 0.5f, "x = " + ball.Position.X);
            Assert.True(ball.AngularVelocity > 0);
            Assert.InRange(ball.Position.Y, 2 - 0.32f - 0.02f, 2 - 0.32f + 0.01f);
        }

        [Fact]
        public void SensorReportsBeginAndEndWithoutStoppingTheBall()
        {
            World w = NewWorld();
            // The sensor spans y 2 to 2.2, in the ball's path.
            Box(w, -1, 2, 2, 0.2f, BodyType.Static).IsSensor = true;
            Body ball = Ball(w, 0, 0);
            int begins = 0, ends = 0;
            w.ContactManager.BeginContact += c => { begins++; return true; };
            w.ContactManager.EndContact += c => ends++;
            Run(w, 120);
            Assert.Equal(1, begins);
            Assert.Equal(1, ends);
            // One begin and one end, and a ball below y = 3, show that it fell straight through
            // the sensor.
            Assert.True(ball.Position.Y > 3);
        }

        [Fact]
        public void BeginContactReturningFalseLetsTheBallPass()
        {
            World w = NewWorld();
            Box(w, -1, 2, 2, 0.5f, BodyType.Static);
            Body ball = Ball(w, 0, 0);
            int postSolves = 0;
            // Returning false disables the contact, so the solid box does not stop the ball and
            // PostSolve never fires.
            w.ContactManager.BeginContact += c => false;
            w.ContactManager.PostSolve += (c, k) => postSolves++;
            Run(w, 120);
            Assert.True(ball.Position.Y > 3);
            Assert.Equal(0, postSolves);
        }

        /// <summary>
        /// Drops the ball from dropHeight above its rest position and returns the largest normal
        /// impulse that PostSolve reported over three seconds.
        /// </summary>
        static float ImpactImpulse(float dropHeight)
        {
            World w = NewWorld();
            Box(w, -5, 2, 10, 0.5f, BodyType.Static);
            Ball(w, 0, 2 - 0.32f - dropHeight);
            float max = 0;
            w.ContactManager.PostSolve += (c, k) =>
            {
                for (int i = 0; i < k.PointCount; i++) max = Math.Max(max, k.Points[i].NormalImpulse);
            };
            Run(w, 180);
            return max;
        }

        [Fact]
        public void PostSolveImpulseGrowsWithImpactSpeed()
        {
            float low = ImpactImpulse(0.2f), high = ImpactImpulse(3f);
            Assert.True(low > 0);
            // Under gravity 5, a 3 m drop lands at about sqrt(2 * 5 * 3) = 5.5 m/s and a 0.2 m
            // drop at about 1.4 m/s, so the larger impulse must be more than twice the smaller.
            Assert.True(high > 2 * low, low + " vs " + high);
        }

        [Fact]
        public void FixedRevoluteMotorTurnsItsBody()
        {
            World w = NewWorld();
            // The bar spans x -1 to 1 and y -0.16 to 0.16, so its center is the world origin.
            Body bar = Box(w, -1, -0.16f, 2, 0.32f, BodyType.Dynamic);
            bar.Mass = 2000;
            Vector2 pivot = bar.WorldCenter;
            FixedRevoluteJoint j = JointFactory.CreateFixedRevoluteJoint(w, bar, pivot - bar.Position, pivot);
            // The torque limit is 1000 times the bar's mass, so the motor can bring the heavy bar
            // up to speed.
            j.MaxMotorTorque = 1000 * bar.Mass;
            j.MotorSpeed = 1;
            j.MotorEnabled = true;
            Run(w, 60);
            // The joint angle runs with Rotation, so speed 1 turns the body at +1 rad/s.
            Assert.InRange(bar.AngularVelocity, 0.99f, 1.01f);
            // One second at 1 rad/s gives a rotation near 1.
            Assert.InRange(bar.Rotation, 0.95f, 1.05f);
            Assert.True((bar.WorldCenter - pivot).Length() < 0.01f);
        }

        [Fact]
        public void LimitsStopASwingingPlatform()
        {
            World w = NewWorld();
            Body plank = Box(w, 0, 0, 2, 0.2f, BodyType.Dynamic);
            plank.Mass = 20.5f;
            // The pivot is 1 m above the middle of the plank's top edge, which spans x 0 to 2.
            Vector2 pivot = plank.Position + new Vector2(1, -1);
            FixedRevoluteJoint j = JointFactory.CreateFixedRevoluteJoint(w, plank, new Vector2(1, -1), pivot);
            j.LimitEnabled = true;
            j.LowerLimit = -0.3f;
            j.UpperLimit = 0.3f;
            // A spin of 3 rad/s would carry the plank past 0.3 rad within a few steps if the
            // limits did not stop it.
            plank.AngularVelocity = 3;
            float maxAngle = 0;
            for (int i = 0; i < 300; i++) { w.Step(Dt); maxAngle = Math.Max(maxAngle, Math.Abs(plank.Rotation)); }
            // The range allows a small overshoot past the 0.3 limit.
            Assert.InRange(maxAngle, 0.25f, 0.32f);
            // The local anchor, rotated with the plank, must still land within 2 cm of the pivot.
            Assert.True((plank.Position + Rotate(new Vector2(1, -1), plank.Rotation) - pivot).Length() < 0.02f);
        }

        static Vector2 Rotate(Vector2 v, float a) { return Vector2.Transform(v, Matrix.CreateRotationZ(a)); }

        [Fact]
        public void KinematicPlatformIgnoresGravityAndCarriesTheBall()
        {
            World w = NewWorld();
            Body platform = Box(w, -2, 2, 4, 0.3f, BodyType.Kinematic);
            Body ball = Ball(w, 0, 1.6f);
            Run(w, 60);
            // A kinematic body does not fall: it stays at y = 2 after one second.
            Assert.Equal(2, platform.Position.Y, 3);
            platform.LinearVelocity = new Vector2(0, -1);
            Run(w, 60);
            Assert.Equal(1, platform.Position.Y, 2);
            // At 1 m/s upward for one second the platform reaches y = 1, and the ball rides on it
            // with its center near 1 - 0.32.
            Assert.InRange(ball.Position.Y, 1 - 0.32f - 0.03f, 1 - 0.32f + 0.01f);
        }

        [Fact]
        public void WeldedBodyFollowsAKinematicBody()
        {
            World w = NewWorld();
            Body ship = Box(w, 0, 0, 1, 0.5f, BodyType.Kinematic);
            Body ray = Ball(w, 0.5f, 1);
            JointFactory.CreateWeldJoint(w, ship, ray, ray.WorldCenter);
            ship.LinearVelocity = new Vector2(2, 0);
            Run(w, 60);
            // At 2 m/s for one second the ship moves 2 m, so the welded ray goes from (0.5, 1) to
            // (2.5, 1).
            Assert.True((ray.Position - new Vector2(2.5f, 1)).Length() < 0.03f, ray.Position.ToString());
        }

        [Fact]
        public void KinematicBodyPinnedToAKinematicPlatformRidesAlong()
        {
            World w = NewWorld();
            Body platform = Box(w, 0, 2, 2, 0.3f, BodyType.Kinematic);
            Body decoration = Box(w, 0.5f, 2.1f, 0.3f, 0.3f, BodyType.Kinematic);
            decoration.FixedRotation = true;
            JointFactory.CreateRevoluteJoint(w, decoration, platform, Vector2.Zero);
            platform.LinearVelocity = new Vector2(1, 0.5f);
            Run(w, 60);
            // At (1, 0.5) m/s for one second the decoration moves from (0.5, 2.1) to (1.5, 2.6).
            Assert.True((decoration.Position - new Vector2(1.5f, 2.6f)).Length() < 0.01f, decoration.Position.ToString());
        }

        [Fact]
        public void FixturesDestroyedAndBodiesRemovedInsideBeginContactEndSilently()
        {
            World w = NewWorld();
            Box(w, -5, 2, 10, 0.5f, BodyType.Static);
            Body star = Box(w, -0.1f, 1, 0.2f, 0.2f, BodyType.Static);
            star.IsSensor = true;
            Body ball = Ball(w, 0, 0);
            int ends = 0;
            w.ContactManager.BeginContact += c =>
            {
                // Both the fixture and the body are removed inside the callback that reported the
                // contact.
                if (c.FixtureA.Body == star || c.FixtureB.Body == star) { star.DestroyFixture(star.FixtureList[0]); w.RemoveBody(star); }
                return true;
            };
            w.ContactManager.EndContact += c => ends++;
            Run(w, 120);
            // The removed star raises no EndContact, and the ball still comes to rest on the floor
            // below it.
            Assert.Equal(0, ends);
            Assert.DoesNotContain(star, w.BodyList);
            Assert.InRange(ball.Position.Y, 2 - 0.32f - 0.02f, 2 - 0.32f + 0.01f);
        }
    }
}
