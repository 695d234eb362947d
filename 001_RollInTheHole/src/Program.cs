using Microsoft.Xna.Framework.Input.Touch;

namespace RollInTheHole
{
    public static class Program
    {
        static void Main()
        {
            TouchPanel.EnableMouseTouchPoint = true;
            TouchPanel.EnableMouseGestures = true;
            using (var game = new Main())
                game.Run();
        }
    }
}
