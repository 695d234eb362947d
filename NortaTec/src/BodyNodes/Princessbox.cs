using FarseerPhysics.Dynamics;
using NortaTec.Actions;

namespace NortaTec.BodyNodes
{
    /// <summary>
    /// The level exit (the hole): an invisible static sensor. The hero touching it wins the level;
    /// a monkey touching it is pulled in by Enemy itself.
    /// </summary>
    public class Princessbox : BodyNode
    {
        public Princessbox(Body body, GameNode game) : base(body, game)
        {
            body.BodyType = BodyType.Static;
            body.IsSensor = true;
        }

        /// <summary>
        /// Only the first touch counts: the level is over, the hero is pulled in and shrinks, and
        /// the summary opens once the shrink is done.
        /// </summary>
        public override void touchedByHero()
        {
            if (game_.state == Common.GameState.GameOver)
                return;
            game_.state = Common.GameState.GameOver;
            game_.hero.scaleHero(body_.Position);
            game_.hero.playSound(sounds.Exit);
            ActionManager.Instance.AddAction(new Sequence(new DelayTime(10), new CallFunc(showSummary)), this);
        }

        public override void touchedByEnemy()
        {
        }

        void showSummary()
        {
            game_.hud.showLevelSummary();
        }
    }
}
