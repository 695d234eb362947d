/*
 * Contract for input managers: an Init call plus per-frame update and input-handling hooks.
 */
using Microsoft.Xna.Framework;

namespace NortaTec.InputMgr
{
    public interface IMgr
    {
		void onUpdate(GameTime gameTime);
		void onHandleInput(GameTime gameTime);

		void Init();
    }
}
