// Small replacement for the Farseer Physics 3.3 API, written for this project:
// revolute, fixed revolute and weld joints (velocity constraints with Baumgarte drift correction) and the factories.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Pins a point of B to a point of A (or to a world point when A is null) and can lock, drive
    /// or limit the angle B - A. Two non-dynamic bodies: A simply follows B.
    /// </summary>
    public abstract class Joint
    {
        internal Body A, B;
        internal Vector2 LocalA, LocalB;
        internal float RefAngle;
        internal bool Weld, motorOn, limitOn;
        internal float motorSpeed, maxMotorTorque, lower, upper;
        Vector2 rA, rB, bias, pointImpulse, pA;
        float k11, k12, k22, det, angle, angleMass, angleImpulse, motorImpulse, lowerImpulse, upperImpulse;

        internal Joint(Body a, Vector2 localA, Body b, Vector2 localB, bool weld)
        {
            A = a; LocalA = localA; B = b; LocalB = localB; Weld = weld;
            RefAngle = b.Rotation - (a == null ? 0 : a.Rotation);
        }

        float MA { get { return A == null ? 0 : A.invMass; } }
        float IA { get { return A == null ? 0 : A.invI; } }
        float WA { get { return A == null ? 0 : A.w; } }
        Vector2 VA { get { return A == null ? Vector2.Zero : A.v; } }

        void ApplyAngular(float L)
        {
            if (A != null) A.w -= A.invI * L;
            B.w += B.invI * L;
        }

        void ApplyPoint(Vector2 P)
        {
            if (A != null) { A.v -= P * A.invMass; A.w -= A.invI * Settings.Cross(rA, P); }
            B.v += P * B.invMass; B.w += B.invI * Settings.Cross(rB, P);
        }

        internal void Prepare(float dt)
        {
            pA = A == null ? LocalA : A.ToWorld(LocalA);
            Vector2 pB = B.ToWorld(LocalB);
            rA = A == null ? Vector2.Zero : pA - A.WorldCenter;
            rB = pB - B.WorldCenter;
            float m = MA + B.invMass, iA = IA, iB = B.invI;
            k11 = m + iA * rA.Y * rA.Y + iB * rB.Y * rB.Y;
            k12 = -iA * rA.X * rA.Y - iB * rB.X * rB.Y;
            k22 = m + iA * rA.X * rA.X + iB * rB.X * rB.X;
            det = k11 * k22 - k12 * k12;
            bias = (pB - pA) * (Settings.Baumgarte / dt);
            angleMass = iA + iB > 0 ? 1 / (iA + iB) : 0;
            angle = B.Rotation - (A == null ? 0 : A.Rotation) - RefAngle;
            if (!motorOn) motorImpulse = 0;
            if (!limitOn) lowerImpulse = upperImpulse = 0;
            ApplyPoint(pointImpulse);
            ApplyAngular(angleImpulse + motorImpulse + lowerImpulse - upperImpulse);
        }

        internal void Solve(float dt)
        {
            if (det == 0)
            {
                if (A != null && A.BodyType != BodyType.Static)
                    A.v = B.v + Settings.Cross(B.w, pA - B.WorldCenter) + bias;
                return;
            }
            float L;
            if (Weld)
            {
                L = -angleMass * (B.w - WA + angle * Settings.Baumgarte / dt);
                angleImpulse += L;
                ApplyAngular(L);
            }
            else
            {
                if (motorOn)
                {
                    float old = motorImpulse, max = maxMotorTorque * dt;
                    motorImpulse = MathHelper.Clamp(old - angleMass * (B.w - WA - motorSpeed), -max, max);
                    ApplyAngular(motorImpulse - old);
                }
                if (limitOn)
                {
                    // Speculative: the angle may approach a limit only as fast as it reaches it in this step.
                    float C = angle - lower, old = lowerImpulse;
                    lowerImpulse = Math.Max(old - angleMass * (B.w - WA + (C > 0 ? C : C * Settings.Baumgarte) / dt), 0);
                    ApplyAngular(lowerImpulse - old);
                    C = upper - angle; old = upperImpulse;
                    upperImpulse = Math.Max(old - angleMass * (WA - B.w + (C > 0 ? C : C * Settings.Baumgarte) / dt), 0);
                    ApplyAngular(old - upperImpulse);
                }
            }
            Vector2 cdot = B.v + Settings.Cross(B.w, rB) - VA - Settings.Cross(WA, rA) + bias;
            Vector2 P = new Vector2(-(k22 * cdot.X - k12 * cdot.Y) / det, -(k11 * cdot.Y - k12 * cdot.X) / det);
            pointImpulse += P;
            ApplyPoint(P);
        }
    }

    public class RevoluteJoint : Joint
    {
        internal RevoluteJoint(Body a, Vector2 localA, Body b, Vector2 localB) : base(a, localA, b, localB, false) { }
    }

    /// <summary>A body turning about a fixed world point, with an optional motor and angle limits.</summary>
    public class FixedRevoluteJoint : Joint
    {
        internal FixedRevoluteJoint(Body body, Vector2 bodyAnchor, Vector2 worldAnchor) : base(null, worldAnchor, body, bodyAnchor, false) { }

        public bool MotorEnabled { set { motorOn = value; } }
        public float MotorSpeed { set { motorSpeed = value; } }
        public float MaxMotorTorque { set { maxMotorTorque = value; } }
        public bool LimitEnabled { set { limitOn = value; } }
        public float LowerLimit { set { lower = value; } }
        public float UpperLimit { set { upper = value; } }
    }

    public class WeldJoint : Joint
    {
        internal WeldJoint(Body a, Vector2 localA, Body b, Vector2 localB) : base(a, localA, b, localB, true) { }
    }
}

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateBody(World world) { return new Body(world); }

        public static Body CreateBody(World world, Vector2 position) { return CreateBody(world, position, null); }

        public static Body CreateBody(World world, Vector2 position, object userData)
        {
            Body body = new Body(world);
            body.Position = position;
            body.UserData = userData;
            return body;
        }
    }

    public static class JointFactory
    {
        /// <summary>bodyAnchor is local to the body origin, worldAnchor a world point.</summary>
        public static FixedRevoluteJoint CreateFixedRevoluteJoint(World world, Body body, Vector2 bodyAnchor, Vector2 worldAnchor)
        {
            FixedRevoluteJoint joint = new FixedRevoluteJoint(body, bodyAnchor, worldAnchor);
            world.AddJoint(joint);
            return joint;
        }

        /// <summary>anchor is local to bodyA's origin.</summary>
        public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, Vector2 anchor)
        {
            RevoluteJoint joint = new RevoluteJoint(bodyA, anchor, bodyB, bodyB.ToLocal(bodyA.ToWorld(anchor)));
            world.AddJoint(joint);
            return joint;
        }

        /// <summary>anchor is a world point; the joint holds the bodies' current relative pose. Add it with World.AddJoint.</summary>
        public static WeldJoint CreateWeldJoint(Body bodyA, Body bodyB, Vector2 anchor)
        {
            return new WeldJoint(bodyA, bodyA.ToLocal(anchor), bodyB, bodyB.ToLocal(anchor));
        }

        public static WeldJoint CreateWeldJoint(World world, Body bodyA, Body bodyB, Vector2 anchor)
        {
            WeldJoint joint = CreateWeldJoint(bodyA, bodyB, anchor);
            world.AddJoint(joint);
            return joint;
        }
    }
}

namespace FarseerPhysics.Controllers
{
    /// <summary>The game only names this namespace in using lines.</summary>
    public static class ControllersNamespace { }
}

namespace FarseerPhysics.DebugViews
{
    /// <summary>The game only names this namespace in a using line.</summary>
    public static class DebugViewsNamespace { }
}
