/*
 * Turns physics bodies into pickups. BonusNode swaps the body's fixtures for a small static sensor
 * circle. On the hero's first touch it removes the body from the game and queues a one-second
 * DelayTime followed by callMe, which is empty. Star adds a sprite and a larger sensor circle, and
 * after one second moveCall starts an endless up-and-down loop. An enemy touch regrows, spins and
 * lifts the star's sprite before the loop restarts. A hero touch adds score, particles, a smile
 * and sounds once.
 */
namespace NortaTec.BodyNodes
{
    using System;
    using FarseerPhysics.Collision.Shapes;
    using FarseerPhysics.Dynamics;
    using Microsoft.Xna.Framework;
    using NortaTec.Actions;

    public class BonusNode : BodyNode
    {
        /// <summary>
        /// Set on the first hero touch and never cleared, so touchedByHero's work runs once per
        /// node; Star checks it too.
        /// </summary>
        protected bool triggered;

        public BonusNode(Body body, GameNode game)
            : base(body, game)
        {
            this.DestroyAllFixturesFromBody(body);

            // Farseer's CircleShape takes radius then density: a 0.05 radius circle of density 1.
            CircleShape circle = new CircleShape(0.05f, 1.0f);

            Fixture f = body.CreateFixture(circle);
            f.Body.BodyType = BodyType.Static;

            body.BodyType = BodyType.Static;
            body.Restitution = 0.2f;
            // Marking the body as a sensor makes it report contacts instead of blocking the hero.
            body.IsSensor = true;
        }

        public override void touchedByHero()
        {
            if (!triggered)  //single pass
            {
                triggered = true;
                game_.removeB2Body(body_);

                CallFunc call = new CallFunc(callMe);
                DelayTime delay = new DelayTime(1.0f);

                Sequence actions = new Sequence(delay, call);

                ActionManager.Instance.AddAction(actions, this);
            }
        }

        public void callMe()
        {
        }
    }

    public class Star : BonusNode
    {
        private Sprite starsSprite;
        public Star(Body body, GameNode game) : base(body, game)
        {
            const string batchtag = "Content/Sprites/sprites.xml";

            starsSprite = new Sprite("Star", batchtag);
            // Star drops the 0.05 circle the base constructor made and adds a 0.1 circle. Because
            // this fixture is created after the base set body.IsSensor, it is marked as a sensor
            // itself.
            this.DestroyAllFixturesFromBody(body);

            CircleShape circle = new CircleShape(0.1f, 1.0f);

            Fixture f = body.CreateFixture(circle);
            f.Body.BodyType = BodyType.Static;
            f.IsSensor = true;
            this.AddChild(starsSprite);

            CallFuncN repeatCall = new CallFuncN(moveCall);

            Sequence repeatForever = new Sequence(new DelayTime(1.0f), repeatCall);
            NortaTec.Actions.ActionManager.Instance.AddAction(repeatForever, this);
        }

        public override void setParameters(System.Collections.Generic.Dictionary<string, string> parameters)
        {
            base.setParameters(parameters);
            string v;
            // Only the exact value "0" hides the star; any other value or a missing key leaves
            // Visible unchanged.
            if (parameters.TryGetValue("visible", out v))
            {
                if (v.Equals("0"))
                {
                    Visible = false;
                }
            }
        }

        public override void touchedByEnemy()
        {
            Visible = true;
            // The sprite's current X scale is saved and its scale zeroed. After the 3-second
            // delay, ScaleTo grows it back to that value on both axes over 10 seconds.
            float scale = starsSprite.Scale.X;
            starsSprite.Scale = new Vector2(0, 0);

            float delay = 3.0f;

            Sequence actionsRot = Sequence.Construct(
                new DelayTime(delay),
                new EaseSineInOut(new RotateBy(10, MathHelper.ToRadians(350)))
                );
            NortaTec.Actions.ActionManager.Instance.AddAction(actionsRot, starsSprite);

            ScaleTo scaleB = new ScaleTo(10, scale);
            Sequence actionsScale = Sequence.Construct(
                new DelayTime(delay),
                scaleB
                );
            NortaTec.Actions.ActionManager.Instance.AddAction(actionsScale, starsSprite);

            // The three sequences run side by side on the sprite. The move targets are taken from
            // the sprite's position now: up 50, then back, 5 seconds each, then moveCall restarts
            // the loop.
            Sequence actionsMove = Sequence.Construct(
                new DelayTime(delay),
                new EaseSineInOut(new MoveTo(5, new Vector2(starsSprite.Position.X, starsSprite.Position.Y - 50))),
                new EaseSineInOut(new MoveTo(5, new Vector2(starsSprite.Position.X, starsSprite.Position.Y))),
                new CallFuncN(moveCall));
            NortaTec.Actions.ActionManager.Instance.AddAction(actionsMove, starsSprite);
        }

        public void moveCall(object sender)
        {
            // Each MoveBy offsets from where the sprite is at its Start, so -5 then +5 leaves no
            // drift per loop.
            RepeatForever r = new RepeatForever(new Sequence(new EaseSineInOut(new MoveBy(10.0f, new Vector2(0, -5))),
            new EaseSineInOut(new MoveBy(10.0f, new Vector2(0, 5)))
            ));
            NortaTec.Actions.ActionManager.Instance.AddAction(r, (Base.Node)sender);
        }

        public void emiterCallback()
        {
            Particles.IcreamParticle ip = new Particles.IcreamParticle(1);
            // The particle spawns at the node's position, offset in Y by half the sprite texture's
            // height.
            ip.AddParticles(new Vector2(Position.X, Position.Y + starsSprite.texture_.GetTextureRect().Height / 2));
            game_.particles.Add(ip);
        }

        public override void touchedByHero()
        {
            // Only the first contact counts; the base call then removes the body, and the score,
            // particles and sounds below run once.
            if (triggered)
                return;
            base.touchedByHero();
            game_.increaseScore();
            emiterCallback();
            game_.hero.changeFaceSmile();
            NortaTec.EngineManager.Instance.musicManager.PlaySoundEffect("star");
            game_.hero.playSound(sounds.StarPickup);
        }

        public void touchedByDragon()
        {
            // The fade starts after 2 seconds, but the fixtures are removed at once, so touches
            // stop immediately.
            NortaTec.Actions.ActionManager.Instance.AddAction(new Sequence(new DelayTime(2.0f), new FadeOut(1.0f)), starsSprite);
            DestroyAllFixturesFromBody(body_);
        }
    }
}
