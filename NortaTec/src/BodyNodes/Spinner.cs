/*
 * Builds a cross-shaped rotating platform: a dynamic physics body made of two crossing rectangles,
 * pinned to the world at its current position by a fixed revolute joint whose motor turns it at a
 * configured speed. The constructor sets up the sprites and fixtures and creates the joint with
 * the motor off. setParameters then reads speed and locked, and either arms the motor or pins the
 * angle with tight limits. Update switches the motor on at its first call for an unlocked spinner,
 * and each frame turns the cog, screw and glow sprites against the body's angle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using NortaTec.Actions;
using Microsoft.Xna.Framework.Graphics;
using NortaTec.Scenes;
using FarseerPhysics.Dynamics.Contacts;

namespace NortaTec.BodyNodes
{
    public class Spinner : BodyNode
    {
        /// <summary>
        /// When true, setParameters turns the motor off and clamps the joint angle, and Update does
        /// not start the motor.
        /// </summary>
        public bool locked_ { get; set; }
        private Sprite platform1;
        private Sprite platform2;
        private Sprite screw_;
        private Sprite cog_;
        private Sprite glow_;

        private FixedRevoluteJoint joint_;
        /// <summary>
        /// Set on the first unlocked Update, so the motor is switched on only once.
        /// </summary>
        private bool running_;
        private float speed_;

        public Spinner(Body body, GameNode game) : base(body, game)
        {
            string path = @"Content/Sprites/platforms.xml";
            platform1 = new Sprite("platforma-krzyzowa", path);
            platform1.Position = new Vector2(0 , 0);
            AddChild(platform1);

            platform2 = new Sprite("platforma-krzyzowa", path);
            platform2.Position = new Vector2(0, 0);
            // Only platform1 is turned a quarter turn, so the two identical sprites form a cross
            // that matches the two fixtures.
            platform1.Rotation = MathHelper.PiOver2;
            AddChild(platform2);

            screw_ = new Sprite("srubka", path);
            screw_.Position = new Vector2(0,0);

            cog_ = new Sprite("zebatka", path);
            cog_.Position = new Vector2(0,0);

            glow_ = new Sprite("blysk", path);
            glow_.anchor = new Vector2(0.5f , 1.2f);
            glow_.Position = new Vector2(0,0);

            AddChild(cog_);
            AddChild(screw_);
            AddChild(glow_);

            float width = 2f;
            float hight = 0.32f;
            // Existing fixtures are removed first, so the body ends up with only the two
            // rectangles built below.
            DestroyAllFixturesFromBody(body);
            Vector2 dim1 = new Vector2(width , hight);
            Vertices objShape1 = new Vertices(4);
            // Each corner is shifted by half the size, which centres the 2 by 0.32 rectangle on
            // the body origin, from (-1, -0.16) to (1, 0.16).
            objShape1.Add(new Vector2(0f, 0f) - new Vector2(dim1.X / 2.0f, dim1.Y/ 2.0f));
            objShape1.Add(new Vector2(dim1.X, 0f) - new Vector2(dim1.X / 2.0f, dim1.Y / 2.0f));
            objShape1.Add(new Vector2(dim1.X, dim1.Y) - new Vector2(dim1.X/ 2.0f, dim1.Y/ 2.0f));
            objShape1.Add(new Vector2(0f, dim1.Y) - new Vector2(dim1.X/ 2.0f, dim1.Y/ 2.0f));

            body.CreateFixture(new PolygonShape(objShape1, 15), this);


            // The same rectangle with width and height swapped, giving the vertical bar of the
            // cross from (-0.16, -1) to (0.16, 1).
            Vector2 dim2 = new Vector2(hight, width);
            Vertices objShape2 = new Vertices(4);
            objShape2.Add(new Vector2(0f, 0f) - new Vector2(dim2.Y / 2.0f, dim2.X / 2.0f));
            objShape2.Add(new Vector2(dim2.Y, 0f) - new Vector2(dim2.Y / 2.0f, dim2.X / 2.0f));
            objShape2.Add(new Vector2(dim2.Y, dim2.X) - new Vector2(dim2.Y / 2.0f, dim2.X/2.0f));
            objShape2.Add(new Vector2(0f, dim2.X) - new Vector2(dim2.Y / 2.0f, dim2.X / 2.0f));

            body.CreateFixture(new PolygonShape(objShape2, 15), this);

            body.Restitution = 0.15f;
            body.Friction = 0.85f;
            body.BodyType = BodyType.Dynamic;
            // Mass is set after the fixtures, so it overrides the mass that their density of 15
            // would give.
            body.Mass = 2000;
        
            // Anchors the body's local origin to its current world position, so the body can
            // rotate but not move.
            joint_ = FarseerPhysics.Factories.JointFactory.CreateFixedRevoluteJoint(game.world, body, new Vector2(0, 0), body.Position);
            // Torque scales with mass: 1000 times 2000 gives 2,000,000.
            joint_.MaxMotorTorque = 1000 * body.Mass;
            joint_.MotorEnabled = false;
            joint_.LimitEnabled = false;
            joint_.LowerLimit = -MathHelper.Pi;
            joint_.UpperLimit = MathHelper.Pi;
        }
        public override void setParameters(Dictionary<string, string> parameters)
        {
            base.setParameters(parameters);
            // Defaults: with no speed key the spinner turns at -1 and stays unlocked.
            speed_ = -1;
            locked_ = false;

            String speedStr;
            if (parameters.TryGetValue("speed", out speedStr))
            {
                // A value that fails to parse leaves speed_ at 0, which turns the motor off below.
                float.TryParse(speedStr,
                                                 NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                                 out speed_);

                // The platform sprites are mirrored only when a negative speed is given
                // explicitly; the default of -1 leaves them unflipped.
                if (speed_ < 0)
                {
                    platform1.effects = SpriteEffects.FlipHorizontally;
                    platform2.effects = SpriteEffects.FlipHorizontally;
                }
            }
            String isLocked;
            if (parameters.TryGetValue("locked", out isLocked))
            {
                // Convert.ToBoolean accepts only true or false, in any case, and throws
                // FormatException on any other text.
                locked_ = Convert.ToBoolean(isLocked);
            }

            if (!locked_)
            {
                joint_.MotorSpeed = speed_;
                if (speed_ == 0)
                {
                    joint_.MotorEnabled = false;
                }
                else
                {
                    joint_.MotorEnabled = true;
                }
                joint_.LimitEnabled = false;
            }
            else
            {
                joint_.MotorSpeed = 0;
                joint_.MotorEnabled = false;
                // A window of 0 to 0.01 radians keeps the joint angle practically fixed.
                joint_.LowerLimit = 0;
                joint_.UpperLimit = 0.01f;
                joint_.LimitEnabled = true;
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Runs once per unlocked spinner and enables the motor even when speed_ is 0,
            // replacing the disabled motor that setParameters chose for that case.
            if (!locked_ && !running_)
            {
                running_ = true;
                joint_.MotorSpeed = speed_;
                joint_.MotorEnabled = true;
                joint_.LimitEnabled = false;
            }
            base.Update(gameTime);

            float currentAngle = body_.Rotation;
            // The cog turns against the body at twice its angle; the screw and glow turn exactly
            // against it.
            cog_.Rotation = -currentAngle * 2;
            screw_.Rotation = -currentAngle;
            glow_.Rotation = -currentAngle;
        }
    }
}
