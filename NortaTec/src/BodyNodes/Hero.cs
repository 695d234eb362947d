/*
 * Declares a hero body node that adds nothing to BodyNode.
 */
namespace NortaTec.BodyNodes
{
	internal class Hero : BodyNode
	{
		public Hero ()
		{
		}
	}
}
