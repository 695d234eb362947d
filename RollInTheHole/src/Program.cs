using Microsoft.Xna.Framework.Input.Touch;

namespace RollInTheHole
{
    public static class Program
    {
        static void Main()
        {
            using (var game = new Main())
            {
                // The mouse stands in for the finger on the desktop.
                TouchPanel.EnableMouseTouchPoint = true;
                TouchPanel.EnableMouseGestures = true;
                game.Run();
            }
        }
    }
}
