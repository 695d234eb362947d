/*
 * A physics platform that hangs from a fixed pivot, swings within an angle limit and shows a cog
 * and two chains. The constructor sizes an empty base sprite from the body's polygon and keeps the
 * body kinematic. setParameters reads the angle, speed, pivot height and locked flag, then calls
 * createChain, which makes the body dynamic and adds the revolute joint and chain sprites. Update
 * then steers the joint motor every unpaused frame, from the sign and size of the body's rotation.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NortaTec.Base;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Joints;

namespace NortaTec.BodyNodes
{
    public class Swingingplatform : PlatfromNode
    {
        /// <summary>
        /// Pivot height above the body in physics units. The joint sits at -jointPosition_, and the
        /// cog is drawn 100 times that in pixels.
        /// </summary>
        private float jointPosition_;
        private float maxAngle_;
        private float velocity_;
        private Sprite sprCog_;
        /// <summary>
        /// Created only in createChain, which setParameters calls, and Update dereferences it;
        /// setParameters must therefore run before the first Update.
        /// </summary>
        private FixedRevoluteJoint joint_;
        public bool locked_ { get; set; }
        private bool goingForward_;
        /// <summary>
        /// Time since the motor was last given a driving push. It starts at one second so the first
        /// update that qualifies pushes at once.
        /// </summary>
        private TimeSpan lastTimeForce_;

        /// <summary>
        /// The platform stays kinematic until createChain. Width is twice vertex 2's X and height
        /// is vertex 0's Y, both scaled by 60 pixels per unit, and the base sprite is centred on
        /// that size.
        /// </summary>
        public Swingingplatform(Body body, GameNode game)
            :base(body,game)
        {
            body_.BodyType = BodyType.Kinematic;
            Fixture f = body_.FixtureList[0];
            Vector2 contentSize = new Vector2(0, 0);
            PolygonShape polygonShape = (PolygonShape)f.Shape;
            
            float ptm = 60f;
            contentSize.X = polygonShape.Vertices[2].X * ptm * 2;
            contentSize.Y = polygonShape.Vertices[0].Y * ptm;
            string atlasFile = "Content/Sprites/platforms.xml";
            baseSprite = new Sprite("empty", atlasFile);
            baseSprite.Position = new Vector2(contentSize.X / 2, contentSize.Y / 2);
            baseSprite.anchor = new Vector2(0, 0);
            AddChild(baseSprite);
        }

        public void createChain()
        {
            Fixture f = body_.FixtureList[0];
            Vector2 contentSize = new Vector2(0, 0);
            PolygonShape polygonShape = (PolygonShape)f.Shape;
            
            float ptm = 100f;
            contentSize.X = polygonShape.Vertices[2].X;
            contentSize.Y = polygonShape.Vertices[0].Y;
            // The body becomes dynamic and pivots at local point (half width, -jointPosition_),
            // pinned to the matching world point. The joint limits hold its rotation within
            // ±maxAngle_.
            body_.BodyType = BodyType.Dynamic;
            Vector2 bodyAnchor = new Vector2(contentSize.X / 2, -jointPosition_);
            
            joint_ = JointFactory.CreateFixedRevoluteJoint(game_.world, body_, bodyAnchor, body_.Position + new Vector2(contentSize.X / 2, -jointPosition_));
            body_.Mass = 20.5f;
            joint_.MaxMotorTorque = 1000 * body_.Mass;
            joint_.LimitEnabled = true;
            joint_.LowerLimit = -maxAngle_;
            joint_.UpperLimit = maxAngle_;


            string atlasFile = "Content/Sprites/platforms.xml";

            sprCog_ = new Sprite("chain_cog", atlasFile);
            
            sprCog_.anchor = new Vector2(0.5f, 0.5f);
            sprCog_.Position = new Vector2(0, -jointPosition_ * ptm);
            
            Sprite leftAnchorSpr = new Sprite("empty", atlasFile);
            leftAnchorSpr.Position = new Vector2(0, 0);
            begin_.AddChild(leftAnchorSpr);
            float angleOffs = 0.1f;

            // Each chain anchor is rotated to point from its platform end towards the pivot; angleOffs
            // tilts both slightly outward.
            leftAnchorSpr.Rotation = AngleFromPoints(new Vector2(0, 0), new Vector2(-contentSize.X / 2, jointPosition_))- angleOffs;

                 Sprite rightAnchorSpr= new Sprite("empty", atlasFile);
            rightAnchorSpr.Position = new Vector2(0, 0);
            end_.AddChild(rightAnchorSpr);
            rightAnchorSpr.Rotation = AngleFromPoints(new Vector2(0, 0), new Vector2(contentSize.X / 2, jointPosition_))+angleOffs;
            // Eight chain links per side, each one sprite height further along its anchor's
            // negative Y, so the rotated anchors aim the chains at the pivot.
            for (int i = 0; i < 8; i++)
            {
                Sprite leftSpr = new Sprite("chain", atlasFile);
                leftSpr.Position = new Vector2(0, -leftSpr.ContentSize.Y * i);
                leftAnchorSpr.AddChild(leftSpr);

                Sprite rightSpr = new Sprite("chain", atlasFile);
                rightSpr.Position = new Vector2(0, -rightSpr.ContentSize.Y * i);
                rightAnchorSpr.AddChild(rightSpr);

            }
            baseSprite.AddChild(sprCog_, 0.0001f);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (game_.state != Common.GameState.Paused)
            {
                lastTimeForce_ += gameTime.ElapsedGameTime;

                if (locked_)
                {
                    joint_.MotorEnabled = false;
                    joint_.MotorSpeed = 0;
                }
                else
                {
                    // The motor drives only within ±20% of maxAngle_ around rest; with the default
                    // 0.7, that band is ±0.14 rad.
                    float minAngle = maxAngle_ - 0.8f * maxAngle_;

                    if (body_.Rotation > minAngle || body_.Rotation < -minAngle)
                    {
                        // Outside the band the motor has zero torque, so the platform swings
                        // freely. goingForward_ takes the sign of the rotation after the speed is
                        // set, so the next push works against that swing.
                        joint_.MotorEnabled = true;
                        joint_.MotorSpeed = -(goingForward_ ? 0.01f: -0.01f);
                        joint_.MaxMotorTorque = 0;

                        if (body_.Rotation > 0)
                        {
                            goingForward_ = true;
                        }
                        else
                        {
                            goingForward_ = false;
                        }
                    }
                    else if (lastTimeForce_.Ticks > 0)
                    {
                        lastTimeForce_ = new TimeSpan();
                        joint_.MotorEnabled = true;
                        joint_.MotorSpeed = -(goingForward_ ? velocity_ : -velocity_);
                        joint_.MaxMotorTorque = 70 * body_.Mass;
                    }
                }

                if (sprCog_ != null)
                {
                    sprCog_.Rotation = body_.Rotation * 5;
                }
            }
           
           
        }

        /// <summary>
        /// Angle of p2 relative to p1 with 0 meaning straight down; the offset is normalised
        /// before Acos.
        /// </summary>
        public float AngleFromPoints(Vector2 p1, Vector2 p2)
        {
            float angle;    
            Vector2 offset = new Vector2(p2.X - p1.X, p2.Y - p1.Y);
            float lenght = offset.Length();
            // Acos of the normalised X gives the angle from +X. Example: an offset of (-1, 1)
            // gives acos(-0.707) = 3π/4, and minus π/2 that is π/4; a zero-length offset yields
            // NaN.
            angle =(float) Math.Acos(offset.X / lenght * 1.0f + offset.Y / lenght * .0f);
            angle -= MathHelper.PiOver2;
            if (offset.Y < 0)
            {
                angle *= -1;
            }
            return angle;
        }

        public override void setParameters(Dictionary<string, string> parameters)
        {
            base.setParameters(parameters);

            // Defaults come first so that missing keys keep them. A present but unparsable value
            // makes TryParse write 0, and Convert.ToBoolean throws on text other than true or
            // false.
            maxAngle_ = 0.7f;
            velocity_ = 0.3f;
            jointPosition_ = 1f;
            body_.Friction = 1.5f;
            string value;
            if (parameters.TryGetValue("max_angle", out value))
            {
                float.TryParse(value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out maxAngle_);
            }

            if (parameters.TryGetValue("velocity", out value))
            {
                float.TryParse(value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out velocity_);
            }

            if (parameters.TryGetValue("joint_position", out value))
            {
                float.TryParse(value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out jointPosition_);
            }

            if (parameters.TryGetValue("locked", out value))
            {
                locked_= Convert.ToBoolean(value);
            }

            goingForward_ = true;
            // A negative velocity only reverses the starting direction; velocity_ keeps the
            // magnitude.
            if (velocity_ < 0)
            {
                velocity_ = -velocity_;
                goingForward_ = false;
            }
            lastTimeForce_ = new TimeSpan(0,0,1);
            createChain();
        }
		public int counter = 0;
    }
}
