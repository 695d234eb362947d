using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using NortaTec.Base;
using NortaTec.InputMgr;

using System.IO.IsolatedStorage;
using System.Xml.Serialization;


namespace NortaTec
{
    [Flags]
    public enum DebugViewFlags
    {
        Shape = (1 << 0),
        Joint = (1 << 1),
        AABB = (1 << 2),
        Pair = (1 << 3),
        CenterOfMass = (1 << 4),
        DebugPanel = (1 << 5),
        ContactPoints = (1 << 6),
        ContactNormals = (1 << 7),
        PolygonPoints = (1 << 8),
        PerformanceGraph = (1 << 9),
		Controllers = (1 << 10),
    }

	public struct SavaGameData
	{
		public int openedWorlds;
		public int unlockedLevels;
		public int[] starsCollected;
		public int[] scores;
		public int musicOn;
		public int touchOn;
		public int creditsScore;
	}

	/// <summary>
	/// Base class for all the elements that should be rendered.
	/// It is passed through SceneGraph so that first is onDraw called for parent and then recursively for all its children.
	/// </summary>
	public interface IDrawable
	{
		void onDraw(GameTime gameTime);
		void onUpdate(GameTime gameTime);
	}
}
