/*
 * A flying enemy body node that swaps its physics shape for a tiny kinematic sensor circle, plays
 * a looping sprite animation through the shared ActionManager and, once per second, re-aims its
 * velocity at the hero with a random speed factor. The constructor sets up the shape, sprite and
 * animation and primes the timer so the first Update retargets at once. setParameters, for an
 * object_type of "bat", replaces the butterfly animation with a bat one.
 */
using System;
using System.Collections.Generic;
using NortaTec.Base;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;

using System.Xml.Linq;
using NortaTec.BodyNodes;
using NortaTec.Actions;

namespace NortaTec.BodyNodes {
    public class Fly : BodyNode {
        /// <summary>
        /// Time since the last retarget; Update adds to it and resets it once it reaches one
        /// second.
        /// </summary>
        TimeSpan timePast;
        
        public Fly(FarseerPhysics.Dynamics.Body body ,GameNode game)
            
            : base(body, game) {
                
           
            // The body's existing fixtures are replaced by a 0.01-radius circle; as a kinematic
            // sensor with fixed rotation, the body moves only by the velocity Update sets and gets
            // no collision response.
            DestroyAllFixturesFromBody(body);

            // Create new generic one;
            CircleShape circle = new CircleShape(0.01f, 1.0f);
            
            Fixture fixture = body.CreateFixture(circle);
            fixture.Body.BodyType = BodyType.Kinematic;
            
            body.IsSensor = true;
            body.FixedRotation = true;


            string filename = "Content/Sprites/sprites.xml";

            setSprite("motylek_01", filename);

            // Frame 02 appears twice so the loop runs 01, 02, 03, 02 and swings back rather than
            // jumping from 03 to 01.
            List<TextureFromXML> textures = new List<TextureFromXML>();
            textures.Add(new TextureFromXML("motylek_01", filename));
            textures.Add(new TextureFromXML("motylek_02", filename));
            textures.Add(new TextureFromXML("motylek_03", filename));
            textures.Add(new TextureFromXML("motylek_02", filename));

            Animation animation = new Animation(2, textures);
            RepeatForever repeat = new RepeatForever(animation);

           ActionManager.Instance.AddAction(repeat, this);

           // Starting at one second means the first Update already passes the threshold and aims
           // at the hero.
           timePast = new TimeSpan (0, 0, 1);
        }

        public override void Update(GameTime gameTime)
        {

            base.Update(gameTime);

            
            timePast += gameTime.ElapsedGameTime;

            if (timePast.TotalSeconds >= 1)
            {
                // Resetting to zero instead of subtracting a second drops any time beyond the
                // threshold.
                timePast = new TimeSpan();



                FarseerPhysics.Dynamics.Body heroBody = game_.hero.body_;

                Vector2 heroV = heroBody.Position;
                Vector2 selfV = body_.Position;

                float distance = (float)Math.Sqrt(Math.Pow(heroV.X - selfV.X, 2) + Math.Pow(heroV.Y - selfV.Y, 2));

                Random r = new Random();

                float value = (float)r.NextDouble();

               

                // Each component is the offset divided by distance/(1+value), giving a unit vector
                // toward the hero scaled by 1+value, between 1 and 2. Example: hero offset (3, 4),
                // distance 5, value 0.5 gives (3, 4) / 3.333 = (0.9, 1.2), length 1.5.
                Vector2 moveVector = new Vector2 ((heroV.X - selfV.X) / (  distance / (1 + value)  ), (heroV.Y - selfV.Y) / (distance / (1 + value)));

                // Moving left draws the sprite unmirrored; any other horizontal direction,
                // including zero, mirrors it.
                if (moveVector.X < 0)
                {
                    effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                }
                else
                {
                    effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }

                // Dividing by 1.5 puts the speed between about 0.67 and 1.33; the example above
                // becomes (0.6, 0.8), length 1.
                body_.LinearVelocity = moveVector/1.5f;
            }
           

        }



        public override void setParameters(Dictionary<string, string> parameters) {
            base.setParameters(parameters);
            // The Dictionary indexer throws KeyNotFoundException when object_type is absent.
            string tag = parameters["object_type"];


            if ( tag == "bat") {
                // The butterfly loop added in the constructor is removed first, so only the bat
                // animation drives the sprite.
                ActionManager.Instance.RemoveAllActionsForTarget(this);
                List<TextureFromXML> textures = new List<TextureFromXML>();
                string filename = "Content/Sprites/sprites.xml";
                setSprite("bat_0001", filename);
                textures.Add(new TextureFromXML("bat_0001", filename));
                textures.Add(new TextureFromXML("bat_0002", filename));
                textures.Add(new TextureFromXML("bat_0003", filename));
                textures.Add(new TextureFromXML("bat_0004", filename));
                textures.Add(new TextureFromXML("bat_0005", filename));
                textures.Add(new TextureFromXML("bat_0006", filename));

                Animation animation = new Animation(3, textures);
                RepeatForever repeat = new RepeatForever(animation);

                ActionManager.Instance.AddAction(repeat, this);
                
            }

           
        }

    }
}
