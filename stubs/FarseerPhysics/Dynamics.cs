// Small replacement for the Farseer Physics 3.3 API, written for this project:
// world, bodies, fixtures and contacts, solved with sequential impulses and a positional correction pass.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType { Static, Kinematic, Dynamic }

    public delegate bool BeginContactDelegate(Contact contact);
    public delegate void EndContactDelegate(Contact contact);
    public delegate void PreSolveDelegate(Contact contact, ref Manifold oldManifold);
    public delegate void PostSolveDelegate(Contact contact, ContactConstraint impulse);

    public class ContactManager
    {
        /// <summary>Once when two fixtures start touching; false turns the contact off until they part.</summary>
        public BeginContactDelegate BeginContact;
        /// <summary>Once when they part. Fixtures destroyed or bodies removed end silently.</summary>
        public EndContactDelegate EndContact;
        /// <summary>Each step before the solver, for touching enabled non-sensor contacts.</summary>
        public PreSolveDelegate PreSolve;
        /// <summary>Each step after the solver, with the impulses it applied.</summary>
        public PostSolveDelegate PostSolve;
    }

    public class Fixture
    {
        static int nextId;
        internal readonly int Id = ++nextId;
        internal bool Destroyed;

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public float Friction = 0.2f;
        public float Restitution;
        public bool IsSensor;
        public object UserData;

        internal Fixture(Body body, Shape shape, object userData)
        {
            Body = body; Shape = shape; UserData = userData;
        }

        /// <summary>True when the world point lies inside the shape.</summary>
        public bool TestPoint(ref Vector2 point)
        {
            return Shape.Contains(Settings.Rotate(point - Body.Position, -Body.Rotation));
        }
    }

    /// <summary>
    /// Bodies never sleep in this stub: every sub-step integrates and collides every body. In
    /// Farseer, bodies at rest fall asleep and are skipped until something wakes them.
    /// </summary>
    public class Body
    {
        internal World world;
        internal Vector2 v;
        internal float w, torque, mass, invMass, inertia, invI;
        internal Vector2 localCenter;
        internal List<Joint> joints = new List<Joint>();
        BodyType type;
        bool fixedRotation;

        public object UserData;
        /// <summary>The body origin; fixtures are local to it, so the centre of mass may differ.</summary>
        public Vector2 Position;
        public float Rotation;
        public bool IgnoreGravity;
        public List<Fixture> FixtureList = new List<Fixture>();

        /// <summary>The body joins the world's BodyList at the next Step.</summary>
        public Body(World world)
        {
            this.world = world;
            world.added.Add(this);
        }

        public BodyType BodyType
        {
            get { return type; }
            set
            {
                type = value;
                if (type == BodyType.Static) { v = Vector2.Zero; w = 0; }
                ResetMass();
            }
        }

        /// <summary>Velocity of the centre of mass.</summary>
        public Vector2 LinearVelocity
        {
            get { return v; }
            set { if (type != BodyType.Static) v = value; }
        }

        public float AngularVelocity
        {
            get { return w; }
            set { if (type != BodyType.Static) w = value; }
        }

        public bool FixedRotation
        {
            get { return fixedRotation; }
            set { fixedRotation = value; if (value) w = 0; ResetMass(); }
        }

        /// <summary>Computed from the fixtures; setting it scales the inertia to match.</summary>
        public float Mass
        {
            get { return mass; }
            set
            {
                if (mass > 0) inertia *= value / mass;
                mass = value;
                SetInverse();
            }
        }

        public Vector2 WorldCenter { get { return ToWorld(localCenter); } }

        public bool IsSensor { set { foreach (Fixture f in FixtureList) f.IsSensor = value; } }
        public float Restitution { set { foreach (Fixture f in FixtureList) f.Restitution = value; } }
        public float Friction { set { foreach (Fixture f in FixtureList) f.Friction = value; } }

        public Fixture CreateFixture(Shape shape) { return CreateFixture(shape, null); }

        public Fixture CreateFixture(Shape shape, object userData)
        {
            Fixture f = new Fixture(this, shape, userData);
            FixtureList.Add(f);
            ResetMass();
            return f;
        }

        public void DestroyFixture(Fixture fixture)
        {
            if (FixtureList.Remove(fixture)) { fixture.Destroyed = true; ResetMass(); }
        }

        /// <summary>Torque for the next Step (dynamic bodies only).</summary>
        public void ApplyTorque(float torque)
        {
            if (type == BodyType.Dynamic) this.torque += torque;
        }

        internal Vector2 ToWorld(Vector2 local) { return Position + Settings.Rotate(local, Rotation); }
        internal Vector2 ToLocal(Vector2 world) { return Settings.Rotate(world - Position, -Rotation); }

        void ResetMass()
        {
            mass = 0; inertia = 0; localCenter = Vector2.Zero;
            foreach (Fixture f in FixtureList)
            {
                float m, i; Vector2 c;
                f.Shape.ComputeMass(out m, out c, out i);
                mass += m; localCenter += m * c; inertia += i;
            }
            if (mass > 0) { localCenter /= mass; inertia -= mass * localCenter.LengthSquared(); }
            else { mass = 1; inertia = 0; }
            SetInverse();
        }

        void SetInverse()
        {
            bool dyn = type == BodyType.Dynamic;
            invMass = dyn && mass > 0 ? 1 / mass : 0;
            invI = dyn && !fixedRotation && inertia > 0 ? 1 / inertia : 0;
        }
    }

    public class World
    {
        public Vector2 Gravity;
        public ContactManager ContactManager = new ContactManager();
        public List<Body> BodyList = new List<Body>();
        internal List<Body> added = new List<Body>();
        List<Joint> joints = new List<Joint>();
        Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
        int stamp;

        public World(Vector2 gravity) { Gravity = gravity; }

        public void AddJoint(Joint joint)
        {
            joints.Add(joint);
            if (joint.A != null) joint.A.joints.Add(joint);
            joint.B.joints.Add(joint);
        }

        /// <summary>Takes the body, its joints and (silently) its contacts out of the world.</summary>
        public void RemoveBody(Body body)
        {
            BodyList.Remove(body);
            added.Remove(body);
            body.world = null;
            foreach (Joint j in body.joints.ToArray())
            {
                joints.Remove(j);
                if (j.A != null) j.A.joints.Remove(j);
                j.B.joints.Remove(j);
            }
        }

        /// <summary>Advances dt seconds, in sub-steps of at most 1/60 s.</summary>
        public void Step(float dt)
        {
            // Farseer runs one step of the given dt, but this stub splits it into n equal
            // sub-steps. For example, dt 0.05 with MaxStep 1/60 gives ceil(3 - 0.01) = 3 sub-steps
            // of 1/60 s, and dt 0 gives no sub-step at all.
            int n = (int)Math.Ceiling(dt / Settings.MaxStep - 0.01f);
            for (int i = 0; i < n; i++) SubStep(dt / n);
            foreach (Body b in BodyList) b.torque = 0;
        }

        bool Valid(Contact c)
        {
            Fixture a = c.FixtureA, b = c.FixtureB;
            return !a.Destroyed && !b.Destroyed && a.Body.world == this && b.Body.world == this;
        }

        bool Solid(Contact c)
        {
            return c.Enabled && Valid(c) && !c.FixtureA.IsSensor && !c.FixtureB.IsSensor
                && (c.FixtureA.Body.BodyType == BodyType.Dynamic || c.FixtureB.Body.BodyType == BodyType.Dynamic);
        }

        static bool Jointed(Body a, Body b)
        {
            foreach (Joint j in a.joints) if (j.A == b || j.B == b) return true;
            return false;
        }

        void SubStep(float dt)
        {
            BodyList.AddRange(added);
            added.Clear();
            Body[] bodies = BodyList.ToArray();
            foreach (Body b in bodies)
            {
                if (b.BodyType != BodyType.Dynamic) continue;
                if (!b.IgnoreGravity) b.v += Gravity * dt;
                b.w += b.invI * b.torque * dt;
            }

            // Find touching fixture pairs; at least one body must be dynamic and jointed bodies never touch.
            stamp++;
            // Every pair of bodies is tested on each sub-step, with no broad phase. Farseer
            // narrows the candidate pairs with a dynamic tree of bounding boxes first.
            for (int i = 0; i < bodies.Length; i++)
                for (int j = i + 1; j < bodies.Length; j++)
                {
                    Body a = bodies[i], b = bodies[j];
                    if ((a.BodyType != BodyType.Dynamic && b.BodyType != BodyType.Dynamic) || Jointed(a, b)) continue;
                    foreach (Fixture fa in a.FixtureList)
                        foreach (Fixture fb in b.FixtureList)
                        {
                            Manifold m = Collide.Fixtures(fa, fb);
                            if (m.PointCount == 0) continue;
                            long key = Math.Min(fa.Id, fb.Id) * (1L << 32) + Math.Max(fa.Id, fb.Id);
                            Contact c;
                            if (!contacts.TryGetValue(key, out c)) contacts[key] = c = new Contact(fa, fb, key);
                            c.OldManifold = c.Manifold;
                            c.Manifold = m;
                            c.Stamp = stamp;
                        }
                }

            // Begin and end reports; callbacks may destroy fixtures or remove bodies, so validity is checked each time.
            ContactManager cm = ContactManager;
            foreach (Contact c in contacts.Values.ToArray())
            {
                if (!Valid(c)) { contacts.Remove(c.Key); continue; }
                if (c.Stamp != stamp)
                {
                    contacts.Remove(c.Key);
                    if (cm.EndContact != null) cm.EndContact(c);
                }
                else if (c.IsNew)
                {
                    c.IsNew = false;
                    c.Enabled = cm.BeginContact == null || cm.BeginContact(c);
                }
            }

            List<Contact> solid = new List<Contact>();
            foreach (Contact c in contacts.Values.ToArray())
            {
                if (!Solid(c)) continue;
                if (cm.PreSolve != null) cm.PreSolve(c, ref c.OldManifold);
                if (Solid(c)) solid.Add(c);
            }

            foreach (Contact c in solid) Prepare(c.Constraint, c);
            foreach (Joint j in joints) j.Prepare(dt);
            for (int it = 0; it < Settings.VelocityIterations; it++)
            {
                foreach (Joint j in joints) j.Solve(dt);
                foreach (Contact c in solid) Solve(c.Constraint);
            }

            // There is no time-of-impact pass here, so a fast body can pass through a thin one
            // between sub-steps. Farseer, with continuous physics on, sweeps bodies against static
            // ones to stop that.
            foreach (Body b in bodies)
            {
                if (b.BodyType == BodyType.Static) continue;
                Vector2 d = b.v * dt;
                if (d.Length() > Settings.MaxTranslation) b.v *= Settings.MaxTranslation / d.Length();
                Vector2 c = b.WorldCenter + b.v * dt;
                if (b.w != 0) b.Rotation += b.w * dt;
                b.Position = c - Settings.Rotate(b.localCenter, b.Rotation);
            }

            // Push overlapping bodies apart (linear only), leaving the slop so resting contacts persist.
            for (int it = 0; it < Settings.PositionIterations; it++)
                foreach (Contact c in solid)
                {
                    Body a = c.FixtureA.Body, b = c.FixtureB.Body;
                    float im = a.invMass + b.invMass;
                    Manifold m = Collide.Fixtures(c.FixtureA, c.FixtureB);
                    if (m.PointCount == 0 || im == 0) continue;
                    float C = Math.Min(Settings.Baumgarte * (m.MaxPen - Settings.Slop), Settings.MaxCorrection);
                    if (C <= 0) continue;
                    Vector2 P = m.Normal * (C / im);
                    a.Position -= P * a.invMass;
                    b.Position += P * b.invMass;
                }

            if (cm.PostSolve != null)
                foreach (Contact c in solid)
                    if (Valid(c)) cm.PostSolve(c, c.Constraint);
        }

        static Vector2 RelativeVelocity(ContactConstraint k, ref ContactConstraintPoint p)
        {
            return k.B.v + Settings.Cross(k.B.w, p.rB) - k.A.v - Settings.Cross(k.A.w, p.rA);
        }

        static void Apply(ContactConstraint k, ref ContactConstraintPoint p, Vector2 P)
        {
            k.A.v -= P * k.A.invMass; k.A.w -= k.A.invI * Settings.Cross(p.rA, P);
            k.B.v += P * k.B.invMass; k.B.w += k.B.invI * Settings.Cross(p.rB, P);
        }

        static void Prepare(ContactConstraint k, Contact c)
        {
            Manifold m = c.Manifold;
            if (k.PointCount != m.PointCount) k.Points = new ContactConstraintPoint[2];
            k.PointCount = m.PointCount;
            k.A = c.FixtureA.Body; k.B = c.FixtureB.Body;
            k.Normal = m.Normal;
            k.Friction = (float)Math.Sqrt(c.FixtureA.Friction * c.FixtureB.Friction);
            float e = Math.Max(c.FixtureA.Restitution, c.FixtureB.Restitution);
            Vector2 n = m.Normal, t = new Vector2(-n.Y, n.X), ca = k.A.WorldCenter, cb = k.B.WorldCenter;
            for (int i = 0; i < k.PointCount; i++)
            {
                ref ContactConstraintPoint p = ref k.Points[i];
                p.rA = m.Point(i) - ca; p.rB = m.Point(i) - cb;
                float rnA = Settings.Cross(p.rA, n), rnB = Settings.Cross(p.rB, n);
                float rtA = Settings.Cross(p.rA, t), rtB = Settings.Cross(p.rB, t);
                float kn = k.A.invMass + k.B.invMass + k.A.invI * rnA * rnA + k.B.invI * rnB * rnB;
                float kt = k.A.invMass + k.B.invMass + k.A.invI * rtA * rtA + k.B.invI * rtB * rtB;
                p.NormalMass = kn > 0 ? 1 / kn : 0;
                p.TangentMass = kt > 0 ? 1 / kt : 0;
                float vn = Vector2.Dot(RelativeVelocity(k, ref p), n);
                p.Bias = vn < -Settings.BounceThreshold ? -e * vn : 0;
                Apply(k, ref p, n * p.NormalImpulse + t * p.TangentImpulse);
            }
        }

        static void Solve(ContactConstraint k)
        {
            Vector2 n = k.Normal, t = new Vector2(-n.Y, n.X);
            for (int i = 0; i < k.PointCount; i++)
            {
                ref ContactConstraintPoint p = ref k.Points[i];
                float max = k.Friction * p.NormalImpulse;
                float old = p.TangentImpulse;
                p.TangentImpulse = MathHelper.Clamp(old - p.TangentMass * Vector2.Dot(RelativeVelocity(k, ref p), t), -max, max);
                Apply(k, ref p, t * (p.TangentImpulse - old));
            }
            for (int i = 0; i < k.PointCount; i++)
            {
                ref ContactConstraintPoint p = ref k.Points[i];
                float old = p.NormalImpulse;
                p.NormalImpulse = Math.Max(old - p.NormalMass * (Vector2.Dot(RelativeVelocity(k, ref p), n) - p.Bias), 0);
                Apply(k, ref p, n * (p.NormalImpulse - old));
            }
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>Two touching fixtures; it lives from the first touch until they part.</summary>
    public class Contact
    {
        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }
        internal long Key;
        internal int Stamp;
        internal bool IsNew = true, Enabled = true;
        internal Manifold Manifold, OldManifold;
        internal ContactConstraint Constraint = new ContactConstraint();

        internal Contact(Fixture a, Fixture b, long key) { FixtureA = a; FixtureB = b; Key = key; }
    }

    public struct ContactConstraintPoint
    {
        public float NormalImpulse;
        public float TangentImpulse;
        internal Vector2 rA, rB;
        internal float NormalMass, TangentMass, Bias;
    }

    /// <summary>The solver's view of a contact; the accumulated impulses warm-start the next step.</summary>
    public class ContactConstraint
    {
        public int PointCount;
        public ContactConstraintPoint[] Points = new ContactConstraintPoint[2];
        internal Body A, B;
        internal Vector2 Normal;
        internal float Friction;
    }
}
