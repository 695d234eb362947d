/*
 * A BadGuy subclass adding nothing; hero contact restarts the level.
 */
namespace NortaTec.BodyNodes
{
	public class Poison : BadGuy
	{
		public Poison(FarseerPhysics.Dynamics.Body body, GameNode game)
            : base(body, game)
		{
          
		}
	}
}
