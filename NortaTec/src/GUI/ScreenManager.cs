/*
 * Enumerations for how a screen fills the display and the phases of its transition.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using NortaTec.InputMgr;

namespace NortaTec.GUI
{
	public enum FILL_TYPE
	{
		FILL_SCREEN,
		POPUP
	}
	public enum ScreenState
	{
		TransitionOn,
		Active,
		TransitionOff,
		Hidden
	}

}
