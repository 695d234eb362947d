// Stand-in for the Windows Phone 7 Silverlight host (System.Windows.Application): only the
// frame-rate counter setting, a plain flag.
namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; } = new Application();
        public Interop.SilverlightHost Host { get; } = new Interop.SilverlightHost();
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}
