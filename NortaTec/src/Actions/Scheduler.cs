namespace NortaTec
{
    /// <summary>
    /// Called by EngineManager every frame with the frame time in tenths of a second; it drives
    /// the ActionManager, so action durations are in the same unit.
    /// </summary>
    public sealed class Scheduler
    {
        private static volatile Scheduler instance;
        private static object syncRoot = new object();

        Scheduler()
        {
        }

        public static Scheduler Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new Scheduler();
                    }
                }
                return instance;
            }
        }

        public void OnTick(float dt)
        {
            NortaTec.Actions.ActionManager.Instance.Update(dt);
        }
    }
}
