/*
 * Gives a physics body the material and look named by its "platform" parameter. setParameters
 * assigns friction and restitution to the body's first fixture. It then builds the visual from
 * sheet tiles spaced 32 px apart and sized from the fixture's polygon: a holder sprite, a begin
 * cap, a row of randomly chosen middle tiles and an end cap. touchedByHero reacts to the player:
 * spike platforms play a sound and restart the level, while bubble platforms run a
 * squash-and-stretch scale animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using NortaTec.Actions;
using NortaTec.Base;

namespace NortaTec.BodyNodes
{
    public class PlatfromNode : BodyNode
    {
        public String platformType;

        public Sprite baseSprite;
        public Sprite begin_;
        public Sprite end_;

        public PlatfromNode(FarseerPhysics.Dynamics.Body body, GameNode game)
            :base(body, game)
        {
            reportContacts = 8;

            
        }

        /// <summary>
        /// Устанавливает параметры для тела 
        /// Наворачивает позиционадку от первого до последнего тайла в зависимости от длины платформы, определяя среднее 
        /// расстояние, оно же центральный тайл
        /// </summary>
        public override void setParameters(System.Collections.Generic.Dictionary<string, string> parameters)
        {
            base.setParameters(parameters);

            // The indexer throws KeyNotFoundException when "platform" is absent; the null check
            // only covers a key that is present with a null value.
            var platform = parameters["platform"];
            //  Выставляем упругость платформы в зависимости от ее природы
            if (platform != null)
            {
                // Only the first fixture gets material values, and ElementAt throws if the body
                // has no fixture.
                Fixture f = body_.FixtureList.ElementAt(0);
                // A type that matches no branch keeps the fixture's existing friction and
                // restitution. Restitution above 1, as on the bubble types, makes each bounce
                // leave faster than it arrived.
                if (platform == "grass")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 0.5f;
                }
                if (platform == "bubble")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 1.2f;
                }
                if (platform == "sand")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 0.1f;
                }
                if (platform == "winter")
                {
                    f.Friction = 0.5f;
                    f.Restitution = 0.5f;
                }
                if (platform == "snow")
                {
                    f.Friction = 0.5f;
                    f.Restitution = 0.1f;
                }
                if (platform == "snowbubble")
                {
                    f.Friction = 0.5f;
                    f.Restitution = 1.2f;
                }
                if (platform == "ice")
                {
                    f.Friction = 0.03f;
                    f.Restitution = 0.3f;
                }
                if (platform == "star_normal")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 0.5f;
                }
                if (platform == "star_hard")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 0.1f;
                }
                if (platform == "star_bubble")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 1.3f;
                }
                if (platform == "spikes")
                {
                    f.Friction = 0.5f;
                    f.Restitution = 0.1f;
                }
                if (platform == "snow_wood")
                {
                    f.Friction = 0.5f;
                    f.Restitution = 0.1f;
                }
                if (platform == "sucha")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 0.5f;
                }
                if (platform == "skala")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 0.5f;
                }
                if (platform == "dry_bubble")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 1.2f;
                }
                if (platform == "red_wood")
                {
                    f.Friction = 0.5f;
                    f.Restitution = 0.1f;
                }
                if (platform == "cave_01_")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 0.5f;
                }
                if (platform == "cave_03_")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 1.2f;
                }
                if (platform == "cave_02_")
                {
                    f.Friction = 0.7f;
                    f.Restitution = 0.1f;
                }

                //  Детальная прорисовка платформ, изменяемая длина между начальной и последней точкой и генерация тайлов
                //  После первого тайла, генерируется средний.
                platformType = platform;

                String beginKey, endKey;

                Boolean swap = false;
                Random rnd = new Random();
                // Sprite keys are the platform name plus a digit. Half the time the caps use "1"
                // on the left and "4" on the right; otherwise they swap sides and both caps are
                // drawn flipped horizontally.
                if (rnd.Next(2) == 1)
                {
                    beginKey = platform + "1";
                    endKey = platform + "4";
                }
                else
                {
                    swap = true;
                    beginKey = platform + "4";
                    endKey = platform + "1";
                }
                
                String key2 = platform + "2";
                String key3 = platform + "3";

                const float scaleFactor = 50.0f;

                Vector2 placeOfCenter = new Vector2(0, 0);

                PolygonShape shape = (PolygonShape) f.Shape;
                //  Размер платформы, изменяемый в игровом редакторе
                placeOfCenter.X = shape.Vertices[2].X * scaleFactor * 2;
                // The width value is Vertices[2].X × 100 and the height value is Vertices[0].Y ×
                // 50.
                placeOfCenter.Y = shape.Vertices[0].Y * scaleFactor;

                // The number of 32 px tiles across the width, truncated. An odd count shifts every
                // tile by 16 and lets the loop run one step further. Width 160 gives 5: begin cap
                // at -80, middle tiles at -48, -16, 16 and 48, end cap at 80. Width 128 gives 4:
                // begin at -64, middles at -32, 0 and 32, end at 64. Either way, count − 1 middle
                // tiles sit between the caps, centered on 0.
                int centerItemCount = (int)placeOfCenter.X / 32;
                int subst = 0;
                int centerTrim = 1;
                if (centerItemCount % 2 == 1)
                {
                    subst = 16;
                    centerTrim = 0;
                }

                //  Встроенные спрайты
                String path = "Content/Sprites/platforms.xml";

                // The holder parents every tile, so moving or scaling it moves or scales the whole
                // row.
                baseSprite = new Sprite("empty", path);
                
                // Placed at half the computed width and height inside this node; bubble types use
                // a fixed 10 for Y instead.
                baseSprite.Position = new Vector2(placeOfCenter.X / 2, placeOfCenter.Y / 2);

                if (platformType == "bubble" || platformType == "snowbubble" || platformType == "star_bubble" || platformType == "dry_bubble" || platformType == "cave_03_")
                {
                    baseSprite.Position = new Vector2(placeOfCenter.X / 2, 10);
                }

                
                // Set through the property rather than setAnchor, so onDraw reads it as a fraction
                // of the region size.
                baseSprite.anchor = new Vector2(0, 0);

                // Bubble types use anchor (0.4, 0.5) for the holder, for this node and for every
                // tile.
                if (platformType == "bubble" || platformType == "snowbubble" || platformType == "star_bubble" || platformType == "dry_bubble" || platformType == "cave_03_")
                {
                    baseSprite.anchor = new Vector2(0.4f, 0.5f);
                    this.anchor = new Vector2(0.4f, 0.5f);
                }

                // Goes through the one-argument AddChild, which raises the holder's zOrder by
                // 1e-6.
                AddChild(baseSprite);


                begin_ = new Sprite(beginKey, path);

                begin_.SetPosition(new Vector2(32 * -(centerItemCount / 2) - subst, 0));
                begin_.anchor = new Vector2(0.5f, 0.1f);

                if (platformType == "bubble" || platformType == "snowbubble" || platformType == "star_bubble" || platformType == "dry_bubble" || platformType == "cave_03_")
                begin_.anchor = new Vector2(0.4f, 0.5f);

                if (swap)
                    begin_.effects = SpriteEffects.FlipHorizontally;
                
                // Tiles hang under the holder, which hangs under this node, so the row follows the
                // node's body-driven Position and Rotation through the composed world values.
                baseSprite.AddChild(begin_);

               
                
                for (int i = -(centerItemCount / 2); i < centerItemCount / 2 - centerTrim; i++)
                {
                    Sprite center = null;

                    // Each middle tile picks key 2 or key 3 at random and is flipped horizontally
                    // half of the time, so rows differ between platforms of the same size.
                    if (rnd.Next(2) == 1)
                    {
                        center = new Sprite(key3, path);   
                            
                    }
                    else
                    {
                        center = new Sprite(key2, path);    
                    }

                    if (rnd.Next() % 2 == 1)
                    {
                        center.effects = SpriteEffects.FlipHorizontally;
                    }

                    center.SetPosition(new Vector2(32 * i + 32 - subst, 0));
                    center.anchor = new Vector2(0.5f, 0.1f);

                    if (platformType == "bubble" || platformType == "snowbubble" || platformType == "star_bubble" || platformType == "dry_bubble" || platformType == "cave_03_")
                        center.anchor = new Vector2(0.4f, 0.5f);

                    baseSprite.AddChild(center);
              
                }

                end_ = new Sprite(endKey, path);

                end_.SetPosition(new Vector2(centerItemCount / 2 * 32 + subst, 0));
                if (swap)
                    end_.effects = SpriteEffects.FlipHorizontally;

                end_.anchor = new Vector2(0.5f, 0.1f);

                if (platformType == "bubble" || platformType == "snowbubble" || platformType == "star_bubble" || platformType == "dry_bubble" || platformType == "cave_03_")
                {
                    end_.Tag = 2000;
                    end_.anchor = new Vector2(0.4f, 0.5f);
                }

                baseSprite.AddChild(end_);
            }
        }

        /// <summary>
        /// Вызывается когда игроком объект захвачен
        /// </summary>
        public override void touchedByHero()
        {
            base.touchedByHero();

            // Spike platforms play the injury sound before restarting the level.
            if (platformType == "spikes")
            {
                EngineManager.Instance.musicManager.PlaySoundEffect("player_injury_04");
                game_.restartLevel();
            }

            if (platformType == "bubble" || platformType == "snowbubble" || platformType == "star_bubble" || platformType == "dry_bubble" || platformType == "cave_03_")
            {

                Vector2 rate = new Vector2(1, 1);
                // The first argument of each ScaleTo is multiplied by delayF, giving 0.9, 1.05,
                // 1.35, 1.5 and 1.8 (6.6 in total). The targets alternate wider and narrower
                // before ending at (1, 1).
                int delayF = 15;

                //  В случае если платформа не имеет движения, она использует это событие.
                if (body_.Rotation.Equals(0f))
                {
                    // When the body's rotation is exactly 0, the whole holder is animated as one
                    // piece around its own anchor.
                    Sequence sequance = new Sequence(new ScaleTo(0.06f * delayF, rate.X * 1.2f, rate.Y * 0.8f),
                                                 new Sequence(new ScaleTo(0.07f * delayF, rate.X * 0.85f, rate.Y * 1.15f),
                                                      new Sequence(new ScaleTo(0.09f * delayF, rate.X * 1.1f, rate.Y * 0.9f),
                                                      new Sequence(new ScaleTo(0.1f * delayF, rate.X * 0.95f, rate.Y * 1.05f),
                                                      new ScaleTo(0.12f * delayF, rate.X * 1.0f, rate.Y * 1.0f)))));

                    ActionManager.Instance.AddAction(sequance, this.baseSprite);
                }
                else//  В случае если платформа имеет движение, она использует это событие.
                {                     
                    // Otherwise each tile gets its own sequence, with a wider first step of 1.3 on
                    // X, so the tiles deform one by one around their own anchors.
                    foreach (var child in this.baseSprite.Children)
                    {
                        Sequence sequance = new Sequence(new ScaleTo(0.06f * delayF, rate.X * 1.3f, rate.Y * 0.8f),
                                                 new Sequence(new ScaleTo(0.07f * delayF, rate.X * 0.95f, rate.Y * 1.15f),
                                                      new Sequence(new ScaleTo(0.09f * delayF, rate.X * 1.1f, rate.Y * 0.9f),
                                                      new Sequence(new ScaleTo(0.1f * delayF, rate.X * 0.95f, rate.Y * 1.05f),
                                                      new ScaleTo(0.12f * delayF, rate.X * 1.0f, rate.Y * 1.0f)))));

                        ActionManager.Instance.AddAction(sequance, child);
                    }

                }
                
            }
        }
    }
}
