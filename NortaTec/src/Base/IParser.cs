/*
 * Contract for components that load a file by name and then parse it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


using NortaTec.InputMgr;

namespace NortaTec.Base
{
	public interface IParser
	{
		void loadFile(string fileName);
		void parse();
	}
}
