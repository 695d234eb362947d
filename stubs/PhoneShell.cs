// Stand-in for Windows Phone 7 Microsoft.Phone.Shell: the application service whose lifetime
// events the host (a test) raises with RaiseDeactivated/RaiseActivated.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public enum StartupMode { Launch, Activate }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get; internal set; }
    }

    public class DeactivatedEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; } = new PhoneApplicationService();

        // Kept for this run only.
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
        // Launch for a normal start; a test may set Activate before the game initializes.
        public StartupMode StartupMode { get; set; } = StartupMode.Launch;
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public void RaiseDeactivated()
        {
            if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs());
        }

        public void RaiseActivated(bool instancePreserved)
        {
            if (Activated != null) Activated(this, new ActivatedEventArgs { IsApplicationInstancePreserved = instancePreserved });
        }
    }
}
