/*
 * Implements a one-shot switch body: a small static sensor circle that, on the hero's touch,
 * either changes the world's gravity or unlocks a linked moving, spinning or swinging platform.
 * setParameters must run before touchedByHero, because it sets buttonType_, parses the gravity
 * vector or the linked object id, and builds the lever_, glow and spinner sprites that
 * touchedByHero later animates. The enabled flag is cleared after the first touch, so later
 * touches do nothing.
 */
using System;
using System.Collections.Generic;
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
    public class Button : BodyNode
    {
        public String buttonType_
        {
            get;
            set;
        }
        
        /// <summary>
        /// Starts true and is cleared at the end of the first touchedByHero call, whatever the
        /// button type.
        /// </summary>
        public bool enabled;
        //button
        private Vector2 gravity;

        //movingplatform

        private int foreginObjectId;

        //spinner
        Sprite spiner1;
        Sprite spiner2;

        /// <summary>
        /// Set up in both the "gravity" and the "move_platform"/"object" branches of setParameters;
        /// touchedByHero animates it in both modes.
        /// </summary>
        Sprite lever_;
        /// <summary>
        /// Only created for "gravity" buttons, so touchedByHero reaches it only on that path.
        /// </summary>
        Sprite glow;


        public Button(Body body, GameNode game):base(body,game)
        {
            // Zero contact reporting; the button reacts through touchedByHero instead of its own
            // contact callbacks.
            reportContacts = 0;
            enabled = true;
            // Whatever shape the body arrived with is replaced by a 0.1-radius circle that is a
            // static sensor, so it detects the hero without pushing anything.
            DestroyAllFixturesFromBody(body);
            FarseerPhysics.Collision.Shapes.CircleShape shape = new FarseerPhysics.Collision.Shapes.CircleShape(0.1f, 1f);
            Fixture fixture = body.CreateFixture(shape);
            fixture.Body.BodyType = BodyType.Static;
            fixture.IsSensor = true;
        }

        public override void setParameters(Dictionary<String, String> parameters)
        {            
            base.setParameters(parameters);
            // Throws KeyNotFoundException if "button_type" is absent; any value other than the
            // three handled ones builds no sprites.
            buttonType_ = parameters["button_type"];
            if (buttonType_.Equals("gravity"))
            {
                String gravityX = parameters["gravity_x"];
                String gravityY = parameters["gravity_y"];
                // Y is negated on parse, so gravity_y "10" is stored as -10; invariant culture
                // makes "9.8" parse the same under any locale.
                gravity = new Vector2(float.Parse(gravityX, System.Globalization.CultureInfo.InvariantCulture), -float.Parse(gravityY, System.Globalization.CultureInfo.InvariantCulture));

                anchor = new Vector2(0.5f, 0f);
                lever_ = new Sprite("button_press2", "Content/Sprites/sprites.xml");
                lever_.anchor = new Vector2(0.5f, 0.9f);
                lever_.Position = new Vector2(0, 0);

                glow = new Sprite("button_press_glow", "Content/Sprites/sprites.xml");
                glow.anchor = new Vector2(0.5f, 0.6f);
                glow.Position = new Vector2(0, 0);
                lever_.AddChild(glow);

                // The glow pulses forever, fading out and in over 10 units each; touchedByHero
                // removes this loop before fading it out for good.
                ActionManager.Instance.AddAction(new RepeatForever(new Sequence(new FadeOut(10f), new FadeIn(10f))), glow);

                Sprite button = new Sprite("button_press", "Content/Sprites/sprites.xml");
                button.anchor = new Vector2(0.5f, 0f);
                button.Position = new Vector2(0, 0);

                AddChild(lever_);
                AddChild(button);
               
            }

            if (buttonType_.Equals("move_platform") || buttonType_.Equals("object"))
            {
                String foregin = parameters["foregin_object_id"];
                if (foregin != null)
                {
                    foreginObjectId = int.Parse(foregin);
                }

                // World 3 uses a visible base sprite and spinner offsets shifted by a few pixels;
                // other worlds use an "invisible" base sprite and place the lever relative to that
                // base texture's width.
                if (game_.currentWorld == 3)
                {
                    setSprite("kloc", "Content/Sprites/sprites.xml");
                    spiner1 = new Sprite("zebatka-01", "Content/Sprites/sprites.xml");
                    // Spinners sit a third of their texture width either side of centre, e.g. a
                    // 60-wide texture gives -20 (+5 in world 3).
                    spiner1.Position = new Vector2((-spiner1.texture_.GetTextureRect().Width / 3.0f) + 5f, 5f);

                    spiner2 = new Sprite("zebatka-02", "Content/Sprites/sprites.xml");
                    spiner2.Position = new Vector2((spiner2.texture_.GetTextureRect().Width / 3.0f) + 10f, -5f);
                    lever_ = new Sprite("dzwignia", "Content/Sprites/sprites.xml");
                    lever_.anchor = new Vector2(0.5f, 1f);
                    lever_.Position = new Vector2(0, 5f);
                    // The lever starts tilted -25 degrees; touchedByHero rotates it to +25.
                    lever_.Rotation = MathHelper.ToRadians(-25.0f);
                }
                else
                {
                    setSprite("invisible", "Content/Sprites/sprites.xml");
                    spiner1 = new Sprite("zebata-02", "Content/Sprites/sprites.xml");
                    spiner1.Position = new Vector2(-spiner1.texture_.GetTextureRect().Width / 3.0f, 0);

                    spiner2 = new Sprite("zebata-01", "Content/Sprites/sprites.xml");
                    spiner2.Position = new Vector2(spiner2.texture_.GetTextureRect().Width / 3.0f, 0);
                    lever_ = new Sprite("dzwignia", "Content/Sprites/sprites.xml");
                    lever_.anchor = new Vector2(0.5f, 1f);
                    lever_.Position = new Vector2(texture_.GetTextureRect().Width / 2.0f, 5f);
                    lever_.Rotation = MathHelper.ToRadians(-25.0f);
                }
                AddChild(lever_, -0.01f);
                AddChild(spiner1);
                AddChild(spiner2);
            }
           
        }

        public override void touchedByHero() 
        {
            if (enabled)
            {
                // Gravity is taken from the parsed vector and then halved, so a stored (0, -10)
                // becomes (0, -5) in the physics world.
                if (buttonType_.Equals("gravity"))
                {
                    EngineManager.Instance.musicManager.PlaySoundEffect("gravity_change");
                    game_.world.Gravity = new Vector2(gravity.X, gravity.Y);
                    game_.world.Gravity /= 2;

                    // The lever slides down by half its texture height over 5 units, showing the
                    // button as pressed.
                    MoveBy move = new MoveBy(5.0f, new Vector2(0, lever_.texture_.GetTextureRect().Height / 2));
                    ActionManager.Instance.AddAction(move, lever_);
                    
                    
                    // Removing the pulsing loop first keeps its FadeIn from fighting the final
                    // FadeOut.
                    ActionManager.Instance.RemoveAllActionsForTarget(glow);
                    ActionManager.Instance.AddAction(new FadeOut(5.0f), glow);
                }

                if (buttonType_.Equals("move_platform") || buttonType_.Equals("object"))
                {
                    EngineManager.Instance.musicManager.PlaySoundEffect("switch");
                    // Every body in the world is scanned, so all bodies with a matching objectId_
                    // are unlocked, not just the first; matching bodies of other types are left
                    // alone.
                    foreach (Body body in game_.world.BodyList)
                    {

                        BodyNode bodyNode = (BodyNode)body.UserData;
                        if (bodyNode != null)
                        {
                            //znajdź obiekt, który steruje ta dzwignia

                            if (bodyNode.objectId_ == foreginObjectId)
                            {
                                if (bodyNode is Movingplatform)
                                {
                                    ((Movingplatform)bodyNode).locked_ = false;
                                }
                                else if (bodyNode is Spinner)
                                {
                                    ((Spinner)bodyNode).locked_ = false;
                                }
                                else if (bodyNode is Swingingplatform)
                                {
                                    ((Swingingplatform)bodyNode).locked_ = false;
                                }
                            }
                        }
                    }

                    // Eases the lever from its starting -25 degrees to +25.
                    EaseSineOut easeMove = new EaseSineOut(new RotateTo(5f, MathHelper.ToRadians(25f)));
                    ActionManager.Instance.AddAction(easeMove, lever_);

                    // The two spinners turn in opposite directions forever; spiner2 turns -90 per
                    // step in world 3 and -60 elsewhere.
                    RepeatForever spin1 = new RepeatForever(new RotateBy(5.0f, MathHelper.ToRadians(90.0f)));

                    
                    ActionManager.Instance.AddAction(spin1, spiner1);

                    if (game_.currentWorld == 3)
                    {
                        var spin2 = new RepeatForever(new RotateBy(5.0f, MathHelper.ToRadians(-90.0f)));
                        ActionManager.Instance.AddAction(spin2, spiner2);
                    }
                    else
                    {
                        var spin2 = new RepeatForever(new RotateBy(5.0f, MathHelper.ToRadians(-60.0f)));
                        ActionManager.Instance.AddAction(spin2, spiner2);
                    }
                }
            }
            // Placed outside the enabled check so the button stays disabled after its first touch.
            enabled = false;
        }
    }
}
