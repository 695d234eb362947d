/*
 * Places a decorative sensor sprite in the level that wiggles when the hero touches it and rides
 * along with a moving platform it starts on. setParameters picks the sprite from the "decoration"
 * file name and, by matching that exact name against two fixed lists, sets a wiggle type.
 * touchedByHero turns that type into a six-step RotateBy sequence queued on the ActionManager.
 * Once the scene's enter transition ends, onEnterTransitionDidFinish pins the decoration to any
 * Movingplatform whose first fixture contains its position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Graphics;
using NortaTec.Actions;

namespace NortaTec.BodyNodes
{
    class Decoration : BodyNode
    {
        /// <summary>
        /// 0 means no wiggle, 1 the small sequence and 2 the big one; only setParameters changes
        /// it.
        /// </summary>
        private int bouncingType;

        public Decoration(Body body, GameNode game)
            : base(body, game)
        {
            // ustawienie body na sensor, wtedy panda nie zderza sie z dekoracja
            body.IsSensor = true;
            bouncingType = 0;
        }

        public override void setParameters(Dictionary<string, string> parameters)
        {
            // Base parameters are applied first, so the anchor, flip and zOrder changes below act
            // on top of them.
            base.setParameters(parameters);

            string decoration;
            if (parameters.TryGetValue("decoration", out decoration))
            {
                // Example: "zima_5.png" splits into "zima_5" and "png"; the first part is the
                // sprite name looked up in decoration.xml.
                string[] nameParts = decoration.Split('.');
                if (nameParts[0] != null)
                {
                    setSprite(nameParts[0], "Content/Sprites/decoration.xml");
                }

                // zabawne dekoracje :)

                // male wachlarze
                if (decoration.Equals("grassparticle2.png") ||
                    decoration.Equals("grassparticle3.png") ||
                    decoration.Equals("grassparticle4.png") ||
                    decoration.Equals("grassparticle7.png") ||
                    decoration.Equals("grassparticle8.png") ||
                    decoration.Equals("ozdobnik_star1.png") ||
                    decoration.Equals("ozdobnik_star2.png") ||
                    decoration.Equals("ozdobnik_star3.png") ||
                    decoration.Equals("ozdobnik_star4.png") ||
                    decoration.Equals("ozdobnik_star5.png") ||
                    decoration.Equals("ozdobnik_star6.png") ||
                    decoration.Equals("ozdobnik_star7.png") ||
                    decoration.Equals("piasek_3.png") ||
                    decoration.Equals("zima_5.png") ||
                    decoration.Equals("cave_ozdoba_01.png") ||
                    decoration.Equals("cave_ozdoba_03.png") ||
                    decoration.Equals("cave_ozdoba_04.png") ||
                    decoration.Equals("cave_ozdoba_10.png"))
                {
                    // Reached only when the whole file name, extension included, equals a listed
                    // name exactly and case-sensitively; names in neither list keep type 0.
                    bouncingType = 1;
                }
                // duze wachlarze
                else if (decoration.Equals("grassparticle5.png") ||
                    decoration.Equals("grassparticle6.png") ||
                    decoration.Equals("piasek_1.png") ||
                    decoration.Equals("piasek_2.png") ||
                    decoration.Equals("zima_4.png") ||
                    decoration.Equals("zima_6.png") ||
                    decoration.Equals("ozodby_06_01.png") ||
                    decoration.Equals("ozodby_06_02.png") ||
                    decoration.Equals("ozodby_06_03.png") ||
                    decoration.Equals("ozodby_06_04.png") ||
                    decoration.Equals("ozodby_06_05.png") ||
                    decoration.Equals("ozodby_06_06.png") ||
                    decoration.Equals("ozodby_06_07.png") ||
                    decoration.Equals("ozodby_06_08.png") ||
                    decoration.Equals("ozodby_06_09.png") ||
                    decoration.Equals("cave_ozdoba_02.png") ||
                    decoration.Equals("cave_ozdoba_08.png") ||
                    decoration.Equals("cave_ozdoba_09.png") ||
                    decoration.Equals("cave_ozdoba_11.png"))
                {
                    bouncingType = 2;
                }
            }

            // ustawienie centralnego punktu, zeby obiekt zawsze sie obracal wokol swojej dolnej krawedzi
            // (dzieki temu wyglada to jakby obiekt byl w grunt w co wchodzi Panda :D)
            this.anchor = new Vector2(0.5f, 1);

            string flip;
            if (parameters.TryGetValue("flip", out flip))
            {
                // Convert.ToInt16 throws FormatException on non-numeric text; only the value 1
                // flips, and any other number keeps the effects set by the base.
                if (Convert.ToInt16(flip) == 1)
                {
                    this.effects = SpriteEffects.FlipHorizontally;
                }
            }

            string back;
            if (parameters.TryGetValue("back", out back))
            {
                // Only the exact string "1" takes effect; the 0.003 shift is applied to whatever
                // zOrder the base parameters set.
                if (back.Equals("1"))
                {
                    this.zOrder -= 0.003f;
                }
            }
        }

        /// <summary>
        /// dir is fixed at 1, and setting it to -1 would mirror every step's angle. Type 0 matches
        /// neither branch, so unlisted decorations do not react.
        /// </summary>
        public override void touchedByHero()
        {
            // determines in which direction dec. will wiggle
            int dir = 1;

            // small fan
            if (bouncingType == 1)
            {
                // Small fan angles in degrees are -8, +14, -10, +6, -2, +1, swinging back and
                // forth with shrinking amplitude after the second step.
                Sequence rotation = Sequence.Construct(new RotateBy(0.5f, MathHelper.ToRadians(-8 * dir)),
                    new RotateBy(2.0f, MathHelper.ToRadians(14 * dir)),
                    new RotateBy(2.5f, MathHelper.ToRadians(-10 * dir)),
                    new RotateBy(3.0f, MathHelper.ToRadians(6 * dir)),
                    new RotateBy(3.5f, MathHelper.ToRadians(-2 * dir)),
                    new RotateBy(4.0f, MathHelper.ToRadians(1 * dir)));
                ActionManager.Instance.AddAction(rotation, this);
            }
            // big fan
            else if (bouncingType == 2)
            {
                // Big fan angles are -2, +3.5, -2.5, +1.5, -0.5, +0.5 degrees; the float casts are
                // needed because multiplying by 3.5 gives a double.
                Sequence rotation = Sequence.Construct(new RotateBy(0.5f, MathHelper.ToRadians(-2 * dir)),
                    new RotateBy(2.0f, MathHelper.ToRadians((float)(3.5 * dir))),
                    new RotateBy(2.5f, MathHelper.ToRadians((float)(-2.5 * dir))),
                    new RotateBy(3.0f, MathHelper.ToRadians((float)(1.5 * dir))),
                    new RotateBy(3.5f, MathHelper.ToRadians((float)(-.5 * dir))),
                    new RotateBy(4.0f, MathHelper.ToRadians((float)(.5 * dir))));
                ActionManager.Instance.AddAction(rotation, this);
            }
        }

        public override void onEnterTransitionDidFinish()
        {
            // Base setup runs first; the platform scan happens only here, so a platform that
            // reaches this spot later does not pick up the decoration.
            base.onEnterTransitionDidFinish();
            // sprawdzenie czy na danej pozycji znajduje sie platforma,
            // to glupie ze dekoracje pewnie trzeba ustawic, te startowe w edytorze w miejscu 
            // gdzie startuja platformy
            // dla kazdego ciala w swiecie
            foreach (Body body in game_.world.BodyList)
            {
                // pobierz nody UserData i gdy nie jest NULL - jezeli to platforma -> przypnij do niej dekoracje
                object nodeBody = body.UserData;
                // Bodies without UserData are skipped, since they carry no node to check.
                if (nodeBody != null)
                {
                    Type nodeType = nodeBody.GetType();
                    // Type.Equals matches exactly Movingplatform, so subclasses of it are not
                    // pinned to.
                    if (nodeType.Equals(typeof(Movingplatform)))
                    {
                        // Only the platform's first fixture is tested, against the decoration's
                        // position at this moment, so the decoration must already lie inside that
                        // fixture when the transition ends.
                        Fixture bodyshape = body.FixtureList[0];
                        Vector2 position = body_.Position;
                        if (bodyshape.TestPoint(ref position))
                        {
                            // Dynamic, since a joint moves only dynamic bodies, with gravity
                            // ignored so it does not pull the decoration away from the platform;
                            // fixed rotation keeps it upright while it is pinned.
                            body_.BodyType = BodyType.Dynamic;
                            body_.IgnoreGravity = true;
                            body_.FixedRotation = true;

                            // One joint is made per matching platform, so a decoration inside
                            // several platforms is jointed to each of them.
                            JointFactory.CreateRevoluteJoint(game_.world, body_, body, new Vector2(0, 0));
                        }
                    }
                }
            }

        }
    }
}
