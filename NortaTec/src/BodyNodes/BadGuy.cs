/*
 * Hazard body that plays an injury sound and restarts the level when touched by the hero.
 */
using FarseerPhysics.Dynamics;

namespace NortaTec.BodyNodes
{
	public class BadGuy : BodyNode
	{
		public BadGuy(Body body, GameNode game) : base(body, game)
		{
		}

		public override void touchedByHero()
		{
			EngineManager.Instance.musicManager.PlaySoundEffect("player_injury_04");
			game_.restartLevel();
		}
	}
}
